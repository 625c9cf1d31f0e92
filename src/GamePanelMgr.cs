/*
 * Drives the end-of-run panels. While enabled it listens to GameEvent and the tk2d buttons, and
 * routes most clicks through BtnsClick. A death waits 0.8 s, pauses time and shows the revive
 * panel, or the over panel when no revives remain. A confirmed revive goes through a ShowIncent
 * callback that spends a revive and raises GameEvent.revive, which calls back into Revive here.
 * Time.timeScale is the shared state: showing the revive or over panel sets it to 0, and closing,
 * reviving or reloading sets it back to 1.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Prime31;
using UnityEngine.UI;
using BelviNia.EvviTec.Ads;
using UnityEngine.SceneManagement;

	public class GamePanelMgr : MonoBehaviour {

		public delegate void CallBack ();

		public static int ReviveCount;

		private CallBack	action;
		/// <summary>
		/// Copied from GlobalData.reviveTimes in Awake; only this instance's copy is decremented,
		/// so a new manager starts from whatever GlobalData holds.
		/// </summary>
		private int	reviveTimes;
		private int watchAdsTimes;
		
		public Transform  revivePanel;
		public Transform  overPanel;
		public Transform  hintPanel;
		public Transform videoPanel;
		public tk2dUIItem deltaVideoBtn;
		public tk2dUIItem saveVideoBtn;
		public static bool saveOrDel;
		
		/// <summary>
		/// Never reset, so the hint panel opens at most once per manager instance, even after
		/// CloseHintPanel hides it.
		/// </summary>
		private bool	isShowHintPanel;
		
		public tk2dUIItem reviveConfirmBtn;
		public tk2dUIItem reviveCloseBtn;
		public tk2dUIItem reviveWatchAdBtn;

		
		public tk2dUIItem overRestartBtn;
		public tk2dUIItem overShareBtn;
		public tk2dUIItem overBackAdBtn;

		public tk2dUIItem hintConfirmBtn;
		
		public Transform overobj;
		public Transform finishobj;
		
		public TextMesh reviveTimesText;
		public TextMesh overProgerssText;
		public tk2dSprite endTitleText;
		public TextMesh finishTimeText;
		public TextMesh noAdText;
		public GameObject ReviveHint;
		
		private static int	   reviveIndex = -1;

		public static int CloseADCount = 0;
		public static bool CanADShow = true;
		
		public static GamePanelMgr instance;
		public static bool isShowBanner;

		public GameObject btns;
		public Slider ps;

		public GameObject player;
		private GameObject finish;
        public const string PATH = "/storage/emulated/0/" + "Mob/com.belvinia.dbzqy.uc/cache/" + "videoes/";
        public GameObject pausePanel;
        public Text resultTime;
        private float timer = 0;
        private float timer2 = 0;
        private float timer3 = 0;
	    private float timer4 = 0;

	    private bool canOpenScroll;
	    private bool canOpenScrollContent;
	    private bool openLRBG;
	    private bool openLRC;

        public GameObject tip;
	    public Button pause;
	    public GameObject phoneCamera;
	    public GameObject imgPause;
	    public Button shareBtn;

		private bool canclose = true;
		
		void Awake(){
			instance = this;
			reviveTimes = GlobalData.reviveTimes;
	    }

	    private void ShareBtnClick()
	    {
	        AndroidJavaClass ajc=new AndroidJavaClass("com.tj.sdk.Util");
	        ajc.CallStatic("openDirection",ScreenRec.instance.GetLastLocalVideoPath());
	    }
        private void ContinueBtnClick()
        {
            Time.timeScale = 1f;
            pausePanel.SetActive(false);
        }

        private void PauseBtn()
        {
            Time.timeScale = 0f;
            pausePanel.SetActive(true);
        }
		
		void Start () {
	        if (TJSDKBase.Instance.GetAdLocState() == AdLocation.AdLocState.Open)
	        {
	            Debug.Log("展示banner");
	            TJSDKBase.Instance.ShowBanner();
	        }

			// isShowBanner is static, so once the 3-second coroutine has finished, later managers
			// skip starting it.
			if (!isShowBanner) {
				StartCoroutine (showBanner());
			}
		}



		IEnumerator showBanner(){
			yield return new WaitForSeconds (3);
			Debug.Log ("request show banner");
			isShowBanner = true;
		}
		
		/// <summary>
		/// Each += here has a matching -= in OnDisable; keep the two lists paired, or a disabled or
		/// destroyed manager stays subscribed to the shared GameEvent.
		/// </summary>
		void OnEnable () {
			reviveConfirmBtn.OnClickUIItem += BtnsClick;
			reviveCloseBtn.OnClickUIItem += BtnsClick;
			reviveWatchAdBtn.OnClickUIItem += BtnsClick;
			hintConfirmBtn.OnClick += CloseHintPanel;
			overRestartBtn.OnClickUIItem += BtnsClick;
			overShareBtn.OnClickUIItem += BtnsClick;
			overBackAdBtn.OnClickUIItem += BtnsClick;
			deltaVideoBtn.OnClickUIItem += BtnsClick;
			saveVideoBtn.OnClickUIItem += BtnsClick;
			Singleton<GameEvent>.Instance.Revive += Revive;
			Singleton<GameEvent>.Instance.HeroDie += HeroDie;
			Singleton<GameEvent>.Instance.FinishRun += FinishRun;
			Singleton<GameEvent>.Instance.OverRun += OverRun;
		}
		
		void OnDisable () {
			reviveConfirmBtn.OnClickUIItem -= BtnsClick;
			reviveCloseBtn.OnClickUIItem -= BtnsClick;
			reviveWatchAdBtn.OnClickUIItem -= BtnsClick;
			overRestartBtn.OnClickUIItem -= BtnsClick;
			overShareBtn.OnClickUIItem -= BtnsClick;
			overBackAdBtn.OnClickUIItem -= BtnsClick;
			hintConfirmBtn.OnClick -= CloseHintPanel;
			deltaVideoBtn.OnClickUIItem -= BtnsClick;
			saveVideoBtn.OnClickUIItem -= BtnsClick;
			Singleton<GameEvent>.Instance.Revive -= Revive;
			Singleton<GameEvent>.Instance.HeroDie -= HeroDie;
			Singleton<GameEvent>.Instance.FinishRun -= FinishRun;
			Singleton<GameEvent>.Instance.OverRun -= OverRun;
		}
		
		void HeroDie(){
			StartCoroutine("WaitForShowRevivePanel");
		}

		void Revive(){
			HeroCtrl.instance.Revive ();
		}
		
		void FinishRun(){
            ShowFinishPanel();
		    
		}
		
		void OverRun(){
			StartCoroutine("WaitForShowOverPanel");
		}

		IEnumerator WaitForShowOverPanel(){
			// WaitForSeconds counts scaled time, so this wait only elapses while timeScale is
			// above 0.
			yield return new WaitForSeconds(0.3f);
			ShowOverPanel();
		}
		
		void ArriveEnd(){
			
		}
	 
		public void ShowHintPanel(){
			if (!isShowHintPanel) {
				isShowHintPanel = true;
				hintPanel.gameObject.SetActive (true);
			}
		}
		
		void CloseHintPanel(){
			hintPanel.gameObject.SetActive (false);
		}
			
		IEnumerator WaitForShowRevivePanel(){
			Debug.Log ("show Revive Panel");
			yield return new WaitForSeconds(0.8f);
			ShowRevivePanel ();
		}
		
		void ShowRevivePanel(){
			// Pauses first; with reviveTimes at 0 or below the over panel replaces the revive
			// panel, and the counter text is updated either way.
			Time.timeScale = 0;
			if (reviveTimes <= 0) {
				ShowOverPanel ();
			} else {
				revivePanel.gameObject.SetActive (true);
			}
			reviveTimesText.text = reviveTimes.ToString ();
		}

		
		//panel button callback
		
		void Restart () {
			SoundControl.Instance.StopBG();
			SoundControl.Instance.StopSound();
			SpringModeCon.main.isSpringMode = true;
			// Template 11's level becomes the current level in LEVEL mode; timeScale is reset
			// because it is global and survives the scene load.
			SongInfo info = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(11);
			GlobalData.gameMode = GameModel.LEVEL;
			GlobalData.curLevel = info.Level;
		    Time.timeScale = 1f;
		    SceneManager.LoadScene(0);
		}
		
		void BackToMainPanel () {
			SoundControl.Instance.StopBG();
			SoundControl.Instance.StopSound();
			Application.LoadLevel(0);
		}
		
		void BackBtn () {
			Application.LoadLevel (3);
		}
		
		void CloseRevivePanel () {
			Time.timeScale = 1;
			TimeCtrl.instance.isFinish = false;
			revivePanel.gameObject.SetActive (false);
		}

		void CloseVideoPanel()
		{
			videoPanel.gameObject.SetActive(false);
			overPanel.gameObject.SetActive(true);
			saveOrDel = true;
		}

		void ShowVideoPanel()
		{
			overPanel.gameObject.SetActive(false);
			videoPanel.gameObject.SetActive(true);
		}
		
		void ShowOverPanel () {
            // The over and finish views share overPanel and differ only in which of overobj or
            // finishobj is active; both show an interstitial first when the ad location is open.
            if (TJSDKBase.Instance.GetAdLocState() == AdLocation.AdLocState.Open)
            {
                TJSDKBase.Instance.ShowInsert();
            }
            Time.timeScale = 0;

			if(GlobalData.gameMode==GameModel.LEVEL){
				endTitleText.SetSprite ("levelText_" + GlobalData.curLevel);
			}else if(GlobalData.gameMode==GameModel.ENDLESS){
				endTitleText.SetSprite ("levelText_0");
			}
			
			overPanel.gameObject.SetActive (true);
			overobj.gameObject.SetActive (true);
			finishobj.gameObject.SetActive (false);
			
			// Level 3 uses sprite "levelText_3" and, with progress 45, shows "45%" and stores 0.45
			// at songPercent[13]; ENDLESS shows distance with two decimals, e.g. 12.5 becomes
			// "12.50".
			if(GlobalData.gameMode==GameModel.LEVEL){
				overProgerssText.text = TimeCtrl.instance.progress.ToString () + "%";
				Player.main.songPercent [GlobalData.curLevel + 10] = TimeCtrl.instance.progress/100f;
			}else if(GlobalData.gameMode==GameModel.ENDLESS){
				overProgerssText.text = TimeCtrl.instance.distance.ToString("0.00");
			}
		}

		void ShowShareBtn()
		{
		}
		
		void ShowFinishPanel () {
            if (TJSDKBase.Instance.GetAdLocState() == AdLocation.AdLocState.Open)
            {
                TJSDKBase.Instance.ShowInsert();
            }
			if(GlobalData.gameMode==GameModel.LEVEL){
				endTitleText.SetSprite ("levelText_" + GlobalData.curLevel);
			}else if(GlobalData.gameMode==GameModel.ENDLESS){
				endTitleText.SetSprite ("levelText_0");
			}
			
			// Unlike ShowOverPanel, this does not set timeScale to 0, so time keeps running behind
			// the finish view.
			overPanel.gameObject.SetActive (true);
			overobj.gameObject.SetActive (false);
			finishobj.gameObject.SetActive (true);
			
			
			finishTimeText.text = TimeCtrl.instance.time.ToString ("0.00");


			// GameCenterMgr is created on first access if the scene has none.
			MonoSingleton<GameCenterMgr>.Instance.UploadLevelRanks(GlobalData.curLevel,TimeCtrl.instance.time);
		    ShowShareBtn();
		}
		
		void CloseOverPanel () {
			Time.timeScale = 1;
			overPanel.gameObject.SetActive (false);
		}

		private void BtnsClick(tk2dUIItem btn){
			
			Debug.Log (btn.name);
			
			
			if (btn == reviveConfirmBtn) {
				Time.timeScale = 1;
			   //没有钥匙，弹出买东西的面板
                if(reviveTimes == 0){
					ShopMgr.instance.ShowPanel();
					return;
				}

			    // The callback acts only on a true result: it spends one revive, raises revive
			    // (reaching HeroCtrl through Revive above), then closes the panel; a false result
			    // leaves the panel open.
			    TJSDKBase.Instance.ShowIncent(delegate(bool result)
			    {
			        if (result)
			        {
			            reviveTimes--;
			            Singleton<GameEvent>.Instance.revive();
			            CloseRevivePanel();
			        }
			    });
			}else if (btn == reviveCloseBtn) {
				// CloseRevivePanel restores timeScale to 1 before overRun starts the 0.3 s wait,
				// which could not elapse at 0.
				CloseRevivePanel();
				Singleton<GameEvent>.Instance.overRun();
			}else if (btn == reviveWatchAdBtn) {
			}else if (btn == overRestartBtn) {
				Time.timeScale = 1;
			    // LoadLevel takes effect on the next frame, so the camera reset and CloseOverPanel
			    // below still run against this scene's objects.
			    Application.LoadLevel("BFYFGameScene");
                MonoSingleton<CameraMove_zh>.Instance.BackToReStart();
				CloseOverPanel();
			}else if (btn == overShareBtn) {
				Time.timeScale = 1;
				Application.LoadLevel(1);
			}else if (btn == overBackAdBtn) {
			    MonoSingleton<CameraMove_zh>.Instance.BackToUI();
				CloseOverPanel();
			}
			else if (btn == deltaVideoBtn)
			{
			}
			else if (btn == saveVideoBtn)
			{
			}
		}
		
		void noAD(){
			noAdText.color = new Color (0,0,0,1);
			Util.DoTweenKill (noAdText.gameObject);
			Util.AlphaTo (noAdText.gameObject, 1, 1, 1, HideNoAdText);
		}
		
		void HideNoAdText () {
			Util.AlphaTo (noAdText.gameObject, 1, 0, 1, null);
		}
		
		void WatchADOver(){
			watchAdsTimes ++;
			Debug.Log ("WatchADOver!!!");
			Singleton<GameEvent>.Instance.revive ();
			CloseRevivePanel();
		}

		void OnApplicationFocus(bool focus)
		{
			// Acts only on focus loss while CanADShow is set; the very first such loss just stores
			// FirstInstall = 1 and returns.
			if (!focus && CanADShow) {
				if(PlayerPrefs.GetInt("FirstInstall",0 )==0){
					PlayerPrefs.SetInt("FirstInstall",1);
					return;
				}

				if (HeroCtrl.instance != null) {
					if (HeroCtrl.instance.curState == HeroBase.HeroState.die) {
						return;
					}
				} else if (SpringPlayer.instance.curState == HeroBase.HeroState.die) {
					return;
				}
			}
		}
		
		IEnumerator TimeCount(){
			// Twenty one-second waits in scaled time, so the count stalls while the game is
			// paused.
			for (int i = 0; i<20; i++) {				
				yield return new WaitForSeconds(1);
			}
			CanADShow = true;
		}
		
		
		void OnDestroy(){
			// Stops the music and, when the ad location is open, closes the banner shown in Start.
			SoundControl.Instance.StopBG();
			
            Debug.Log("关闭banner");

            if (TJSDKBase.Instance.GetAdLocState() == AdLocation.AdLocState.Open)
            {
                Debug.Log("关闭banner");
                TJSDKBase.Instance.CloseBanner();
            }
		}
		
	}
