/*
 * Runs the play screen for one song: it builds the level from a map config, plays the music, shows
 * timed lyrics as karaoke lines, and tracks progress and score. OnInit looks up the scene objects
 * and subscribes to player events. OnOpen takes the SongInfo and starts the chain LoadMapConfig →
 * LoadMap → OnLoadOver, which loads the lyrics; the lyric callback starts the music. Update uses
 * the shared clock totleTime to drive the lyrics, progress bar, background colour, countdowns and
 * tips. Player.main.isPausing gates all of this, and the pause, restart, revive and save-point
 * methods set or rewind the same clock and lyric indices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
/// <summary>
/// 游戏界面
/// </summary>
public class GamePanel : PanelLogic
{
    #region UI
    private GameObject phoneCamera;
    private Button pauseBtn;
    private Text volumeText;
    private Text volumeText2;
    private Text VolumeText3;
    private RectTransform lrcMask;

    private Text timeText;  //计时文本
    #endregion

    /// <summary>
    /// Lyric lines keyed by start time in seconds. mList is indexed in the same order that
    /// sentenceIndex and prepareindex walk. The field stays null until LRCHelper finishes loading,
    /// and Update skips the lyric clock until then.
    /// </summary>
    private DictionaryEx<float, string> lrcDic;
    private float nextSentenceTime;
    private int sentenceIndex;
    /// <summary>
    /// Seconds of play since SetLRC or Restart, advanced only on unpaused frames. The lyrics,
    /// progress, colour, countdown and tip logic all compare against it.
    /// </summary>
    private float totleTime;
    private Slider progressSlider;
    private Image colorImage;

    /// <summary>
    /// Clock value at the mid-point save. Zero means nothing has been saved yet, and SaveMidPoint
    /// only records when it is zero.
    /// </summary>
    public float savedTime;//保存的位置点时间
    private float audioTime;
    private int mapIndex;
    private float savedDis;
    private int savesentenceIndex;
    /// <summary>
    /// Index of the lyric line that was already prepared when the save was taken.
    /// StartFromSavePoint prepares it again.
    /// </summary>
    private int saveprepareindex;
    private Vector3 playerPos;

    private GameObject player;

    private Text coinText;
    private Text scoreText;
    private Text scoreText2;

    private Color savedColor;

    #region 词的变换特效绑定控件
    private Text lrcText1;
    private RectTransform colorLrc1;
    private Text lrcText1Copy;
    private Text lrcText2;
    private RectTransform colorLrc2;
    private Text lrcText2Copy;
    #endregion
    private Text earTip;
    private GameObject countDown;
    private Slider micSlider;
    private Slider songSlider;
    private LRCHelper lrcHelper;
    /// <summary>
    /// The colour most recently tweened onto colorImage. Update compares against it so each colour
    /// change starts only one tween.
    /// </summary>
    private Color currentColor;//当前总进度底色
    private Color greenColor;//绿色
    private Color pinkColor;//粉色
    private Dictionary<string, GameObject> mapRoots;
    private G2MusicEF layOut;
    /// <summary>
    /// Each flag turns true once the clock passes the matching countdown point, so every countdown
    /// plays once per run.
    /// </summary>
    private float[] countDownpoints;
    private bool[] countDownBool;//5 4 3 2 1
    /// <summary>
    /// True until the ear tip has started fading. Restart sets it back.
    /// </summary>
    private bool isTipIn = true;
    /// <summary>
    /// Tip text keyed by the time at which it appears. tipBool uses the same keys to mark tips
    /// already shown.
    /// </summary>
    private Dictionary<float, string> tip;
    private Dictionary<float, bool> tipBool;
    private Text tipText;
    private MicroPhoneInput1 _input;
    private RectTransform tempMapPoint;
    private GameObject tempMap;
    private GameObject btns;
    private Text headsetTip;
    public string key = string.Empty;
    private GameObject mRomoteAdButton;
    [HideInInspector]
    public int reviveTimes = 3;

    public GamePanel() : base("GamePanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        earTip = gameObject.FindChild("EarTip").GetComponent<Text>();
        gameObject.transform.SetAsFirstSibling();
        _input = UnityEngine.Camera.main.GetComponent<MicroPhoneInput1>();
        currentColor = greenColor;
        prepareindex = 0;
        tempMap = gameObject.FindChild("TempMap");
        tempMapPoint = gameObject.FindChild<RectTransform>("TempMapPoint");
        tipText = gameObject.FindChild<Text>("Tip");
        phoneCamera = UIManager.uiCamera.gameObject.FindChild("PhoneCamera");
        countDown = gameObject.FindChild("CountDown");
        micSlider = gameObject.FindChild<Slider>("MicSlider");
        songSlider = gameObject.FindChild<Slider>("SoundSlider");
        // The sliders start at the stored offsets. Their listeners, added below, write any change
        // straight back to Player.main.
        micSlider.value = Player.main.inputOffset;
        songSlider.value = Player.main.songOffset;
        layOut = gameObject.FindChild<G2MusicEF>("LayOut");
        coinText = gameObject.FindChild<Text>("CoinText");
        scoreText = gameObject.FindChild<Text>("ScoreText");
        scoreText2 = gameObject.FindChild<Text>("ScoreText2");
        colorImage = gameObject.FindChild<Image>("ColorImage");
        pauseBtn = gameObject.FindChild<Button>("PauseBtn");
        timeText = gameObject.FindChild<Text>("TimeText");
        volumeText = gameObject.FindChild<Text>("VolumeText");
        volumeText2 = gameObject.FindChild<Text>("VolumeText2");
        VolumeText3 = gameObject.FindChild<Text>("VolumeText3");
        lrcText1 = gameObject.FindChild<Text>("LrcText1");
        lrcText1Copy = gameObject.FindChild<Text>("LrcText1Copy");
        colorLrc1 = gameObject.FindChild<RectTransform>("ColorLrc1");
        lrcText2 = gameObject.FindChild<Text>("LrcText2");
        lrcText2Copy = gameObject.FindChild<Text>("LrcText2Copy");
        colorLrc2 = gameObject.FindChild<RectTransform>("ColorLrc2");
        progressSlider = gameObject.FindChild<Slider>("ProgressSlider");
        player = gameObject.FindChild("Player");

        mapRoots = new Dictionary<string, GameObject>();
        mapRoots.Add("BGRootBack", gameObject.FindChild("BGRootBack"));
        mapRoots.Add("MapRoot", gameObject.FindChild("MapRoot"));
        mapRoots.Add("BGRootFront", gameObject.FindChild("BGRootFront"));
        mapRoots.Add("LineRoot", gameObject.FindChild("LineRoot"));

        // Called for its side effect of getting the microphone singleton ready. The return value
        // is unused.
        MicroPhoneInput1.getInstance();

        //状态监听
        OnCoinChange(null);
        Player.main.scoreDelegate.AppendCalls(OnScoreChange);
        Player.main.coinDelegate.AppendCalls(OnCoinChange);

        micSlider.onValueChanged.AddListener(OnmicSlider);
        songSlider.onValueChanged.AddListener(OnsongSlider);

        // The score counter is shown only in score mode and the coin counter only in normal mode.
        scoreText.transform.parent.gameObject.SetActive(Player.main.gameMode == GameMode.score);
        coinText.transform.parent.gameObject.SetActive(Player.main.gameMode == GameMode.normal);
        // The Btns object is a sibling under the parent panel. OnOpen shows it and OnClose hides
        // it.
        btns = gameObject.transform.parent.gameObject.FindChild("Btns");
        headsetTip = gameObject.FindChild<Text>("HeadSetTip");

    }
    private void OnmicSlider(float value)
    {
        Player.main.inputOffset = value;
    }

    private void OnsongSlider(float value)
    {
        Player.main.songOffset = value;
        // The new offset has to be written before ChangeSoundVolume runs, so the volume is
        // reapplied using the new value.
        SoundControl.Instance.ChangeSoundVolume();
    }

    /// <summary>
    /// 金币变化回调
    /// </summary>
    /// <param name="args"></param>
    private void OnCoinChange(object[] args)
    {
        coinText.text = Player.main.Coin.ToString();
    }
    private float progressRate;
    private float daojuRate;
    private int passScore;
    private int tempScore;
    public SongInfo songInfo;
    private float[] colorChangeTime;
    public float songProgress;
    private string showingSentence;
    private int prepareindex;
    private int showIndex;
    public int norReviveTimes;
    private int totleconfig;
    /// <summary>
    /// 分数变化回调
    /// </summary>
    private void OnScoreChange(object[] args)
    {
    }
    private void Setrates()
    {
        // Example for Star = 2: progressRate = 2, daojuRate = 12, passScore = 80. These feed
        // SetCurrentScore and the Get*Score methods.
        progressRate = 1 + 0.5f * songInfo.Star;//歌曲进度比例
        daojuRate = 6 + 3 * songInfo.Star;//道具分比例
        passScore = 40 + 20 * songInfo.Star;//过关奖励积分
    }
    /// <summary>
    /// 计算当前总分
    /// </summary>
    /// <returns></returns>
    private void  SetCurrentScore()
    {
        // Item score is the collected count times daojuRate, and progress score is progressRate ×
        // 100 × the progress fraction. Example: Star 2, Score 10, progress 0.5 gives 120 + 100 =
        // 220.
        tempScore = (int)(Player.main.Score*daojuRate) + (int)(progressRate * 100 * progressSlider.value);
        scoreText.text = tempScore.ToString();
        // Below 200 the run earns nothing. Above it, every full 10 points earns 1 and the cast
        // truncates. So 220 shows (20/10)+2 = 4, or 2 for the free song, which gets no +2 bonus.
        if (tempScore < 200)
        {
            scoreText2.text = "未达标";
        }
        else if(songInfo.ID == Player.main.freesong)
        {
            scoreText2.text = UtilTools.StringBuilder((tempScore-200)/10);
        }
        else
        {
            scoreText2.text = UtilTools.StringBuilder((tempScore-200)/10+2);
        }
    }

    /// <summary>
    /// 界面打开回调
    /// </summary>
    /// <param name="showParams"></param>
    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);

        // The analytics event key depends on mode and song slot 0–9. Any other slot leaves key at
        // its previous value.
        switch (Player.main.gameMode)
        {
            case GameMode.score:
                switch (Player.main.ScoreSong)
                {
                    case 0:
                        key = "TZ_gbqq";
                        break;
                    case 1:
                        key = "TZ_qlx";
                        break;
                    case 2:
                        key = "TZ_jk";
                        break;
                    case 3:
                        key = "TZ_gwysgdsj";
                        break;
                    case 4:
                        key = "TZ_dx";
                        break;
                    case 5:
                        key = "TZ_shdxfn";
                        break;
                    case 6:
                        key = "TZ_yq";
                        break;
                    case 7:
                        key = "TZ_frx";
                        break;
                    case 8:
                        key = "TZ_hsmy";
                        break;
                    case 9:
                        key = "TZ_ylxb";
                        break;
                    default:
                        break;
                }
                TJSDKBase.Instance.AnalyzeEventBegin(key);
                break;
            case GameMode.normal:
                switch (Player.main.NormalSong)
                {
                    case 0:
                        key = "gbqq";
                        break;
                    case 1:
                        key = "qlx";
                        break;
                    case 2:
                        key = "jk";
                        break;
                    case 3:
                        key = "gwysgdsj";
                        break;
                    case 4:
                        key = "dx";
                        break;
                    case 5:
                        key = "shdxfn";
                        break;
                    case 6:
                        key = "yq";
                        break;
                    case 7:
                        key = "frx";
                        break;
                    case 8:
                        key = "hsmy";
                        break;
                    case 9:
                        key = "ylxb";
                        break;
                    default:
                        break;
                }
                TJSDKBase.Instance.AnalyzeEventBegin(key);
                break;
            default:
                break;
        }
        btns.SetActive(true);
        // -1 keeps the screen awake while playing. OnClose sets -2, which returns to the system
        // setting.
        Screen.sleepTimeout = -1;
        Player.main.isWin = false;
        // The game stays paused while the map and lyrics load. OnLoadOver clears the flag.
        Player.main.isPausing = true;
        // showParams[0] must be the SongInfo. Everything below and in Update reads it.
        songInfo = (SongInfo)showParams[0];
        Setrates();
        greenColor = songInfo.colorBase;
        pinkColor = songInfo.colorChange;
        colorChangeTime = songInfo.colorChangeTimes;
        countDownBool = new bool[songInfo.countDownpoints.Length];
        // Each tip string has the form "time:text" and is split at every ':'. Only the first two
        // parts are used, so text after a second ':' is dropped. A repeated time makes Add throw.
        if (songInfo.tips != null && songInfo.tips.Length != 0)
        {
            tip = new Dictionary<float, string>();
            tipBool = new Dictionary<float, bool>();
            foreach (string _tip in songInfo.tips)
            {
                string[] strs = _tip.Split(':');
                tip.Add(UtilTools.FloatParse(strs[0]), strs[1]);
                tipBool.Add(UtilTools.FloatParse(strs[0]), false);
            }
        }

        for (int i = 0; i < countDownBool.Length; i++)
        {
            countDownBool[i] = false;
        }
        // Starts the asynchronous level load. The level is ready only after OnLoadOver runs.
        LoadMapConfig();

        BindButton(pauseBtn, () =>
        {
            TJSDKBase.Instance.AnalyzeEvent("button_pause");
            SoundControl.Instance.PlaySound("btn", 1);
            Player.main.isPausing = true;
            SoundControl.Instance.PauseBG();
            ScreenRec.instance.PauseRecoder();
            // Random.Range with integer bounds excludes 7, so it picks one of these seven tips.
            string[] pauseTips = new string[] { "合理的调节灵敏度可以使你控制游戏人物时更加灵活", "请佩戴耳机，享受最佳体验", "每开始一局游戏都会消耗1点体力，也包括复活和重新开始喔", "地表挑战模式可以获得大量地表最强APP积分，每天2次机会等着你", "地表挑战模式会随机出现一首难度不等歌曲，挑战可获得大量地表最强APP积分", "你是我们寻找的最强杰迷么？快用录像功能把你的表现分享给大家吧", "解锁专辑需要上一个专辑达到一定的完成度，也可以用金币解锁喔" };
            // The first callback resumes music, clock and recording. The second ends the run
            // through the game-over panel without unpausing.
            SystemPromopt.Show("暂停", "小提示\n\n"+pauseTips[Random.Range(0,7)], () =>
            {
                TJSDKBase.Instance.AnalyzeEvent("button_con");
                SoundControl.Instance.GoOnBG();
                Player.main.isPausing = false;
                ScreenRec.instance.ResumeRecoder();
            }, () =>
            {
                TJSDKBase.Instance.AnalyzeEvent("button_count");
                UIManager.CreatePanel<GameoverPanel>(true, false);
                Debug.Log("3");
            }, "继续游戏", "立即结算");
        }, UIBase.ButtonAniType.shake, true, 0f, 118);

        phoneCamera.gameObject.SetActive(Player.main.defaultRecord);
        StartRecord();
        RecCon.instance.mask.SetActive(false);
        // The microphone input starts only when screen recording is off. StartRecord has already
        // set isRecording if recording was on.
        if (_input != null)
        {
            if (!Player.main.isRecording)
            {
                _input.StartRecord();
            }
        }
    }
    /// <summary>
    /// 游戏内连接耳机的时候是否继续游戏
    /// </summary>
    /// <param name="resume"></param>
    public void PauseGame(bool resume)
    {
        // Only score mode reacts to a headset change; in normal mode this does nothing. False
        // pauses and asks for the headset. True hides the headset tip and any open prompt, then
        // resumes.
        if (Player.main.gameMode == GameMode.score)
        {
            if (!resume)
            {
                SoundControl.Instance.PlaySound("btn", 1);
                Player.main.isPausing = true;
                SoundControl.Instance.PauseBG();
                ScreenRec.instance.PauseRecoder();

                SystemPromopt.Show("提示", "佩戴耳机才可以继续进行游戏", () =>
                {
                    SoundControl.Instance.GoOnBG();
                    Player.main.isPausing = false;
                    ScreenRec.instance.ResumeRecoder();
                }, () =>
                {
                    Debug.Log("4");
                    UIManager.CreatePanel<GameoverPanel>(true, false);
                }, string.Empty, string.Empty);
               
            }
            else
            {
                if (headsetTip.gameObject.activeSelf)
                {
                    headsetTip.gameObject.SetActive(false);
                }
                SystemPromopt pop = UIManager.GetPanelScript<SystemPromopt>();
                if (pop != null)
                {
                    pop.HideSelf();
                }
                SoundControl.Instance.GoOnBG();
                Player.main.isPausing = false;
                ScreenRec.instance.ResumeRecoder();
            }
        }
    }
    /// <summary>
    /// 摄像头录屏开始录制
    /// </summary>
    private void StartRecord()
    {
        // With recording enabled, screen recording starts now. After a 5 s timer, the current tick
        // count is stored as the capture name and a screenshot texture is taken. The record button
        // sprite is refreshed in either case.
        if (Player.main.defaultRecord)
        {
            phoneCamera.gameObject.SetActive(Player.main.defaultRecord);
            Player.main.isRecording = true;
            ScreenRec.instance.StartRecoder();
            TimerManager.AddDelayTimer("WaitShoot", 5, (args) =>
              {
                  print("开始截图");
                  Player.main.lastMovieImage = System.DateTime.Now.Ticks.ToString();
                  Debug.Log(Player.main.lastMovieImage);
                  CaptureScreenController.Instance.CreateTexture(null);
                  print(Player.main.lastMovieImage);
              });
        }
        RecCon.instance.ChangeStateSprite();
    }
    /// <summary>
    /// 关闭回调
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        //关闭定时器
        TimerManager.Destroy("DelayCountDown");
        
        //状态监听
        Player.main.coinDelegate.RemoveCalls(OnCoinChange);
        Player.main.scoreDelegate.RemoveCalls(OnScoreChange);

        Screen.sleepTimeout = -2;
        RecCon.instance.mask.SetActive(false);
        btns.SetActive(false);
        // The banner is closed only when ads are not disabled for the player and the ad location
        // is reported Open.
        if (!Player.main.noAD&&TJSDKBase.Instance.GetAdLocState() == BelviNia.EvviTec.Ads.AdLocation.AdLocState.Open)
        {
            TJSDKBase.Instance.CloseBanner();
        }
    }

    public void SaveSongProgress()
    {
        float progress = 0;
        songProgress = progressSlider.value;
        // The stored best progress only goes up. Example: stored 0.6 and current 0.4 leaves 0.6. A
        // song with no entry gets the current value. Album unlocks are then checked against the
        // stored values.
        if (Player.main.songPercent.TryGetValue(songInfo.ID, out progress))
        {
            if (progress < progressSlider.value)
            {
                Player.main.songPercent[songInfo.ID] = progressSlider.value;
            }
        }
        else
        {
            Player.main.songPercent[songInfo.ID] = progressSlider.value;
        }
        Debug.Log(progressSlider.value);
        Player.main.CheckUnLockAlbum();
    }
    public float GetCurrentPercent()
    {
        return progressSlider.value;
    }

    public int GetCurrentSongID()
    {
        return songInfo.ID;
    }

   

    private void Update()
    {
        // While paused, nothing advances: not the clock, lyrics, colour, countdowns or tips.
        // Resuming continues from the same totleTime.
        if (Player.main.isPausing)
        {
            return;
        }
        if (lrcDic != null)
        {
            totleTime += Time.deltaTime;//计时
            //抵达下一句时间后切换
            if (totleTime >= nextSentenceTime)
            {
                // Only one line can advance per frame. If a frame spans two start times, the
                // second line comes up on the next frame.
                SetNextSentence();
            }
            timeText.text = totleTime.ToString();
        }

        if (songInfo != null)
        {
            // Progress is elapsed time over the song's total time. The slider keeps the value
            // within its own range, so the score never uses more than a full bar.
            progressSlider.value = totleTime/songInfo.TotleTime;
        }

        //屏幕底色根据时间改变


        #region 总分计算方式
        SetCurrentScore();
        #endregion
        #region 总分底色
        // colorChangeTime needs at least three entries and is read as descending times. Example
        // {90, 60, 30}: from 30 s to 60 s the background is pink, from 60 s to 90 s green, and
        // after 90 s pink. Before 30 s it keeps its current colour.
        if (totleTime >= colorChangeTime[0] && !currentColor.Equals(pinkColor))
        {
            currentColor = pinkColor;
            colorImage.DOColor(pinkColor, 1);
        }
        if (totleTime >= colorChangeTime[1] && totleTime < colorChangeTime[0] && !currentColor.Equals(greenColor))
        {
            currentColor = greenColor;
            colorImage.DOColor(greenColor, 1);
        }
        if (totleTime >= colorChangeTime[2] && totleTime < colorChangeTime[1] && !currentColor.Equals(pinkColor))
        {
            currentColor = pinkColor;
            colorImage.DOColor(pinkColor, 1);
        }
        #endregion


        #region 倒计时
        for (int i = 0; i < songInfo.countDownpoints.Length; i++)
        {
            if (!countDownBool[i] && totleTime > songInfo.countDownpoints[i])
            {
                // Turning the object off first means the activation takes effect even when the
                // previous countdown is still active.
                countDown.SetActive(false);
                countDown.SetActive(true);

                countDownBool[i] = true;
                if (i == 0)
                {
                    // The first countdown point loads the first lyric into a display line, so it
                    // is ready before its start time arrives.
                    PrepareNextSentence();
                }
            }
        }
        #endregion
        #region 提示动态变淡消失
        // The ear tip starts its 4 s fade the first time a countdown shows, and only once per run.
        if (countDown.activeSelf &&isTipIn )
        {
            isTipIn = false;
            print("开始变淡字体");
            earTip.DOColor(new Color(1, 1, 1, 0), 4);
        }
        #endregion
        #region  动态提示文字
        if (tip != null)
        {
            foreach (var _tip in tip)
            {
                // Each tip fires once. The old text fades out over 0.2 s, the text is replaced
                // when that tween completes, and then it fades back in.
                if (!tipBool[_tip.Key] && totleTime >= _tip.Key)
                {
                    tipText.DOColor(new Color(1, 1, 1, 0), 0.2f).OnComplete(() =>
                    {
                        tipText.text = tip[_tip.Key];
                        tipText.DOColor(Color.white, 0.2f);
                    });
                    tipBool[_tip.Key] = true;
                }
            }
        }

        #endregion
    }

    private void SetLRC(DictionaryEx<float, string> _lrcDic)
    {
        lrcDic = _lrcDic;
        print(lrcDic);
        // The music starts only once the lyrics have arrived, so the audio and totleTime both
        // begin at this point.
        SoundControl.Instance.PlaySoundBG(songInfo.MusicPath, 1, false, 0.4f * Player.main.songOffset, true);
        sentenceIndex = -1;
        totleTime = 0;
    }

    private void SetNextSentence()
    {
        sentenceIndex++;
        // The line is shown with nextSentenceTime, its own start time, before that field moves on
        // to the following line's time.
        ShowSentence(lrcDic[lrcDic.mList[sentenceIndex]], nextSentenceTime);
        if ((sentenceIndex + 1) >= lrcDic.mList.Count)
        {
            nextSentenceTime = 9999999;
        }

        else
        {
            nextSentenceTime = lrcDic.mList[sentenceIndex + 1];
        }
    }
    /// <summary>
    /// 展示当前文字
    /// </summary>
    /// <param name="nowSentence">当前文字</param>
    /// <param name="nowTime">当前文字的开始时间</param>
    private void ShowSentence(string nowSentence, float nowTime)
    {
        // Empty lines, and a line equal to showingSentence, are ignored. An empty line shows
        // nothing and the previous text stays on screen.
        if (string.IsNullOrEmpty(nowSentence))
        {
            return;
        }
        if (!string.IsNullOrEmpty(showingSentence) && showingSentence.Equals(nowSentence))
        {
            return;
        }

        float nextTime = 0;
        // The fill duration is the time until the next line starts. The last line uses the 9999999
        // sentinel, so its fill stays near zero width.
        if ((sentenceIndex + 1) >= lrcDic.mList.Count)
        {
            nextTime = 9999999;
        }
        else
        {
            nextTime = lrcDic.mList[sentenceIndex + 1];
        }
        // A line can only be sung if PrepareNextSentence already put it into one of the two slots;
        // otherwise nothing is highlighted. The mask grows linearly from zero width to the text's
        // size over the line's duration. Example: start 12.0 s and next 15.5 s give a 3.5 s fill.
        if (lrcText1.text.Equals(nowSentence))
        {
            colorLrc1.sizeDelta = new Vector2(0, 50);
            colorLrc1.DOSizeDelta(lrcText1.rectTransform.sizeDelta, nextTime - nowTime, false).SetEase(Ease.Linear);

            // While this slot is being sung, the other slot is filled with the upcoming line.
            PrepareNextSentence();
        }
        else if (lrcText2.text.Equals(nowSentence))
        {
            colorLrc2.sizeDelta = new Vector2(0, 50);
            colorLrc2.DOSizeDelta(lrcText2.rectTransform.sizeDelta, nextTime - nowTime, false).SetEase(Ease.Linear);
            PrepareNextSentence();
        }
    }

    /// <summary>
    /// 准备下一条语句的
    /// </summary>
    private void PrepareNextSentence()
    {
        if (prepareindex >= lrcDic.Count)
        {
            return;
        }

        while (string.IsNullOrEmpty(lrcDic[lrcDic.mList[prepareindex]]))
        {
            prepareindex++;
            // Reaching the end while skipping empty entries clears both lines.
            if (prepareindex >= lrcDic.Count)
            {
                lrcText1.text = string.Empty;
                lrcText1Copy.text = string.Empty;
                lrcText2.text = string.Empty;
                lrcText2Copy.text = string.Empty;
                return;
            }
        }


        if (showIndex % 2 == 0)
        {
            lrcText1.text = lrcDic[lrcDic.mList[prepareindex]];
            lrcText1Copy.text = lrcDic[lrcDic.mList[prepareindex]];
            colorLrc1.DOKill();
            colorLrc1.sizeDelta = new Vector2(0, 50);
        }
        else
        {
            lrcText2.text = lrcDic[lrcDic.mList[prepareindex]];
            lrcText2Copy.text = lrcDic[lrcDic.mList[prepareindex]];
            colorLrc2.DOKill();
            colorLrc2.sizeDelta = new Vector2(0, 50);
        }
        showIndex++;

        prepareindex++;
    }

    /// <summary>
    /// 保存当前歌曲进度等状态
    /// </summary>
    public void SaveMidPoint()
    {
        // A run keeps its first save point only. Restart clears savedTime so a new one can be
        // taken.
        if (savedTime != 0)
        {
            return;
        }
        savedTime = totleTime;
        AudioSource audio = SoundControl.Instance.GetMainClip();
        audioTime = audio.time;
        Map map = gameObject.FindChild<Map>("MapRoot");
        savedDis = map.runDis;
        mapIndex = map.unitIndex;
        savesentenceIndex = sentenceIndex;
        savedColor = colorImage.color;
        // One less than prepareindex, because prepareindex has already moved past the line waiting
        // in a slot. StartFromSavePoint prepares that line again.
        saveprepareindex = prepareindex-1;
        playerPos = (player.transform as RectTransform).anchoredPosition3D;
  
    }

    //普通模式的失败重开
    public void Restart()
    {
        savedTime = 0;
        audioTime = 0;
        earTip.gameObject.SetActive(false);
        for (int i = 0; i < countDown.transform.childCount; i++)
        {
            countDown.transform.GetChild(i).gameObject.GetComponent<Text>().color = Color.white;
        }
        countDown.SetActive(false);
        earTip.color = Color.white;
        isTipIn = true;
        // If the music clip still exists it is rewound and replayed. Otherwise the song is started
        // again with the same volume as SetLRC.
        AudioSource audio = SoundControl.Instance.GetMainClip();
        if (audio != null)
        {
            audio.time = 0;
            audio.Play();
        }
        else
        {
            SoundControl.Instance.PlaySoundBG(songInfo.MusicPath, 1, false, 0.4f * Player.main.songOffset, true);
        }

        totleTime = 0;
        Map map = gameObject.FindChild<Map>("MapRoot");
        map.runDis = 0;
        map.ForceUpdatePos();

        // WaitRestart shows the map units from the first one and puts the player back at the start
        // position one frame later.
        StartCoroutine(WaitRestart(true));

        sentenceIndex = -1;
        // As at the start, line 0 comes up on the first unpaused frame, and the first countdown
        // point prepares the first line.
        nextSentenceTime = 0;
        prepareindex = 0;
        lrcText1.text = string.Empty;
        lrcText1Copy.text = string.Empty;
        lrcText2.text = string.Empty;
        lrcText2Copy.text = string.Empty;
        colorImage.color = songInfo.colorBase;
        currentColor = greenColor;
        // Clearing these flags lets every countdown and tip fire again as the clock passes its
        // time.
        for (int i = 0; i < countDownBool.Length; i++) countDownBool[i] = false;
        if (tip != null) foreach (float time in tip.Keys) tipBool[time] = false;
        RecCon.instance.mask.SetActive(false);

        StartRecord();

        if (_input != null)
        {
            if (!Player.main.isRecording)
            {
                _input.StartRecord();
            }
        }
    }

    /// <summary>
    /// 从保存的中间点继续开始
    /// </summary>
    public void StartFromSavePoint()
    {
        AudioSource audio = SoundControl.Instance.GetMainClip();
        player.GetComponentInChildren<FrameMovie>().AniState = AniState.run;
        // The audio resumes at the saved audio position while the clock resumes at the saved
        // clock. The two were recorded together, so they stay in step.
        audio.time = audioTime;
        audio.Play();
        totleTime = savedTime;

        Map map = gameObject.FindChild<Map>("MapRoot");
        map.runDis = savedDis;
        map.ForceUpdatePos();
        // Resets the time scale to normal speed for the resumed run.
        Time.timeScale = 1;

        StartCoroutine(WaitRevive());

        // One less than the saved index, so SetNextSentence moves back onto the saved line and
        // sets nextSentenceTime to the line after it.
        sentenceIndex = savesentenceIndex-1;
        SetNextSentence();
        // The slots are then cleared, and the line that was waiting at the save is prepared again
        // into the next slot.
        prepareindex = saveprepareindex;
        lrcText1.text = string.Empty;
        lrcText1Copy.text = string.Empty;
        lrcText2.text = string.Empty;
        lrcText2Copy.text = string.Empty;
        colorImage.color = savedColor;
        PrepareNextSentence();
    }

    /// <summary>
    /// 通过观看视频立即复活
    /// </summary>
    public  void ReviveImmediately()
    {
        reviveTimes--;
        // A copy of tempMap is placed at tempMapPoint under the map, which puts a piece of ground
        // at that spot for the revive.
        GameObject reviveMap = Instantiate(tempMap);
        reviveMap.transform.position = tempMapPoint.position;
        Map map = gameObject.FindChild<Map>("MapRoot");
        reviveMap.transform.SetParent(map.transform);
        reviveMap.transform.localScale = new Vector3(1, 1, 1);
        reviveMap.gameObject.SetActive(true);
        // The Unit is attached to the map at the current run distance through a 0.01 s timer, so
        // this happens after the copy has been set up.
        TimerManager.AddDelayTimer("123", 0.01f, (args) =>
           {
              Unit unit = reviveMap.GetComponent<Unit>();
               unit.SetMap(map,map.runDis);
           });
        AudioSource audio = SoundControl.Instance.GetMainClip();
        player.GetComponentInChildren<FrameMovie>().AniState = AniState.run;
        // Play resumes the clip from its current position, so the song and clock are not rewound.
        // WaitRestart(false) keeps the map as it is and resets only the player.
        audio.Play();
        StartCoroutine(WaitRestart(false));
    }
    /// <summary>
    /// 等待复活
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitRevive()
    {
        // Returning a plain value waits one frame. The map then shows units from the saved index,
        // and the player is restored and unpaused.
        yield return 1;
        Map map = gameObject.FindChild<Map>("MapRoot");
        map.ShowAfterUnits(mapIndex);
        player.gameObject.SetActive(true);
        (player.transform as RectTransform).anchoredPosition3D = playerPos;
        Player.main.isPausing = false;
        yield return 1;
        // One more frame passes before the downward velocity is set on the now active player body.
        player.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -1);
    }
    /// <summary>
    /// 重新开始
    /// </summary>
    public IEnumerator WaitRestart(bool show)
    {
        yield return 1;
        if(show)
        {
            Map map = gameObject.FindChild<Map>("MapRoot");
            map.ShowAfterUnits(0);
        }
        player.gameObject.SetActive(true);
        (player.transform as RectTransform).anchoredPosition3D = new Vector3(-400f, 84.2f, 0);
        Player.main.isPausing = false;
        yield return 1;
        player.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -1);
    }
    public void LoadMapConfig()
    {
        // The config is text with one line per root, in the form "RootName:piece;piece". Root
        // names must be keys of mapRoots and appear once. totleconfig adds up the piece counts,
        // which LoadMap uses as the target for its progress bar.
        ResourceManager.LoadRes(UtilTools.StringBuilder("Map/", songInfo.MapPath, "/Config"), ((args) =>
        {
            TextAsset textAsset = (TextAsset)args[0];
            string[] strs = textAsset.text.Split('\n');
            Dictionary<string, string[]> configDic = new Dictionary<string, string[]>();
            //读取完配置文件加载整个地图的预制体

            foreach (string str in strs)
            {
                string[] configs = str.Split(':');
                string[] pathNames = configs[1].Split(';');

                configDic.Add(configs[0], pathNames);
                totleconfig += pathNames.Length;
            }
            StartCoroutine(LoadMap(configDic));

        }));
    }
    private LoadingPanel loadingPanel;
    /// <summary>
    /// 地图预制体加载
    /// </summary>
    /// <param name="configDic"></param>
    ///  <returns></returns>
    public IEnumerator LoadMap(Dictionary<string, string[]> configDic)
    {
        // Requests each piece 0.1 s apart and counts completed loads in loadindex. Example: lines
        // with 2, 3 and 1 pieces give totleconfig 6, so the bar reads 0.5 after the third load.
        loadingPanel = UIManager.GetPanelScript<LoadingPanel>();
        int loadindex = 0;
        foreach (KeyValuePair<string, string[]> config in configDic)
        {
            for (int i = 0; i < config.Value.Length; i++)
            {
              
                // Waiting between requests spreads the loading over several frames. The loads run
                // asynchronously, so OnLoadOver waits until every piece has loaded, then 0.5 s more.
                yield return new WaitForSeconds(0.1f);
                // The callback captures the loop's config entry and builds one piece from the
                // loaded prefab.
                ResourceManager.LoadRes(UtilTools.StringBuilder("Map/", songInfo.MapPath, "/", config.Key, "/", config.Value[i]), ((args) =>
                {
                    //实例化走块并设置父物体
                    GameObject cube = Instantiate((GameObject)args[0]);
                    cube.transform.SetParent(mapRoots[config.Key].transform);
                    cube.transform.localScale = Vector3.one;

                    //是地图走块则添加进Map.units里面
                    if (config.Key.Equals("MapRoot") || config.Key.Equals("LineRoot"))
                    {
                        // Pieces from MapRoot and LineRoot are both added to the Map's units. Only
                        // MapRoot pieces have their child Units set up below.
                        mapRoots["MapRoot"].GetComponent<Map>().units.Add(cube.transform as RectTransform);

                        if (config.Key.Equals("MapRoot"))
                        {
                            Unit[] currency = cube.GetComponentsInChildren<Unit>(true);
                            for (int j = 0; j < currency.Length; j++)
                            {
                                // Coins are live only in normal mode and score items only in score
                                // mode. The inactive kind is hidden and marked collected.
                                if (currency[j].unitType == Unit.UnitType.coin)
                                {
                                    if (Player.main.gameMode == GameMode.normal)
                                    {
                                        currency[j].gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        currency[j].gameObject.SetActive(false);
                                        currency[j].hasCollected = true;
                                    }

                                }
                                if (currency[j].unitType == Unit.UnitType.score)
                                {
                                    if (Player.main.gameMode == GameMode.score)
                                    {
                                        currency[j].gameObject.SetActive(true);
                                    }
                                    else
                                    {
                                        currency[j].gameObject.SetActive(false);
                                        currency[j].hasCollected = true;
                                    }

                                }

                                // Every Unit in a MapRoot piece is bound to the map at distance 0.
                                currency[j].SetMap(mapRoots["MapRoot"].GetComponent<Map>(), 0f);
                            }
                        }
                    }                   

                    if (config.Key.Equals("BGRootBack"))
                    {
                        // Child points under a LayOut object in background pieces are added to the
                        // light layout's points.
                        GameObject light = cube.FindChild("LayOut");
                        if (light != null)
                        {
                            for (int j = 0; j < light.transform.childCount; j++)
                            {
                                layOut.pointEx.Add(light.transform.GetChild(j));
                            }
                        }
                    }
                    //设置布局
                    cube.transform.GetComponent<RectTransform>().anchorMax = (args[0] as GameObject).transform.GetComponent<RectTransform>().anchorMax;
                    // SetParent keeps the world position by default, so the prefab's anchors and
                    // anchored position are copied back to restore its layout under the new root.
                    cube.transform.GetComponent<RectTransform>().anchorMin = (args[0] as GameObject).transform.GetComponent<RectTransform>().anchorMin;
                    cube.transform.GetComponent<RectTransform>().anchoredPosition3D = (args[0] as GameObject).transform.GetComponent<RectTransform>().anchoredPosition3D;

                    loadindex++;
                    loadingPanel.SetValue((float)loadindex / totleconfig);
                }));
            }


        }

        while (loadindex < totleconfig) yield return null;
        yield return new WaitForSeconds(0.5f);

        // OnLoadOver runs only after every requested piece has loaded and the extra wait has
        // passed.
        OnLoadOver();
    }
    /// <summary>
    /// 地图和词加载完成后的事件
    /// </summary>
    private void OnLoadOver()
    {
        loadingPanel.HideSelf();
        //跑路的音频开始执行
        lrcHelper = new LRCHelper();
        // The lyrics load with the song's time offset. The callback hands them to SetLRC, which
        // starts the music and the clock.
        lrcHelper.Load(songInfo.LrcPath, songInfo.OffsetTime, (args) =>
        {
            SetLRC(args);
        });

        // Unpausing here lets Update run, but the lyric clock stays idle until SetLRC supplies the
        // lyrics.
        Player.main.isPausing = false;
        //开始跑
        player.GetComponent<Rigidbody2D>().velocity = new Vector2(0, 0);
        player.SetActive(true);
    }
    public int totleScole;
    public void GetGameScore()
    {        
        Player.main.GameScore = 0;
        // Final total is progress score plus item score plus pass bonus. Example: 100 + 120 + 80 =
        // 300 gives (100/10)+2 = 12.
        totleScole = GetProgressScore() + GetDaojuScore() + GetWinScore();
        if (totleScole<200)
        {
            Player.main.GameScore = 0;
        }
        else
        {
            Player.main.GameScore = (totleScole-200)/10+2;
        }
        // For the free song the +2 bonus is taken back. The free-song slot is then cleared, so the
        // deduction applies only once.
        if(Player.main.GameScore >= 2 && Player.main.ScoreSong == Player.main.freesong)
        {
            Player.main.GameScore = Player.main.GameScore - 2;
        }
        if (Player.main.ScoreSong == Player.main.freesong)
        {
            Player.main.freesong = 0;
        }
        print(totleScole + "    " + Player.main.GameScore);

    }
    public int GetProgressScore()
    {
        // The progress part of the score is truncated to an int, the same value SetCurrentScore
        // uses.
        return  (int)(progressRate * 100 * progressSlider.value);
    }
    public int GetDaojuScore()
    {
        return (int)(Player.main.Score* daojuRate);
    }
    public int GetWinScore()
    {
        // The pass bonus counts only after Player.main.isWin is set; OnOpen sets it false at the
        // start of each run.
        if(Player.main.isWin)
        {
            return passScore;
        }
        return 0;
    }
    private bool iswin;
}
