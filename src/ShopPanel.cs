/*
 * Drives a shop screen where the player buys stamina and coins, either through the Android payment
 * call on TJSDKBase or by watching a rewarded ad. OnInit reads the remaining daily free-claim
 * counts from PlayerPrefs, caches the scene objects and fills in price labels. OnOpen resets those
 * counts once 24 hours have passed, binds every button and subscribes to Player.main change events
 * so the stamina, coin and unlimited-stamina-card displays stay current. OnClose removes those
 * same subscriptions. Selectedsong and Selectedmovie slide the stamina or coin section into view
 * with DOTween moves.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Core.Easing;
using UnityEngine.Events;
/// <summary>
/// 商城面板
/// </summary>
public class ShopPanel : PanelLogic
{

    /// <summary>
    /// Tracks which section is in front; OnInit starts it at mid, so the first Selectedsong or
    /// Selectedmovie call always runs its animation.
    /// </summary>
    PanelState panelState;

    /// <summary>
    /// Remaining ad-based free claims for today, loaded from and written back to the PlayerPrefs
    /// keys of the same name; 5 is the full daily allowance that OnOpen restores.
    /// </summary>
    private int coinFreeTimes = 5;
    private int tiliFreeTimes = 5;

    public Button tiliFreeBtn;
    public Button coinFreeBtn;
    Transform songPos;
    Transform midPos;
    Transform moviePos;

    Transform songRootOpen;
    Transform songRootClose;
    Transform movieRootOpen;
    Transform movieRootClose;

    Transform movieRoot;
    Transform songRoot;
    Transform infoRoot;

    GameObject songInfoPrefab;
    GameObject songInfoRoot;

    Transform tiliRoot;
    Text tiliText;

    Text coinText;

    private Text tiliRestoreCount;

    public ShopPanel() : base("ShopPanel") { }
    protected override void OnInit()
    {
        base.OnInit();
        // PlayerPrefs is checked first so a fresh install keeps the field default of 5 instead of
        // GetInt's 0, which would read as "used up".
        if (PlayerPrefs.HasKey("tiliFreeTimes"))
        {
            tiliFreeTimes = PlayerPrefs.GetInt("tiliFreeTimes");
        }
        if (PlayerPrefs.HasKey("coinFreeTimes"))
        {
            coinFreeTimes = PlayerPrefs.GetInt("coinFreeTimes");
        }

        // These lookups must run before OnOpen, whose Selectedsong and Selectedmovie calls move
        // movieRoot, songRoot and infoRoot to the cached target transforms.
        tiliFreeBtn = gameObject.FindChild("TiliFree").GetComponent<Button>();
        coinFreeBtn = gameObject.FindChild("CoinFree").GetComponent<Button>();
        songPos = gameObject.FindChild<Transform>("SongPos");
        midPos = gameObject.FindChild<Transform>("MidPos");
        moviePos = gameObject.FindChild<Transform>("MoviePos");
        songRootOpen = gameObject.FindChild<Transform>("SongRootOpen");
        songRootClose = gameObject.FindChild<Transform>("SongRootClose");
        movieRootOpen = gameObject.FindChild<Transform>("MovieRootOpen");
        movieRootClose = gameObject.FindChild<Transform>("MovieRootClose");
        movieRoot = gameObject.FindChild<Transform>("MovieRoot");
        songRoot = gameObject.FindChild<Transform>("SongRoot");
        infoRoot = gameObject.FindChild<Transform>("InfoRoot");
        songInfoPrefab = gameObject.FindChild("SongInfoPrefab");
        songInfoRoot = gameObject.FindChild("SongInfoRoot");
        panelState = PanelState.mid;
        CheckHeadPhoto();

        //初始化slider上的文字
        Text tiliText1 = gameObject.FindChild("Tili1").FindChild<Text>("Name");
        Text tiliPercent1 = gameObject.FindChild("Tili1").FindChild<Text>("Percent");
        Text tiliText2 = gameObject.FindChild("Tili2").FindChild<Text>("Name");
        Text tiliPercent2 = gameObject.FindChild("Tili2").FindChild<Text>("Percent");
        Text tiliText3 = gameObject.FindChild("Tili3").FindChild<Text>("Name");
        Text tiliPercent3 = gameObject.FindChild("Tili3").FindChild<Text>("Percent");
        tiliText1.text = "x5";
        tiliPercent1.text = "2元";
        tiliText2.text = "x20";
        tiliPercent2.text = "5元";
        tiliPercent3.text = "8元";
        Text coinText1 = gameObject.FindChild("Coin1").FindChild<Text>("Name");
        Text coinPercent1 = gameObject.FindChild("Coin1").FindChild<Text>("Percent");
        Text coinText2 = gameObject.FindChild("Coin2").FindChild<Text>("Name");
        Text coinPercent2 = gameObject.FindChild("Coin2").FindChild<Text>("Percent");
        Text coinText3 = gameObject.FindChild("Coin3").FindChild<Text>("Name");
        Text coinPercent3 = gameObject.FindChild("Coin3").FindChild<Text>("Percent");
        coinText1.text = "x350";
        coinPercent1.text = "3元";
        coinText2.text = "x1000";
        coinPercent2.text = "8元";
        coinText3.text = "x2600";
        coinPercent3.text = "20元";


    }

    /// <summary>
    /// Payment result handler for the 5-stamina item; on success it grants stamina and reports the
    /// purchase, otherwise it only shows a failure tip.
    /// </summary>
    private static void GetTili5(bool result)
    {
        if (result)
        {
            Player.main.AddTiliByShop(5);
            TJSDKBase.Instance.AnalyzePay("2", "5格体力");
            TJSDKBase.Instance.AnalyzeEvent("power_up_two");
        }
        else
        {
            SystemPromopt.ShowTip("提示", "购买失败");
        }
    }

    private static void GetTili20(bool result)
    {
        if (result)
        {
            Player.main.AddTiliByShop(20);
            TJSDKBase.Instance.AnalyzePay("5", "20格体力");
            Launch.instance.TjAna("power_up_five");
        }
        else
        {
            SystemPromopt.ShowTip("提示", "购买失败");
        }
    }

    /// <summary>
    /// Handler for the unlimited-stamina item: instead of adding stamina it calls SetDailyCard, and
    /// the resulting dailyCardStartTimeChange event reaches CheckTiliCard while the panel is open.
    /// </summary>
    private static void GetTili(bool result)
    {
        if (result)
        {
            TJSDKBase.Instance.AnalyzePay("8", "无限体力");
            SystemPromopt.ShowTip("提示", "无限体力24h购买成功");
            Player.main.SetDailyCard();
            Launch.instance.TjAna("power_up_eight");
        }
        else
        {
            SystemPromopt.ShowTip("提示", "购买失败");
        }
    }


    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        // DateTime.Ticks counts 100-nanosecond units, so 864000000000 ticks is exactly 24 hours.
        long time = DateTime.Now.Ticks;
        //以参数的方式判断上次时间，如果过了24小时，就打开免费领取，清空数量为5
        if (PlayerPrefs.HasKey("dailyFreeTiliStartTime") && (long.Parse(PlayerPrefs.GetString("dailyFreeTiliStartTime"))) + 864000000000 - time <= 0)
        {
            tiliFreeTimes = 5;
            PlayerPrefs.SetInt("tiliFreeTimes", 5);
            PlayerPrefs.DeleteKey("dailyFreeTiliStartTime");
        }

        if (PlayerPrefs.HasKey("dailyFreeCoinStartTime") && (long.Parse(PlayerPrefs.GetString("dailyFreeCoinStartTime"))) + 864000000000 - time <= 0)
        {
            coinFreeTimes = 5;
            PlayerPrefs.SetInt("coinFreeTimes", 5);
            PlayerPrefs.DeleteKey("dailyFreeCoinStartTime");
        }

        // Buttons are rebound on every open rather than in OnInit, together with the event
        // subscriptions below that OnClose removes.
        BindButton("Close", delegate
        {
            Launch.instance.TjAna("button_back");
            HideSelf();

            SoundControl.Instance.PlaySound("back", 1.0f);
        });

        BindButton("SongBtn1", Selectedsong);
        BindButton("MovieBtn1", Selectedmovie);
        BindButton("SkinBtn1", delegate
        {
            Launch.instance.TjAna("shop_clothes_interface");
            HideSelf();
            UIManager.CreatePanel<SkinPanel>();
        });



        // Each paid stamina button passes the item's price string, names and a static result
        // handler to PayAndroid; stamina is granted only inside that callback, not here.
        BindButton("Tili1", delegate
        {
            SoundControl.Instance.PlaySound("btn", 1.0f);
            TJSDKBase.Instance.PayAndroid("2", "体力5格", "5格体力", GetTili5);
            UIManager.CreatePanel<ShopPanel>();
        });
        BindButton("Tili2", delegate
        {
            SoundControl.Instance.PlaySound("btn", 1.0f);
            TJSDKBase.Instance.PayAndroid("5", "体力20格", "20格体力", GetTili20);
            UIManager.CreatePanel<ShopPanel>();
        });
        BindButton("Tili3", delegate
        {
            SoundControl.Instance.PlaySound("btn", 1.0f);
            TJSDKBase.Instance.PayAndroid("8", "无限体力24h", "无限体力24h", GetTili);
            UIManager.CreatePanel<ShopPanel>();
        });



        // Coin purchases go through Pay with an index of 0, 1 or 2, matching the x350, x1000 and
        // x2600 labels set in OnInit.
        BindButton("Coin1", delegate
        {
            SoundControl.Instance.PlaySound("btn", 1.0f);
            Pay(0);
            UIManager.CreatePanel<ShopPanel>();
        });
        BindButton("Coin2", delegate
        {
            SoundControl.Instance.PlaySound("btn", 1.0f);
            Pay(1);
            UIManager.CreatePanel<ShopPanel>();
        });
        BindButton("Coin3", delegate
        {
            SoundControl.Instance.PlaySound("btn", 1.0f);
            Pay(2);
            UIManager.CreatePanel<ShopPanel>();
        });
        BindButton("CoinFree", delegate
        {
            MonoBehaviour.print(coinFreeTimes);
            // The zero check runs before the ad is shown, so an exhausted allowance never starts
            // an ad.
            if (coinFreeTimes == 0)
            {
                SystemPromopt.ShowTip("提示", "今日次数已经用尽");
                return;
            }
            //播广告，在广告的回调中扣减次数
            if (TJSDKBase.Instance.IsIncentReady())
            {
                // The reward, the count decrement and the PlayerPrefs save all happen in the ad
                // callback, so an ad that never calls back costs no claim.
                TJSDKBase.Instance.ShowIncent((result) =>
                    {
                        Player.main.Coin += 30;
                        SystemPromopt.ShowTip("提示", "30金币购买成功");
                        // A count of 5 means this is the first claim since the last reset, so the
                        // current time is saved as the start of the 24-hour window that OnOpen
                        // checks.
                        if (coinFreeTimes == 5)
                        {
                            long time1 = DateTime.Now.Ticks;
                            PlayerPrefs.SetString("dailyFreeCoinStartTime", time1.ToString());
                        }
                        --coinFreeTimes;
                        PlayerPrefs.SetInt("coinFreeTimes", coinFreeTimes);
                        Launch.instance.TjAna("golden_up_ad");
                    }
                );
            }
            else
            {
                SystemPromopt.ShowTip("提示", "暂无广告");
            }

        });
        BindButton("TiliFree", delegate
        {
            MonoBehaviour.print(coinFreeTimes);
            if (tiliFreeTimes == 0)
            {
                SystemPromopt.ShowTip("提示", "今日次数已经用尽");
                return;
            }
            //播广告，在广告的回调中扣减次数

            if (TJSDKBase.Instance.IsIncentReady())
            {
                // Same flow as the coin reward, but grants 2 stamina and uses the stamina key
                // names.
                TJSDKBase.Instance.ShowIncent((result) =>
                    {
                        SystemPromopt.ShowTip("提示", "体力购买成功");
                        Player.main.AddTiliByShop(2);
                        if (tiliFreeTimes == 5)
                        {
                            long time1 = DateTime.Now.Ticks;
                            PlayerPrefs.SetString("dailyFreeTiliStartTime", time1.ToString());
                        }
                        --tiliFreeTimes;
                        PlayerPrefs.SetInt("tiliFreeTimes", tiliFreeTimes);
                        Launch.instance.TjAna("power_up_ad");
                    });
            }
            else
            {
                SystemPromopt.ShowTip("提示", "暂无广告");
            }

        });


        // An optional single int parameter picks the starting section: 0 opens the stamina (song)
        // section and any other value opens the coin (movie) section. With no parameter the panel
        // stays in its mid layout.
        if (showParams.Length == 1)
        {
            int showTiliOrCoin = (int)showParams[0];
            if (showTiliOrCoin == 0)
            {
                Selectedsong();
            }
            else
            {
                Selectedmovie();
            }
        }

        // These UI references are looked up here, after the section selection above, and must be
        // set before the OnTiliChanged, CheckTiliCard and OnCoinChange calls below, which write to
        // them.
        tili = gameObject.FindChild("TiliRoot");
        coinText = gameObject.FindChild<Text>("CoinText");
        tiliCardLeft = gameObject.FindChild<Text>("TiliCardLeft");
        tiliCard = gameObject.FindChild("TiliCard");



        tiliRoot = gameObject.FindChild<Transform>("CurrentTili");
        tiliText = gameObject.FindChild<Text>("TiliText");
        tiliRestoreCount = gameObject.FindChild<Text>("TiliRestoreCount");
        // Each display is refreshed once by hand before its listener is appended, so the panel
        // shows current values without waiting for the next change event.
        OnTiliChanged(new object[] { Player.main.TiliCount });
        Player.main.tiliCountChandeDelegate.AppendCalls(OnTiliChanged);
        Player.main.onTiliTimeChange.AppendCalls(OnTimeChanged);

        Player.main.dailyCardStartTimeChange.AppendCalls(CheckTiliCard);
        CheckTiliCard(null);

        OnCoinChange(null);
        Player.main.coinDelegate.AppendCalls(OnCoinChange);

    }

    /// <summary>
    /// Payment handlers for fixed coin amounts; success adds coins and reports an analytics event,
    /// failure shows a tip.
    /// </summary>
    private static void AddCoinCB0(bool result)
    {
        if (result)
        {
            Player.main.Coin += 300;
            SystemPromopt.ShowTip("提示", "300金币购买成功");
            Launch.instance.TjAna("golden_up_two");
        }
        else
        {
            SystemPromopt.ShowTip("提示", "购买失败");
        }
    }
    private static void AddCoinCB1(bool result)
    {
        if (result)
        {
            Player.main.Coin += 1000;
            SystemPromopt.ShowTip("提示", "1000金币购买成功");
            Launch.instance.TjAna("golden_up_five");
        }
        else
        {
            SystemPromopt.ShowTip("提示", "购买失败");
        }
    }

    private static void AddCoinCB2(bool result)
    {
        if (result)
        {
            Player.main.Coin += 2500;
            SystemPromopt.ShowTip("提示", "2500金币购买成功");
            Launch.instance.TjAna("golden_up_eight");
        }
        else
        {
            SystemPromopt.ShowTip("提示", "购买失败");
        }
    }

    private void OnCoinChange(object[] args)
    {
        coinText.text = Player.main.Coin.ToString();
    }

    private Text tiliCardLeft;
    private GameObject tili;
    private GameObject tiliCard;
    /// <summary>
    /// Switches between the unlimited-card countdown and the normal stamina display. When the card
    /// is active, the timer named "TiliCardLeft" is destroyed before a new one-second repeat is
    /// added, so repeated calls do not stack timers under that name.
    /// </summary>
    private void CheckTiliCard(object[] args)
    {
        if (Player.main.TiliFree())
        {
            OnTiliCardLeft(null);
            tiliCard.SetActive(true);
            tili.SetActive(false);
            TimerManager.Destroy("TiliCardLeft");
            TimerManager.AddTimerRepeat("TiliCardLeft", 1.0f, OnTiliCardLeft);
        }
        else
        {
            tiliCard.SetActive(false);
            tili.SetActive(true);
        }
    }

    /// <summary>
    /// Runs every second while the card is shown and rewrites the remaining time. Once TiliFree
    /// reports false, it swaps the normal stamina display back in.
    /// </summary>
    private void OnTiliCardLeft(object[] args)
    {
        tiliCardLeft.text = UtilTools.TimeFormat(Player.main.GetLeftDailyCardTime());
        if (!Player.main.TiliFree())
        {
            tiliCard.SetActive(false);
            tili.SetActive(true);
        }
    }


    /// <summary>
    /// Expects args[0] as a bool that shows or hides the restore countdown's parent object, and
    /// args[1] as an int that is formatted without the hour part.
    /// </summary>
    private void OnTimeChanged(object[] args)
    {
        tiliRestoreCount.transform.parent.gameObject.SetActive((bool)args[0]);
        tiliRestoreCount.text = UtilTools.TimeFormatWithoutHour((int)args[1]);
    }

    /// <summary>
    /// Shows count icons from the end of the child list. For example, with five children and count
    /// 3, 5 - 3 = 2, so children 2, 3 and 4 are active and 0 and 1 are hidden. The label reads
    /// "3/5".
    /// </summary>
    private void OnTiliChanged(object[] args)
    {

        int count = (int)args[0];
        for (int i = 0; i < tiliRoot.childCount; i++)
        {
            tiliRoot.GetChild(i).gameObject.SetActive((5 - count <= i));
        }
        tiliText.text = UtilTools.StringBuilder(count, "/5");
    }

    /// <summary>
    /// Starts the payment for one coin package. Coins are added and the purchase is reported only
    /// when the callback gets true. A false result does nothing here, and an index outside 0–2
    /// matches no case and starts no payment.
    /// </summary>
    private void Pay(int index)
    {
        switch (index)
        {
            case 0:
                TJSDKBase.Instance.PayAndroid("3", "350金币", "购买金币", delegate(bool result)
                    {
                        if (result)
                        {
                            TJSDKBase.Instance.AnalyzePay("3", "350金币");
                            Player.main.Coin += 350;
                            SystemPromopt.ShowTip("提示", "350金币购买成功");

                        }
                    });

                break;
            case 1:
                TJSDKBase.Instance.PayAndroid("8", "1000金币", "购买金币", delegate(bool result)
                    {
                        if (result)
                        {
                            TJSDKBase.Instance.AnalyzePay("8", "1000金币");
                            Player.main.Coin += 1000;
                            SystemPromopt.ShowTip("提示", "1000金币购买成功");

                        }
                    });
                break;
            case 2:
                TJSDKBase.Instance.PayAndroid("20", "2600金币", "购买金币", delegate(bool result)
                    {
                        if (result)
                        {
                            TJSDKBase.Instance.AnalyzePay("20", "2600金币");
                            Player.main.Coin += 2600;
                            SystemPromopt.ShowTip("提示", "2600金币购买成功");

                        }
                    });
                break;
        }
    }



    /// <summary>
    /// Returns early if the coin section is already in front, so repeated taps do not replay the
    /// sound, the analytics event or the slide.
    /// </summary>
    private void Selectedmovie()
    {
        if (panelState == PanelState.movie)
            return;
        SoundControl.Instance.PlaySound("btn", 1.0f);
        Launch.instance.TjAna("shop_golden_interface");
        panelState = PanelState.movie;
        // Tweens still running from an earlier switch are stopped first, so the new DOMove calls
        // are the only ones moving these transforms.
        KillTweens();
        movieRoot.DOMove(movieRootOpen.position, 0.5f);
        songRoot.DOMove(songRootClose.position, 0.5f);
        infoRoot.DOMove(moviePos.position, 0.5f);
    }

    /// <summary>
    /// 歌曲选择按钮回调
    /// </summary>
    private void Selectedsong()
    {
        if (panelState == PanelState.song)
            return;
        SoundControl.Instance.PlaySound("btn", 1.0f);
        panelState = PanelState.song;
        Launch.instance.TjAna("shop_power_interface");
        KillTweens();
        movieRoot.DOMove(movieRootClose.position, 0.5f);
        songRoot.DOMove(songRootOpen.position, 0.5f);
        infoRoot.DOMove(songPos.position, 0.5f);
    }

    /// <summary>
    /// DOKill(false) stops the tweens where they are without jumping them to their end positions,
    /// so the next move starts from the current spot.
    /// </summary>
    private void KillTweens()
    {
        movieRoot.DOKill(false);
        songRoot.DOKill(false);
        infoRoot.DOKill(false);
    }

    /// <summary>
    /// Removes exactly the four listeners appended in OnOpen; without this, each reopen would add
    /// another copy and every Player.main change would update this panel several times.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        Player.main.tiliCountChandeDelegate.RemoveCalls(OnTiliChanged);
        Player.main.onTiliTimeChange.RemoveCalls(OnTimeChanged);

        Player.main.dailyCardStartTimeChange.RemoveCalls(CheckTiliCard);

        Player.main.coinDelegate.RemoveCalls(OnCoinChange);

    }

    enum PanelState
    {
        mid,
        song,
        movie,
    }
    private void CheckHeadPhoto()
    {


    }
}
