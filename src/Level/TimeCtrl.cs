/*
 * Each frame it tracks the hero's farthest x as distance and adds to the run time once that
 * distance is positive. It also derives a percent that never decreases, from distance over the end
 * position, and writes both to text meshes. Hero-death and finish events, subscribed only while
 * enabled, freeze the counters. Finishing in level mode forces 100%.
 */
using UnityEngine;

/// <summary>
/// 关卡计时：英雄跑起来后累计用时、距离和进度（英雄 x / 终点位置 totalProgress，0..100）。
/// 死亡或到达终点时停止 (isFinish)，复活面板关闭时 GamePanelMgr 把 isFinish 置回 false。
/// </summary>
public class TimeCtrl : MonoBehaviour {
	public static TimeCtrl instance;

	public bool isFinish;
	public float time;
	public float distance;
	public int progress;
	public float totalProgress;

	public TextMesh timeText;
	public TextMesh progressText;

	void Awake(){
		instance = this;
	}

	void OnEnable(){
		Singleton<GameEvent>.Instance.HeroDie += Stop;
		Singleton<GameEvent>.Instance.FinishRun += Finish;
	}

	void OnDisable(){
		Singleton<GameEvent>.Instance.HeroDie -= Stop;
		Singleton<GameEvent>.Instance.FinishRun -= Finish;
	}

	void Update(){
		HeroCtrl hero = HeroCtrl.instance;
		if (isFinish || hero == null || hero.curState == HeroBase.HeroState.die)
			return;
		// Taking the max stops distance from shrinking when the hero is revived at an earlier
		// point.
		distance = Mathf.Max (distance, hero.transform.position.x);
		//英雄还没起跑
		if (distance <= 0)
			return;
		time += Time.deltaTime;
		// Skipped when no end position is set, which avoids a division by zero. For example 45 /
		// 150 gives 30%.
		if (totalProgress > 0)
			progress = Mathf.Max (progress, (int)(Mathf.Clamp01 (distance / totalProgress) * 100));
		ShowText ();
	}

	void Stop(){
		isFinish = true;
	}

	void Finish(){
		isFinish = true;
		if (GlobalData.gameMode == GameModel.LEVEL)
			progress = 100;
		ShowText ();
	}

	void ShowText(){
		timeText.text = time.ToString ("0.00");
		progressText.text = GlobalData.gameMode == GameModel.LEVEL ? progress + "%" : distance.ToString ("0.00");
	}
}
