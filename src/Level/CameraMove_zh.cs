/*
 * Stores the camera's starting position on Start so that a restart can snap it back. Going back to
 * the UI restores normal time scale, waits half a second of real time, then loads scene 0.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// 关卡场景的相机：BackToUI 回到菜单场景，BackToReStart 重新开始时相机回到起点。
/// </summary>
public class CameraMove_zh : MonoSingleton<CameraMove_zh> {
	Vector3 startPos;

	void Start(){
		startPos = transform.position;
	}

	public void BackToUI(){
		Time.timeScale = 1;
		StartCoroutine (LoadUI ());
	}

	IEnumerator LoadUI(){
		//等背景音乐淡出
		yield return new WaitForSecondsRealtime (0.5f);
		SceneManager.LoadScene (0);
	}

	public void BackToReStart(){
		transform.position = startPos;
	}
}
