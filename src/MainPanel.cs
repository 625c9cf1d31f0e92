/*
 * Runs the main menu panel. OnInit caches the settings drawer and binds the sound, record and mic
 * controls, which write their choices straight into Player.main. OnOpen binds the navigation,
 * shop, gift and support buttons and may show an insert ad. It also subscribes to Player.main's
 * tili, tili timer, daily card and coin delegates so the counters redraw on change. OnClose
 * removes exactly those four subscriptions and stops the background music. The settings drawer
 * uses a three-state flag so a click during its slide is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using BelviNia.EvviTec.Ads;
using System.Collections;
public class MainPanel : PanelLogic
{
    /// <summary>
    /// Assigned in OnInit, so it points to the most recently initialized main panel.
    /// </summary>
    public static MainPanel instance = null;
    Button closeSetting;
    GameObject setting;
    GameObject settingOpen;
    GameObject settingClose;
    /// <summary>
    /// Guards ChangeSettingState; it starts as close and is tweening while the drawer moves.
    /// </summary>
    SettingState settingState;
    Button soundOn;
    Button soundOff;
    Button recOn;
    Button recOff;
    Slider micSlider;
    Button shareBtn;
    Button SpringMode;

    public GameObject giftPanel;
    GameObject support;
    Button supportBtn;
    Button closeSupport;
    /// <summary>
    /// ShowTjap only reveals tjminiObj while this shared static value is 0.
    /// </summary>
    public static int tjmini;
    public GameObject tjminiObj;// 互推

    public GameObject giftCloseBtn;
    Text volumeText;
    Transform tiliRoot;
    Text tiliText;
    Text coinText;
    Text tiliRestoreCount;
    GameObject tili;
    GameObject tiliCard;
    Text tiliCardLeft;
    [HideInInspector]
    public Image skinBtn;
    InputField username;
    InputField password;
    GameObject giftpos;
    GameObject startPos;
    public MainPanel() : base("MainPanel")
    { }

    protected override void OnInit()
    {
        instance = this;
        giftPanel = gameObject.FindChild("GiftPanel");
        tjminiObj = gameObject.FindChild("tjminiObj");
        support = this.gameObject.FindChild("Support");
        support.SetActive(false);
        supportBtn = this.gameObject.FindChild("SupportBtn").GetComponent<Button>();
        closeSupport = this.gameObject.FindChild("CloseSupport").GetComponent<Button>();
        base.OnInit();

        // Background music starts only when no main clip is set, so opening the panel again does
        // not restart a playing track.
        if (SoundControl.Instance.GetMainClip() == null)
        {
            SoundControl.Instance.PlaySoundBG(UtilTools.StringBuilder("BGM", 1), 1);//播放BGM

        }
        
        micSlider = gameObject.FindChild<Slider>("MicSlider");
        closeSetting = gameObject.FindChild<Button>("CloseSetting");
        closeSetting.gameObject.SetActive(false);

        settingState = SettingState.close;
        setting = gameObject.FindChild("Setting");
        settingOpen = gameObject.FindChild("SettingOpen");
        settingClose = gameObject.FindChild("SettingClose");

        recOn = gameObject.FindChild<Button>("RecOn");
        recOff = gameObject.FindChild<Button>("RecOff");

        soundOn = gameObject.FindChild<Button>("SoundOn");
        soundOff = gameObject.FindChild<Button>("SoundOff");

        shareBtn = gameObject.FindChild<Button>("ShareBtn");

        BindButton("SettingBtn", ChangeSettingState, UIBase.ButtonAniType.shake, false);

        // A SoundOpen of 0 shows soundOn, whose press stops the music and stores 1; 1 shows
        // soundOff, whose press stores 0 and restarts the music.
        soundOn.gameObject.SetActive(Player.main.SoundOpen == 0);
        soundOff.gameObject.SetActive(Player.main.SoundOpen == 1);

        BindButton(soundOn, () =>
         {
             TJSDKBase.Instance.AnalyzeEvent("music_on", null);
             SoundControl.Instance.StopBG();
             Player.main.SoundOpen = 1;
             soundOn.gameObject.SetActive(false);
             soundOff.gameObject.SetActive(true);
         });

        BindButton(soundOff, () =>
        {
            Player.main.SoundOpen = 0;
            soundOn.gameObject.SetActive(true);
            soundOff.gameObject.SetActive(false);
            //在静音时打开音乐时，开启背景音乐
            var clipBG = SoundControl.Instance.GetMainClip();

            if (clipBG == null)
            {
                SoundControl.Instance.PlaySoundBG(UtilTools.StringBuilder("BGM", 1), 1);//播放BGM
            }
        });

        // The record buttons mirror defaultRecord: recOn is visible while it is true, and pressing
        // either button flips the value and swaps which button is visible.
        BindButton(recOn, () =>
        {
            Player.main.defaultRecord = false;
            TJSDKBase.Instance.AnalyzeEvent("repaly_on", null);
            recOn.gameObject.SetActive(false);
            recOff.gameObject.SetActive(true);
        });

        BindButton(recOff, () =>
        {
            Player.main.defaultRecord = true;
            recOn.gameObject.SetActive(true);
            recOff.gameObject.SetActive(false);
        });

        BindButton("BackBtn", () =>
        {
            HideSelf();
            SoundControl.Instance.PlaySound("back", 1);
            UIManager.CreatePanel<StartPanel>();
        });

        // This extra close control goes through the same toggle, so the tween guard applies to it
        // too.
        BindButton(closeSetting, () =>
        {
            ChangeSettingState();
            closeSetting.gameObject.SetActive(false);
        });

        // The stored offset is applied before the listener is added, so this initial assignment
        // does not write back into Player.main.
        micSlider.value = Player.main.inputOffset;
        micSlider.onValueChanged.AddListener((float _value) =>
        {
            Player.main.inputOffset = _value;
        });
    }
    // 互推
    public void ShowTJAP()
    {
        Debug.Log("准备开启协程");
        StartCoroutine(ShowTjap());
    }
    /// <summary>
    /// Waits half a second and then, only when tjmini is 0, activates tjminiObj and starts
    /// TjminiCon.instance, which must exist by then.
    /// </summary>
    public IEnumerator ShowTjap()
    {
        yield return new WaitForSeconds(0.5f);
        if (tjmini == 0)
        {
            Debug.Log("---------------------进入互推准备阶段");
            Debug.Log(tjminiObj);
            tjminiObj.SetActive(true);
            TjminiCon.instance.StartShow();
        }
    }
    /// <summary>
    /// 分享
    /// </summary>
    void Share()
    {
    }
    /// <summary>
    /// Toggles the settings drawer between the SettingOpen and SettingClose positions with a 0.4
    /// second move.
    /// </summary>
    void ChangeSettingState()
    {
        if (settingState == SettingState.tweening)  //如果是动画的话，直接返回
            return;

        SoundControl.Instance.PlaySound("btn", 1);

        if (settingState == SettingState.close)
        {
            TJSDKBase.Instance.AnalyzeEvent("button_set_interface", null);

            closeSetting.gameObject.SetActive(true);

            setting.transform.DOMove(settingOpen.transform.position, 0.4f).OnComplete( () =>
            {
                settingState = SettingState.open;
            }); 
        }
        else
        {
            closeSetting.gameObject.SetActive(false);
            setting.transform.DOMove(settingClose.transform.position, 0.4f).OnComplete( () =>
            {
                settingState = SettingState.close;
            }); //设置回收动画
        }

        // This runs right after the tween starts, while the OnComplete callbacks set open or close
        // 0.4 seconds later; a click in between hits the guard and is dropped.
        settingState = SettingState.tweening; //设置状态为动画中
    }
    protected override void OnOpen(object[] showParams)
    {
        giftCloseBtn = gameObject.FindChild("GiftCloseBtn");
        giftpos = gameObject.FindChild("GiftPanelPos");
        startPos = gameObject.FindChild("GiftPanelStartPos");
        BindButton("Shop", () =>
        {
            // Loads build scene 3 synchronously, replacing the current scene.
            SceneManager.LoadScene(3);
        });
        BindButton("GiftBtn", () =>
        {
            // The gift panel slides between the GiftPanelPos and GiftPanelStartPos anchors in 0.5
            // seconds, and its close button is shown only while the panel is out.
            giftPanel.transform.DOMove(giftpos.transform.position, 0.5f);
            giftCloseBtn.SetActive(true);
        });
        BindButton("GiftCloseBtn", () =>
        {
            giftPanel.transform.DOMove(startPos.transform.position, 0.5f);
            giftCloseBtn.SetActive(false);
        });
        BindButton("QQ", () =>
        {
            Application.OpenURL("http://wpa.qq.com/msgrd?v=3&uin=123456789&site=qq&menu=yes");
        });
        BindButton("CloseSupportBtn", () =>
        {
            support.SetActive(false);
        });
        base.OnOpen(showParams);

        // The insert ad is shown only when the ad location state is Open.
        if (TJSDKBase.Instance.GetAdLocState() == AdLocation.AdLocState.Open)
        {
            TJSDKBase.Instance.ShowInsert(null, null);
        }

        BindButton(supportBtn, () =>
        {
            TJSDKBase.Instance.AnalyzeEvent("botton_eml", null);

            // The contact text varies with the same ad state, giving a longer message when it is
            // Open.
            if (TJSDKBase.Instance.GetAdLocState() == AdLocation.AdLocState.Open)
            {
                SystemPromopt.ShowTip("联系我们", "微信公众号 :  跑酷官方号\n邮箱 :support@belvinia.com");
            }
            else
            {
                SystemPromopt.ShowTip("联系我们", "邮箱 :support@belvinia.com");
            }

        });

        // The record buttons are refreshed from defaultRecord on every open.
        recOn.gameObject.SetActive(Player.main.defaultRecord);
        recOff.gameObject.SetActive(!Player.main.defaultRecord);

        BindButton("Start", () =>
        {
            SoundControl.Instance.PlaySound("btn", 1);
            StartGame();
        });

        BindButton("AddTili", () =>
        {
            SoundControl.Instance.PlaySound("btn", 1);
            // AddTili opens the shop with parameter 0 and AddCoin with parameter 1.
            UIManager.CreatePanel<ShopPanel>(true, new object[] { 0 });
        });

        BindButton("AddCoin", () =>
        {
            SoundControl.Instance.PlaySound("btn", 1);
            UIManager.CreatePanel<ShopPanel>(true, new object[] { 1 });
        });

        BindButton("ScoreMode", () =>
        {
            UIManager.CreatePanel<ShopPanel>();
            SoundControl.Instance.PlaySound("btn", 1);

            TJSDKBase.Instance.AnalyzeEvent("button_shop_interface", null);
        });

        // Asks a Java helper whether a given package is installed. If it is not, a prompt offers a
        // download page and the handler returns before the button sound. If it is installed, an
        // empty openId leads to LoginDBZQ; otherwise the LanriTraSDK object is asked for a chance.
        BindButton("Shop (1)", () =>
        {
            print("准备获取授权");
            using AndroidJavaClass jc = new AndroidJavaClass("com.tjtools.Tools");

            if (!jc.CallStatic<bool>("isPackageAvilible", "com.bandou.jay"))
            {
                SystemPromopt.Show("提示", "您没有安装《地表最强》app，是否立即下载", () =>
                {
                    WWW www = new WWW("http://www.partner-download.example/downloadPage/download.html");
                    Application.OpenURL(www.url);//手机浏览器url
                });
                return;
            }
            if (string.IsNullOrEmpty(Player.main.openId))
            {
                print("开始登录");
                LoginDBZQ();

            }
            else
                GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>().RequestChance();

            SoundControl.Instance.PlaySound("btn", 1);
        });

        username = gameObject.FindChild<InputField>("Username");
        password = gameObject.FindChild<InputField>("Password");

        skinBtn = gameObject.FindChild<Image>("SkinBtn");
        BindButton("SkinBtn", () => UIManager.CreatePanel<HeadPhotoPanel>());

        BindButton("Info", () =>
        {
            SoundControl.Instance.PlaySound("btn", 1);
            UIManager.CreatePanel<InfoPanel>();
            TJSDKBase.Instance.AnalyzeEvent("button_note_interface", null);
        });

        tili = gameObject.FindChild("Tili");
        coinText = gameObject.FindChild<Text>("CoinText");
        tiliCardLeft = this.gameObject.FindChild<Text>("TiliCardLeft");
        tiliCard = this.gameObject.FindChild("TiliCard");
        tiliRoot = gameObject.FindChild<Transform>("TiliOwned");
        tiliText = gameObject.FindChild<Text>("TiliText");
        tiliRestoreCount = gameObject.FindChild<Text>("TiliRestoreCount");
        // The counter is drawn once from the current value, because the delegate added next only
        // fires on later changes.
        OnTiliChanged(new object[] { Player.main.TiliCount });
        Player.main.tiliCountChandeDelegate.AppendCalls(OnTiliChanged);
        Player.main.onTiliTimeChange.AppendCalls(OnTimeChanged);
        Player.main.dailyCardStartTimeChange.AppendCalls(CheckTiliCard);
        // Runs the card check and coin display once so both are correct before any change event
        // arrives.
        CheckTiliCard(null);
        OnCoinChange(null);
        Player.main.coinDelegate.AppendCalls(OnCoinChange);
    }

    void OnCoinChange(object[] args)
    {
        coinText.text = Player.main.Coin.ToString();
    }

    /// <summary>
    /// While TiliFree holds, the card replaces the tili display and a one-second repeat timer
    /// refreshes the remaining time. Destroying the named timer first keeps at most one
    /// "TiliCardLeft" timer when this runs again.
    /// </summary>
    void CheckTiliCard(params object[] args)
    {
        if (Player.main.TiliFree())
        {
            OnTiliCardLeft();
            tiliCard.SetActive(true);
            tili.SetActive(false);
            TimerManager.Destroy("TiliCardLeft");
            TimerManager.AddTimerRepeat("TiliCardLeft", 1f, OnTiliCardLeft);
        }
        else
        {
            tiliCard.SetActive(false);
            tili.SetActive(true);
        }
    }

    /// <summary>
    /// Writes the card's remaining time; once TiliFree stops holding, it switches back to the tili
    /// display.
    /// </summary>
    void OnTiliCardLeft(params object[] args)
    {
        tiliCardLeft.text = UtilTools.TimeFormat(Player.main.GetLeftDailyCardTime());
        if (!Player.main.TiliFree())
        {
            tiliCard.SetActive(false);
            tili.SetActive(true);
        }
    }
    /// <summary>
    /// Expects args[0] as a bool for showing the countdown's parent and args[1] as an int count
    /// formatted without hours.
    /// </summary>
    void OnTimeChanged(params object[] args)
    {
        tiliRestoreCount.transform.parent.gameObject.SetActive((bool)args[0]);
        tiliRestoreCount.text = UtilTools.TimeFormatWithoutHour((int)args[1]) + "后恢复";
    }

    /// <summary>
    /// Child i is lit when i &gt;= 5 - currentTili, so the last currentTili children show. For
    /// example, with 3 tili and five children, 5 - 3 = 2, children 2 to 4 are lit and the text
    /// reads "3/5".
    /// </summary>
    void OnTiliChanged(params object[] args)
    {
        int currentTili = (int)args[0];
        for (int i = 0; i < tiliRoot.childCount; i++)
        {
            tiliRoot.GetChild(i).gameObject.SetActive(
                5 - currentTili <= i);
        }
        tiliText.text = UtilTools.StringBuilder(currentTili, "/5");
    }

    /// <summary>
    /// Opens AlbumPanel before hiding this panel.
    /// </summary>
    void StartGame()
    {
        UIManager.CreatePanel<AlbumPanel>();

        TJSDKBase.Instance.AnalyzeEvent("music_challenge_interface", null);

        SoundControl.Instance.PlaySound("btn", 1);

        HideSelf();
    }

    /// <summary>
    /// Removes the same four handlers OnOpen added, so a closed panel no longer reacts to
    /// Player.main changes.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        Player.main.tiliCountChandeDelegate.RemoveCalls(OnTiliChanged);
        Player.main.onTiliTimeChange.RemoveCalls(OnTimeChanged);
        Player.main.dailyCardStartTimeChange.RemoveCalls(CheckTiliCard);
        Player.main.coinDelegate.RemoveCalls(OnCoinChange);

        SoundControl.Instance.StopBG();
    }

    /// <summary>
    /// Calls the static Init of a Java class; the using declaration disposes the class reference
    /// when the method ends.
    /// </summary>
    public void LoginDBZQ()
    {
        using AndroidJavaClass jc = new AndroidJavaClass("com.movebeans.fsdafpplication.MainActivity");
        print(jc);
        jc.CallStatic("Init");
    }
    /// <summary>
    /// open and close are set when a slide finishes; tweening blocks toggling until then.
    /// </summary>
    enum SettingState
    {
        open,
        close,
        tweening
    }
}
