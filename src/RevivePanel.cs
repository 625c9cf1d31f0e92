/*
 * Shows the revive prompt after a run is lost, with a five-second countdown that closes the panel
 * unless the player revives in time. OnInit pauses the player and builds the mode-specific view.
 * In normal mode it also subscribes to the player's stamina events, and OnClose drops those
 * subscriptions. Revive either pays (score mode, non-VIP), revives straight away (score mode,
 * VIP), or spends stamina and may show a rewarded ad (normal mode). The isRevive flag links Revive
 * to OnClose, which opens the game-over panel whenever the panel closes without a successful
 * revive.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 复活界面，玩家的三条命用完时可以花体力复活
/// </summary>
public class RevivePanel : PanelLogic
{
    GameObject tiliAni;
    GameObject tiliOwned;
    Transform tiliRoot;
    Text tiliText;
    Text tiliRestoreCount;
    GameObject tili;
    GameObject tiliCard;
    Text tiliCardLeft;
    Text timeText;
    /// <summary>
    /// Set only on a successful revive path; OnClose reads it to choose between resuming play and
    /// showing game over.
    /// </summary>
    bool isRevive;
    Text NormalMode;
    Text ScoreMode;

    public RevivePanel() : base("RevivePanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        Player.main.isPausing = true;
        isRevive = false;
        NormalMode = gameObject.FindChild<Text>("NormalMode");
        ScoreMode = gameObject.FindChild<Text>("ScoreMode");
        NormalMode.gameObject.SetActive(Player.main.gameMode == GameMode.normal);
        ScoreMode.gameObject.SetActive(Player.main.gameMode == GameMode.score);
        tili = gameObject.FindChild("Tili");
        tiliCardLeft = gameObject.FindChild<Text>("TiliCardLeft");
        tiliCard = gameObject.FindChild("TiliCard");
        tiliAni = gameObject.FindChild("TiliAni");
        tiliOwned = gameObject.FindChild("TiliOwned");
        // Same child as tiliOwned, held as a Transform so OnTiliChanged can walk its children as
        // stamina icons.
        tiliRoot = gameObject.FindChild<Transform>("TiliOwned");
        tiliText = gameObject.FindChild<Text>("TiliText");
        tiliRestoreCount = gameObject.FindChild<Text>("TiliRestoreCount");
        timeText = gameObject.FindChild<Text>("ReviveTime");
        if (Player.main.gameMode == GameMode.normal)
        {
            // Draws the current stamina once before subscribing, so the icons are right even if no
            // change event ever fires.
            OnTiliChanged(Player.main.TiliCount);
            Player.main.tiliCountChandeDelegate.AppendCalls(OnTiliChanged);
            Player.main.onTiliTimeChange.AppendCalls(OnTimeChanged);
            Player.main.dailyCardStartTimeChange.AppendCalls(CheckTiliCard);
            // Called once by hand to pick between the stamina view and the free-card view, since
            // the start-time event may never fire while open.
            CheckTiliCard(null);
        }
        else
        {
            tiliCard.gameObject.SetActive(false);
            tili.gameObject.SetActive(false);
            gameObject.FindChild("AddTili").SetActive(false);
        }
        BindButton("CancelRevive", () =>
        {
            SoundControl.Instance.PlaySound("back");
            HideSelf();
        });
        BindButton("Revive", Revive);
    }

    void Revive()
    {
        // Score mode skips the stamina check, and in normal mode CostTili must succeed before
        // anything else runs; if it returns false, the click does nothing.
        if (Player.main.gameMode == GameMode.score || Player.main.CostTili())
        {
            SoundControl.Instance.PlaySound("btn");
            GamePanel gp = UIManager.GetPanelScript<GamePanel>();
            if (gp != null)
            {
                if (Player.main.gameMode == GameMode.score)
                {
                    if (!Player.main.IsVip)
                    {
                        // Freezes game time while the payment flow is open; the callback sets it
                        // back to 1 on both success and failure.
                        Time.timeScale = 0;
                        TJSDKBase.Instance.PayAndroid("1", "1元复活", "1元复活",
                         (result) =>
                         {
                             print("执行购买回调" + result);
                             if (result)
                             {
                                 TJSDKBase.Instance.AnalyzePay("1", "1元复活");
                                 TJSDKBase.Instance.AnalyzeEvent("button_revive");
                                 TJSDKBase.Instance.AnalyzeEvent("tiaozhan_fuhuo");
                                 isRevive = true;
                                 gp.ReviveImmediately();
                                 HideSelf();
                                 Time.timeScale = 1;
                                 GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>().SendPayId();
                             }
                             else
                             {
                                 Time.timeScale = 1;
                                 HideSelf();
                             }
                         });
                    }
                    else
                    {
                        isRevive = true;
                        gp.ReviveImmediately();
                        HideSelf();
                    }

                }
                else
                {
                    // Only the first two normal revives in a run go through the rewarded ad; later
                    // ones restart from the save point directly.
                    if (gp.norReviveTimes < 2)
                    {
                        Player.main.TiliCount++;
                        // Stops the countdown so it cannot close the panel while the ad plays; the
                        // string form matches the StartCoroutine("TimeCount") call in OnOpen.
                        StopCoroutine("TimeCount");
                        TJSDKBase.Instance.ShowIncent((result) =>
                        {
                            // On a failed ad nothing happens here, so the panel stays open with
                            // its countdown already stopped.
                            if (result)
                            {
                                gp.norReviveTimes++;
                                isRevive = true;
                                gp.StartFromSavePoint();
                                Debug.Log("复活扣体力");
                                TJSDKBase.Instance.AnalyzeEvent("button_revive");
                                TJSDKBase.Instance.AnalyzeEvent("putoing_fuhuo");
                                HideSelf();
                            }
                        }, null);
                    }
                    else
                    {
                        gp.StartFromSavePoint();

                        Debug.Log("复活扣体力");
                        TJSDKBase.Instance.AnalyzeEvent("button_revive");
                        TJSDKBase.Instance.AnalyzeEvent("putoing_fuhuo");
                        isRevive = true;
                        HideSelf();
                    }
                }

            }
        }
    }

    /// <summary>
    /// Counts 5, 4, 3, 2, 1, one per second. Each tick resets the label to scale 3 and tweens it to
    /// 1 over that second, so the panel hides itself after about five seconds.
    /// </summary>
    System.Collections.IEnumerator TimeCount()
    {
        int time = 5;
        timeText.transform.localScale = new Vector3(3, 3, 3);
        while (time > 0)
        {
            timeText.text = time.ToString();
            timeText.gameObject.transform.DOScale(new Vector3(1, 1, 1), 1);
            yield return new WaitForSeconds(1);
            print(timeText.gameObject.transform.localScale);
            time--;
            timeText.transform.localScale = new Vector3(3, 3, 3);
        }
        HideSelf();
    }

    void CheckTiliCard(params object[] args)
    {
        if (Player.main.TiliFree())
        {
            OnTiliCardLeft(null);
            tiliCard.SetActive(true);
            tili.SetActive(false);
            // Destroys any existing timer with this name before adding one, so repeated start-time
            // events never leave two timers running.
            TimerManager.Destroy("TiliCardLeft");
            TimerManager.AddTimerRepeat("TiliCardLeft", 1f, OnTiliCardLeft);
        }
        else
        {
            tiliCard.SetActive(false);
            tili.SetActive(true);
        }
    }

    void OnTiliCardLeft(params object[] args)
    {
        // Refreshes the remaining free time each second and flips back to the stamina view once
        // the free period has ended.
        tiliCardLeft.text = UtilTools.TimeFormat(Player.main.GetLeftDailyCardTime());
        if (!Player.main.TiliFree())
        {
            tiliCard.SetActive(false);
            tili.SetActive(true);
        }
    }

    void OnTimeChanged(params object[] args)
    {
        // args[0] is a bool that shows or hides the restore-timer group; args[1] is a whole number
        // of seconds to display.
        tiliRestoreCount.transform.parent.gameObject.SetActive((bool)args[0]);
        tiliRestoreCount.text = UtilTools.TimeFormatWithoutHour((int)args[1]);
    }

    void OnTiliChanged(params object[] args)
    {
        int value = (int)args[0];
        for (int i = 0; i < tiliRoot.childCount; i++)
        {
            // Fills icons from the end. For example, value 3 with five children gives 5 - 3 = 2,
            // so children 2, 3 and 4 are shown and 0 and 1 are hidden.
            tiliRoot.GetChild(i).gameObject.SetActive(5 - value <= i);
        }
        tiliText.text = UtilTools.StringBuilder(value, "/5");
    }

    int selectedIndex = 0;

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        GamePanel gp = UIManager.GetPanelScript<GamePanel>();
        int reviveTimes = gp.reviveTimes;
        // The score-mode label reports the revive count taken from GamePanel at the moment the
        // panel opens.
        ScoreMode.text = "是否消耗￥1进行复活(剩余" + reviveTimes + "次)";
        StartCoroutine("TimeCount");

    }

    protected override void OnClose(bool pushSelf)
    {
        // Removes the three stamina handlers from the player's delegates, including in score mode
        // where they were never appended.
        Player.main.tiliCountChandeDelegate.RemoveCalls(OnTiliChanged);
        Player.main.onTiliTimeChange.RemoveCalls(OnTimeChanged);
        Player.main.dailyCardStartTimeChange.RemoveCalls(CheckTiliCard);
        TimerManager.Destroy("TiliCardLeft");
        if (!isRevive)
        {
            // Any close without a successful revive (cancel, countdown end, or failed payment)
            // leads to the game-over panel.
            UIManager.CreatePanel<GameoverPanel>(true, false);
        }
        Debug.Log("5");
    }
}
