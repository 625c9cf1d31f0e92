/*
 * Runs the in-game HUD: starts music and lowers gravity on Start, sends the back button to the UI
 * camera, and on FinishRun raises the stored unlock count.
 */
using UnityEngine;

public class GameUICtrl : MonoBehaviour {

	public tk2dUIItem backBtn;

    private static int dieNum = 0;//死亡次数

	public tk2dSprite backSprite;
	public tk2dSprite timeSprite;

	void Awake(){

	}

	void Localization(){
		backSprite.SetSprite (string.Format ("Back_{0}", UISceneMgr.language));
		if(GlobalData.gameMode==GameModel.LEVEL){
			timeSprite.SetSprite (string.Format ("Time_{0}", UISceneMgr.language));
		}else if(GlobalData.gameMode==GameModel.ENDLESS){
			timeSprite.SetSprite (string.Format ("Distance_{0}", UISceneMgr.language));
		}
	}

	void OnEnable () {
		backBtn.OnClick += BackBtnClick;
		Singleton<GameEvent>.Instance.HeroDie += HeroDie;
		Singleton<GameEvent>.Instance.FinishRun += FinishRun;
	}
	
	void OnDisable()
	{
		backBtn.OnClick -= BackBtnClick;
		Singleton<GameEvent>.Instance.HeroDie -= HeroDie;
		Singleton<GameEvent>.Instance.FinishRun -= FinishRun;
	}

	void Start(){
		GameSoundMgr.Instance.PlayBGSound();
		// Physics.gravity is global and stays changed after this scene.
		Physics.gravity = new Vector3 (0, -2f, 0);//更改游戏内重力值
	}
	
	void BackBtnClick(){
		backBtn.enabled = false;
		GameSoundMgr.Instance.PlayBtnSound();
		GameSoundMgr.Instance.StopBGSound();
		MonoSingleton<CameraMove_zh>.Instance.BackToUI();
	}

	void HeroDie(){
		dieNum ++;
		if(dieNum % 2 == 0){
		}
	}

	void FinishRun(){
		Debug.Log("UISceneMgr.curLevel1:" + GlobalData.curLevel);
		Debug.Log("UISceneMgr.curLevel2:" + PlayerPrefs.GetInt("UnLockNum", 1));
		// Raises the stored value only: level 3 with UnLockNum 3 stores 4, while UnLockNum 5 stays
		// unchanged; a missing key reads as 1.
		if(GlobalData.curLevel >= PlayerPrefs.GetInt("UnLockNum", 1))
			PlayerPrefs.SetInt("UnLockNum", GlobalData.curLevel + 1);
	}

}
