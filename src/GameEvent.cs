/*
 * Relays game-flow signals. Each lowercase method raises its matching event only when that event
 * has subscribers, and most of them log first, so callers need no null checks. Panels and
 * controllers reach the shared object through Singleton<GameEvent>.Instance and subscribe while
 * they are enabled.
 */
using UnityEngine;

public class GameEvent:Singleton<GameEvent>{
	
	public delegate void GameEvents();
	
	public  event GameEvents ReadyRun;
	public  event GameEvents StartRun;
	public  event GameEvents FinishRun;
	public  event GameEvents HeroDie;
	public  event GameEvents Revive;
	public  event GameEvents OverRun;
	public  event GameEvents ArriveEnd;
	public  event GameEvents RewardedForAD;

	public void readyRun(){
		if(ReadyRun != null)
		{
			Debug.Log("ReadyRun!!!");
			ReadyRun ();
		}
	}
	public void startRun(){
		if(StartRun != null)
		{
			StartRun ();
		}
	}
	public void heroDie(){
		if(HeroDie != null)
		{
			Debug.Log("HeroDie!!!");
			HeroDie();
		}
	}
	public void revive(){
		if (Revive != null) {
			Debug.Log ("Revive!!!");
			// Time is unpaused before subscribers run, so handlers that start scaled-time
			// coroutines or move the hero run at normal speed; this happens only when Revive has a
			// subscriber.
			Time.timeScale = 1.0f;
			Revive ();
		}
		Debug.Log("HeroDie!!!");
	}
	public void finishRun(){
		if(FinishRun != null)
		{
			Debug.Log("FinishRun!!!");
			FinishRun();
		}
	}
	public void overRun(){
		if(OverRun != null)
		{
			Debug.Log("OverRun!!!");
			OverRun();
		}
	}
	public void arriveEnd(){
		if(ArriveEnd != null)
		{
			Debug.Log("ArriveEnd!!!");
			ArriveEnd();
		}
	}
	public void rewardedForAD(){
		if(RewardedForAD != null)
		{
			Debug.Log("RewardedForAD!!!");
			RewardedForAD();
		}
	}
}
