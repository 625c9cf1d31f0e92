/*
 * Debug screen for recording and sharing: each frame shows ScreenRec's volume in a TextMesh, and
 * OnGUI draws a column of 200x80 buttons that call ScreenRec, CaptureScreenController or
 * LanriTraSDK.Share.
 */
using UnityEngine;

public class test : MonoBehaviour {
	public TextMesh message;
	// Use this for initialization
	void Start () {


	}

	// Update is called once per frame
	void Update () {
		message.text=""+ScreenRec.instance.volume;
	}

	void OnGUI(){
		if(GUI.Button(new Rect(10, 10, 200, 80), "Start Record")) {
			ScreenRec.instance.StartRecoder();
		}
		if(GUI.Button(new Rect(10, 100, 200, 80), "Stop Record")) {
			ScreenRec.instance.StopRecoder();
		}

		if (GUI.Button (new Rect (10, 190, 200, 80), "Show LocalVideos")) {
			ScreenRec.instance.ShowLocalVideos();
		}

		if (GUI.Button (new Rect (10, 280, 200, 80), "Show LastVideos")) {
			ScreenRec.instance.ShowLastVideos();
		}

		if (GUI.Button (new Rect (10, 370, 200, 80), "Capture Screen")) {  
			CaptureScreenController.Instance.CreateTexture(null);  
		}

		if (GUI.Button (new Rect (10, 480, 200, 80), "Show Share")) {
			// Shares the last local video as filePath, passing empty strings for titleUrl,
			// imagePath and url.
			LanriTraSDK.Share("title","","text", "","",ScreenRec.instance.GetLastLocalVideoPath());
		}

		if (GUI.Button (new Rect (10, 590, 200, 80), "Share")) {  
			ScreenRec.instance.ShowShare();
		}

	}
}
