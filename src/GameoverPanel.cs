/*
 * Runs the end-of-round panel. On init it stops any screen or microphone recording, hides the
 * in-game button bar and picks the normal or score layout from Player.main.gameMode. On open it
 * fills either the stamina view or the score breakdown, plus a win or loss title. In normal mode
 * OnOpen subscribes three Player delegates, and OnClose removes the same three plus the
 * TiliCardLeft timer, so the two must stay paired. After a recording, canclose stays false for
 * four seconds, and Restart, BackMenu and the share button refuse to act until the Canclose timer
 * sets it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameoverPanel : PanelLogic
{

    private GameObject tiliAni;
    private GameObject tiliOwned;
    /// <summary>
    /// Parent of the stamina icons; OnTiliChanged shows or hides its children by index. It is found
    /// under the same name as tiliOwned.
    /// </summary>
    private Transform tiliRoot;
    private Text tiliText;
    private Text tiliRestoreCount;

    /// <summary>
    /// tili shows stamina, and tiliCard replaces it while Player.main.TiliFree() is true, with
    /// tiliCardLeft counting down the card's remaining time.
    /// </summary>
    private GameObject tili;
    private GameObject tiliCard;
    private Text tiliCardLeft;

    private Button shareVedio;
    private Button restart;
    private Text context;
    private Text title;
    private GameObject normalRoot;
    private GameObject scoreRoot;

    private Text disScore;
    private Text colScore;
    private Text passScore;
    private Text totleScore;
    private Text getScore;

    /// <summary>
    /// Looked up under the scene root in OnInit and hidden there when a screen recording is
    /// stopped.
    /// </summary>
    public GameObject phoneCamera;

    /// <summary>
    /// Microphone recorder on the main camera; OnInit stops it when no screen recording is running.
    /// </summary>
    public MicroPhoneInput1 input;

    int selectedIndex;

    private Text NormalTitle;
    private Text NormalProgress;

    /// <summary>
    /// 视频是否可以关闭
    /// </summary>
    private bool canclose = true;

    public const string PATH = "/storage/emulated/0/Mob/com.belvinia.dbzqy.lenovo/cache/videoes/";

    public GameoverPanel():base("GameoverPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();

        GamePanel gamePanel = UIManager.GetPanelScript<GamePanel>();
        // Asks the game panel for its score before this panel reads Player.main.GameScore; this is
        // skipped when no GamePanel exists.
        if (gamePanel != null) gamePanel.GetGameScore();
        phoneCamera = gameObject.transform.root.gameObject.FindChild("PhoneCamera");
        input = Camera.main.GetComponent<MicroPhoneInput1>();
        canclose = true;

        title = gameObject.FindChild<Text>("Title");
        context = gameObject.FindChild<Text>("Context");

        shareVedio = gameObject.FindChild<Button>("ShareVedio");
        // Captured before Player.main.isRecording is reset just below, so the share button and the
        // four-second lock further down still see that a recording ran.
        bool recording = Player.main.isRecording;
        shareVedio.gameObject.SetActive(recording);

        restart = gameObject.FindChild<Button>("Restart");

        normalRoot = gameObject.FindChild("NormalRoot");
        scoreRoot = gameObject.FindChild("ScoreRoot");


        disScore = gameObject.FindChild<Text>("DisScore");
        colScore = gameObject.FindChild<Text>("ColScore");
        passScore= gameObject.FindChild<Text>("PassScore");
        totleScore = gameObject.FindChild<Text>("TotleScore");
        getScore = gameObject.FindChild<Text>("GetScore");
        if (Player.main.isRecording)
        {
            ScreenRec.instance.StopRecoder();
            Player.main.isRecording = false;
            phoneCamera.SetActive(false);
        }
        else
        {
            // Without a screen recording, only the microphone recorder is stopped.
            input.StopMicroRecord();
        }
        // Hides the sibling Btns object; Restart shows it again.
        gameObject.transform.parent.gameObject.FindChild("Btns").SetActive(false);

        //录音 需要时间 保存
        normalRoot.SetActive(Player.main.gameMode == GameMode.normal);
        // Each layout is compared against its own mode, so a mode other than normal or score shows
        // neither.
        scoreRoot.SetActive(Player.main.gameMode == GameMode.score);
        if (recording)
        {
            // Locks leaving and sharing for four seconds; the Canclose delay timer then sets
            // canclose back to true.
            canclose = false;
            TimerManager.AddDelayTimer("Canclose", 4, (args) =>
             {
                 canclose = true;
             });

            GameObject camera = UIManager.uiCamera.gameObject.FindChild("PhoneCamera");
            camera.gameObject.SetActive(false);
            Player.main.isRecording = false;
            ScreenRec.instance.StopRecoder();
        }

        tili = gameObject.FindChild("Tili");
        tiliCardLeft = gameObject.FindChild<Text>("TiliCardLeft");
        tiliCard = gameObject.FindChild("TiliCard");
        tiliAni = gameObject.FindChild("TiliAni");
        tiliOwned = gameObject.FindChild("TiliOwned");
        tiliRoot = gameObject.FindChild<Transform>("TiliOwned");
        tiliText = gameObject.FindChild<Text>("TiliText");
        tiliRestoreCount = gameObject.FindChild<Text>("TiliRestoreCount");

        // Stops background music once the round has ended.
        SoundControl.Instance.StopBG();
    }

    /// <summary>
    /// Replaces the in-progress upload message that OnOpen's score branch writes into context with
    /// the finished one, using the same Player.main.GameScore.
    /// </summary>
    public void OnUploadScoreSucceed()
    {
        context.text = UtilTools.StringBuilder("恭喜你获得", Player.main.GameScore.ToString(), "地表积分，已经上传地表最强APP");
    }

    /// <summary>
    /// Chooses between the stamina view and the daily-card countdown; it runs from OnOpen and
    /// whenever dailyCardStartTimeChange fires.
    /// </summary>
    void CheckTiliCard(object[] args)
    {
        if (Player.main.TiliFree())
        {
            // Fills the countdown at once instead of waiting a second for the first timer tick.
            OnTiliCardLeft(null);
            tiliCard.SetActive(true);
            tili.SetActive(false);
            // Removes any earlier TiliCardLeft timer first, so repeated calls keep a single
            // one-second repeating timer under that name.
            TimerManager.Destroy("TiliCardLeft");
            TimerManager.AddTimerRepeat("TiliCardLeft", 1, OnTiliCardLeft);
        }
        else
        {
            tiliCard.SetActive(false);
            tili.SetActive(true);
        }
    }

    /// <summary>
    /// Ticks every second while the card is active, and once TiliFree() turns false it swaps back
    /// to the stamina view; the timer itself is destroyed only by CheckTiliCard or OnClose.
    /// </summary>
    void OnTiliCardLeft(object[] args)
    {
        tiliCardLeft.text = UtilTools.TimeFormat(Player.main.GetLeftDailyCardTime());
        if (!Player.main.TiliFree())
        {
            tiliCard.SetActive(false);
            tili.SetActive(true);
        }
    }

    /// <summary>
    /// 倒计时发生改变
    /// </summary>
    void OnTimeChanged(params object[] args)
    {
        // args[0] must be a bool that shows or hides the countdown's parent, and args[1] an int of
        // remaining time formatted without hours; other types throw on the cast.
        tiliRestoreCount.transform.parent.gameObject.SetActive((bool)args[0]);
        tiliRestoreCount.text = UtilTools.TimeFormatWithoutHour((int)args[1]);
    }

    /// <summary>
    /// 体力发生改变
    /// </summary>
    void OnTiliChanged(params object[] args)
    {
        // args[0] is the current stamina count, out of 5.
        int count = (int)args[0];

        for (int i = 0; i < tiliRoot.childCount; i++)
        {
            // Child i is shown when i >= 5 - count. With 5 children and count 3, children 2, 3 and
            // 4 show; count 0 shows none and count 5 shows all.
            tiliRoot.GetChild(i).gameObject.SetActive((5 - count) <= i);
        }
        // Shows text such as 3/5.
        tiliText.text = UtilTools.StringBuilder(count, "/5");
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        GamePanel gamePanel = UIManager.GetPanelScript<GamePanel>();

        NormalTitle = gameObject.FindChild<Text>("NormalTitle");
        NormalProgress = gameObject.FindChild<Text>("NormalProgress");
        if (Player.main.gameMode == GameMode.normal)
        {
            // Draws the current stamina before subscribing, so the view is right before any change
            // arrives.
            OnTiliChanged(new object[] { Player.main.TiliCount });
            // These three subscriptions are removed in OnClose under the same normal-mode check.
            Player.main.tiliCountChandeDelegate.AppendCalls(OnTiliChanged);
            Player.main.onTiliTimeChange.AppendCalls(OnTimeChanged);
            Player.main.dailyCardStartTimeChange.AppendCalls(CheckTiliCard);
            CheckTiliCard(null);
            restart.gameObject.SetActive(true);
            context.text = "重新开始还是返回主页？";
        }
        else
        {

            restart.gameObject.SetActive(false);
            context.text = UtilTools.StringBuilder("恭喜你获得", Player.main.GameScore.ToString(), "地表积分，正在上传地表最强APP");
            // Score mode sends the score through the component on the scene object found by name;
            // OnUploadScoreSucceed writes the finished message.
            GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>().SendScore();

            // The three part scores and the total come from GamePanel, while getScore shows
            // Player.main.GameScore.
            disScore.text = gamePanel.GetProgressScore().ToString();
            colScore.text = gamePanel.GetDaojuScore().ToString();
            passScore.text = gamePanel.GetWinScore().ToString();
            print(gamePanel.totleScole);
            totleScore.text = gamePanel.totleScole.ToString();
            getScore.text = Player.main.GameScore.ToString();
        }



        // showParams[0] must be a bool win flag; an empty array or another type throws here.
        if ((bool)showParams[0])
        {
            title.text = "游戏胜利";
        }
        else
        {
            title.text = "游戏失败";
        }

        if (gamePanel != null)
        {
            // Progress is saved before it is shown, and the percentage is truncated, so a progress
            // of 0.876 shows 87%.
            gamePanel.SaveSongProgress();
            NormalTitle.text = gamePanel.songInfo.Name;
            NormalProgress.text = "完成度：" + (int)(gamePanel.songProgress * 100) + "%";
            // Both branches end the same analytics event for gamePanel.key; only the log line
            // tells a completed level from a failed one.
            if (gamePanel.songProgress >= 1)
            {
                Debug.Log("完成关卡");
                TJSDKBase.Instance.AnalyzeEventEnd(gamePanel.key);
            }
            else
            {
                Debug.Log("关卡失败");
                TJSDKBase.Instance.AnalyzeEventEnd(gamePanel.key);
            }
        }


        BindButton("Menu", BackMenu);
        BindButton("Restart", Restart);
        BindButton(shareVedio, () =>
        {
            // Blocked only while the lock is on and the button is visible.
            if (!canclose && shareVedio.gameObject.activeSelf)
            {
                SystemPromopt.ShowTip("提示", "视频合成中请稍后");
                return;
            }
            // Calls a static openDirection method of an Android Java class with the last local
            // video path, so this needs an Android device.
            AndroidJavaClass cls = new AndroidJavaClass("com.tj.sdk.Util");
            cls.CallStatic("openDirection", ScreenRec.instance.GetLastLocalVideoPath());
            TJSDKBase.Instance.AnalyzeEvent("button_share");
        });
    }

    private void Restart()
    {
        if (!canclose)
        {
            SystemPromopt.ShowTip("提示", "视频合成中请稍后");
            return;
        }
        TJSDKBase.Instance.AnalyzeEvent("button_restart");
        // Shows the Btns bar again before the stamina check, so it stays visible even when no
        // stamina is spent.
        gameObject.transform.parent.gameObject.FindChild("Btns").SetActive(true);
        SoundControl.Instance.PlaySound("btn");
        // The game restarts and this panel hides only when CostTili returns true; otherwise the
        // panel stays open.
        if (Player.main.CostTili())
        {
            GamePanel gamePanel = UIManager.GetPanelScript<GamePanel>();
            if (gamePanel != null)
            {
                gamePanel.Restart();
            }
            base.HideSelf();
        }
    }

    private void BackMenu()
    {
        
        if (!canclose)
        {
            SystemPromopt.ShowTip("提示", "视频合成中请稍后");
            return;
        }
        TJSDKBase.Instance.AnalyzeEvent("button_back");
        SoundControl.Instance.PlaySound("back");
        // Clears the pause flag before leaving the game.
        Player.main.isPausing = false;
        // Menu panels are created only when no MainPanel exists yet. Score mode creates
        // MainPanel first, so that ScoreModePanel is on top of it.
        if (!UIManager.HasPanel<MainPanel>())
        {
            if (Player.main.gameMode == GameMode.score)
            {
                GamePanel _gamePanel = UIManager.GetPanelScript<GamePanel>();
                // Refreshes the game score before the score-mode menu is built.
                if (_gamePanel != null) _gamePanel.GetGameScore();
                print("创建返回面板");
                print("返回积分模式主界面over");
                UIManager.CreatePanel<MainPanel>();
                UIManager.CreatePanel<ScoreModePanel>();
            }
            else
            {
                // Normal mode returns to AlbumPanel alone.
                UIManager.CreatePanel<AlbumPanel>();

            }
        }

        // The game panel is hidden before this one, whether or not any menu panels were created.
        GamePanel gamePanel = UIManager.GetPanelScript<GamePanel>();
        if (gamePanel != null)
        {
            gamePanel.HideSelf();
        }

        base.HideSelf();
    }

    protected override void OnClose(bool pushSelf)
    {
        // Unsubscribes only in normal mode, matching OnOpen, which subscribed only then; the
        // TiliCardLeft timer is destroyed here too.
        if (Player.main.gameMode == GameMode.normal)
        {
            Player.main.tiliCountChandeDelegate.RemoveCalls(OnTiliChanged);
            Player.main.onTiliTimeChange.RemoveCalls(OnTimeChanged);
            Player.main.dailyCardStartTimeChange.RemoveCalls(CheckTiliCard);
            TimerManager.Destroy("TiliCardLeft");
        }
    }
}
