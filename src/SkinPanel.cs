/*
 * Drives the skin shop screen as a looping horizontal scroll of 21 cells: cells 2 to 18 each show
 * one skin from the SkinInfoData template, and the two cells at each end stay blank. Scrolling
 * onto a cell calls OnScrollSelected. It records that cell's animation and lock icon, then hands
 * its skin to SelecectSkin, which sets the unlock and use buttons. Those buttons then act on the
 * recorded selection. Update rewrites the skin name and coin count every frame. The ad button
 * grants 10 coins up to five times per 24-hour window, kept in PlayerPrefs across sessions.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class SkinPanel : PanelLogic
{
    private GameObject songPrefab;
    private GameObject down;
    private GameObject up;
    private ViewContentHelper songRoot;
    private Text unlockCoin;
    private Button unLockBtn, useBtn;
    private GameObject skinRoot, skin, sideImage;
    public Text skinName;
    private GameObject content;
    public static SkinPanel instance;
    private Text coinText;
    public GameObject freeCoin;

    /// <summary>
    /// Remaining ad coin grants in the current window, starting at 5 and loaded from and saved to
    /// PlayerPrefs.
    /// </summary>
    private int skinCoinFreeTimes = 5;
    public SkinPanel() : base("SkinPanel")
    {
    }


    protected override void OnInit()
    {
        // The window starts at the first grant taken from a full count of 5 and lasts 864000000000
        // ticks, which at 10,000,000 ticks per second is 24 hours. Once that has passed, opening
        // resets the count to 5 and clears the start time, so the next grant opens a new window.
        var now = System.DateTime.Now.Ticks;
        skinCoinFreeTimes = PlayerPrefs.GetInt("skinCoinFreeTimes", 5);
        if (PlayerPrefs.HasKey("skinDailyFreeCoinStartTime") &&
            long.Parse(PlayerPrefs.GetString("skinDailyFreeCoinStartTime")) + 864000000000 - now <= 0)
        {
           
            skinCoinFreeTimes = 5;
            PlayerPrefs.SetInt("skinCoinFreeTimes", skinCoinFreeTimes);
            PlayerPrefs.DeleteKey("skinDailyFreeCoinStartTime");
        }

        freeCoin = gameObject.FindChild("WatchAd");
        instance = this;
        content = gameObject.FindChild("Content");
        base.OnInit();
        useBtn = gameObject.FindChild<Button>("Use");
        skinRoot = gameObject.FindChild("SkinRoot");
        unlockCoin = gameObject.FindChild<Text>("UnlockCoin");
        songRoot = gameObject.FindChild<ViewContentHelper>("SongRoot");
        songPrefab = gameObject.FindChild("SongPrefab");
        sideImage = songPrefab.FindChild("Sides");
        skinName = gameObject.FindChild("SkinName").GetComponent<Text>();
        skinName.text = string.Empty;

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.SkinRoot, songPrefab, false);
        loopScroll = gameObject.FindChild<LoopHorizontalScrollRect>("LoopScroll1");
        // OnScrollSelected fills selectedSkinInfo, currentFrameMovie and currentUnLock, which the
        // Use and Unlock handlers below read, so both buttons rely on a cell having been selected
        // first.
        loopScroll.onScrollSelected.AppendCalls(OnScrollSelected);
        down = gameObject.FindChild("Down");
        up = gameObject.FindChild("Up");
        unLockBtn = gameObject.FindChild<Button>("UnLock");
        coinText = gameObject.FindChild("CoinText").GetComponent<Text>();
        BindButton("BackBtn", () =>
        {
            SoundControl.Instance.PlaySound("back");
            UIManager.CreatePanel<ShopPanel>();
            HideSelf();
        });

        BindButton(useBtn, () =>
        {
            SoundControl.Instance.PlaySound("btn");
            // The new choice is marked on the third child of Content, then InitScroll rebuilds the
            // cells so every lock and side marker follows the new used skin.
            Player.main.UsedSkin = selectedSkinInfo.ID;
            var skin = gameObject.FindChild("Content").transform.GetChild(2).gameObject.FindChild("Sides");
            skin.SetActive(true);
            InitScroll();
            useBtn.gameObject.SetActive(false);
            // The selected skin switches to run and the one that ran before goes back to stand;
            // lastRun then points at the new one so the next Use can stop it.
            currentFrameMovie.AniState = (AniState.run);
            if (lastRun != null)
            {
                lastRun.AniState = (AniState.stand);
            }

            Launch.instance.TjAna("button_use");
            lastRun = currentFrameMovie;
        }, UIBase.ButtonAniType.shake);
        BindButton(unLockBtn, () =>
        {
            SoundControl.Instance.PlaySound("btn");
            // An unaffordable skin only leads to a prompt that opens the shop with parameter 1,
            // the value SongPanel's coin button also passes; nothing is spent.
            if (selectedSkinInfo.UnLockCoin > Player.main.Coin)
            {
                SystemPromopt.Show("提示", "金币不够是否充值？", () => { UIManager.CreatePanel<ShopPanel>(true, 1); },
                    null);
            }
            else
            {
                SystemPromopt.Show("提示", "是否花费" + selectedSkinInfo.UnLockCoin + "金币解锁该皮肤", () =>
                {
                    // Only when UnLockSkin returns true is the recorded cell's lock hidden and the
                    // selection reapplied, which swaps Unlock for Use because the skin is now
                    // owned but not in use.
                    if (Player.main.UnLockSkin(selectedSkinInfo))
                    {
                        currentUnLock.SetActive(false);
                        SelecectSkin(selectedSkinInfo);
                        Launch.instance.TjAna("buy_clothes");
                    }
                }, null);
            }
        }, UIBase.ButtonAniType.shake);
    }

    /// <summary>
    /// Runs every frame. Any Content child whose ScaleRoot has no child, such as a cell whose skin
    /// model is not attached yet, gets its Image hidden.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < content.transform.childCount; i++)
        {
            if (content.transform.GetChild(i).gameObject.FindChild("ScaleRoot").transform.childCount == 0)
            {
                content.transform.GetChild(i).gameObject.FindChild("Image").SetActive(false);
            }
        }

        // The third child of Content is named with a zero-based skin index, so adding 1 gives the
        // ID GetSkinName expects, e.g. name 4 gives ID 5. When that ID is 15 and Content has 6 or
        // 7 children, the name for ID 16 or 17 is shown instead.
        if (gameObject.FindChild("Content").transform.childCount == 6 &&
            GetSkinName(int.Parse(gameObject.FindChild("Content").transform.GetChild(2).name) + 1) == "黄金甲")
        {
            skinName.text = GetSkinName(16);
        }
        else if (gameObject.FindChild("Content").transform.childCount == 7 &&
                 GetSkinName(int.Parse(gameObject.FindChild("Content").transform.GetChild(2).name) + 1) == "黄金甲")
        {
            skinName.text = GetSkinName(17);
        }
        else
        {
            // A child name that is not a number throws here; the warning is logged and the
            // previous name stays.
            try
            {
                skinName.text = GetSkinName(int.Parse(gameObject.FindChild("Content").transform.GetChild(2).name) + 1);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e.Message);
            }
        }

        coinText.text = Player.main.Coin.ToString();
    }

    /// <summary>
    /// Maps IDs 1 to 17 to display names; any other ID returns an empty string.
    /// </summary>
    public string GetSkinName(int id)
    {
        string skinName = string.Empty;
        switch (id)
        {
            case 1:
                skinName = "经典皮肤";
                break;
            case 2:
                skinName = "都市达人";
                break;
            case 3:
                skinName = "简约休闲";
                break;
            case 4:
                skinName = "时尚运动";
                break;
            case 5:
                skinName = "不能说的秘密";
                break;
            case 6:
                skinName = "惊天魔盗团";
                break;
            case 7:
                skinName = "头文字D";
                break;
            case 8:
                skinName = "大灌篮";
                break;
            case 9:
                skinName = "好声音导师";
                break;
            case 10:
                skinName = "牛仔很忙";
                break;
            case 11:
                skinName = "范特西";
                break;
            case 12:
                skinName = "霍元甲";
                break;
            case 13:
                skinName = "青蜂侠";
                break;
            case 14:
                skinName = "英雄";
                break;
            case 15:
                skinName = "黄金甲";
                break;
            case 16:
                skinName = "黑色毛衣";
                break;
            case 17:
                skinName = "摩羯座";
                break;
        }

        return skinName;
    }

    protected override void OnOpen(object[] showParams)
    {
        skinName.text = GetSkinName(Player.main.UsedSkin);
        base.OnOpen(showParams);
        BindButton("WatchAd", () =>
        {
            print(skinCoinFreeTimes);
            if (skinCoinFreeTimes == 0)
            {
                SystemPromopt.ShowTip("提示", "今日次数已经用尽");
            }
            else
            {
                if (TJSDKBase.Instance.IsIncentReady())
                {
                    TJSDKBase.Instance.ShowIncent(result =>
                    {
                        SystemPromopt.ShowTip("提示", "10金币购买成功");
                        Player.main.Coin += 10;
                        // On reward, 10 coins are added, and a still-full count of 5 stores now as
                        // the window start checked in OnInit. For example, the first grant stores
                        // the time and leaves 4, and after the fifth the count stays 0 until
                        // reset.
                        if (skinCoinFreeTimes == 5)
                        {
                            var now = System.DateTime.Now.Ticks;
                            PlayerPrefs.SetString("skinDailyFreeCoinStartTime", now.ToString());
                        }

                        skinCoinFreeTimes -= 1;
                        PlayerPrefs.SetInt("skinCoinFreeTimes", skinCoinFreeTimes);
                    });
                }
                else
                {
                    SystemPromopt.ShowTip("提示", "暂无广告");
                }
            }
        });
        InitScroll();
        Player.main.coinDelegate.AppendCalls(OnCoinChanged);
    }

    /// <summary>
    /// Re-running the selection on each coin change keeps the price colour and buttons in step with
    /// the balance.
    /// </summary>
    void OnCoinChanged(params object[] args)
    {
        SelecectSkin(selectedSkinInfo);
    }

    /// <summary>
    /// Use starts hidden and appears only for an owned skin that is not the used one. An unowned
    /// skin shows Unlock with its price, wrapped in red rich text when it costs more than the
    /// player's coins.
    /// </summary>
    private void SelecectSkin(SkinInfo info)
    {
        selectedSkinInfo = info;
        skinName.text = info.Name;
        SoundControl.Instance.PlaySound("change");
        useBtn.gameObject.SetActive(false);
        if (Player.main.ownedSkin.Contains(info.ID))
        {
            unLockBtn.gameObject.SetActive(false);
            useBtn.gameObject.SetActive(info.ID != Player.main.UsedSkin);
        }
        else
        {
            if (info.UnLockCoin > Player.main.Coin)
            {
                unlockCoin.text = "<color=red>" + info.UnLockCoin + "</color>";
            }
            else
            {
                unlockCoin.text = (info.UnLockCoin).ToString();
            }

            unLockBtn.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Builds one cell per skin under songRoot and loads each model asynchronously into its
    /// ScaleRoot, with the animator disabled and the used skin set to run. Down and Up are then
    /// moved to the first and last sibling places.
    /// </summary>
    private void SetSongs()
    {
        skinInfos = TemplateManager.GetTemplateData<SkinInfoData>().data;
        for (int i = 0; i < skinInfos.Length; i++)
        {
            var song = Instantiate(songPrefab);
            song.SetActive(true);
            song.transform.AttachTo(songRoot.transform);
            var info = skinInfos[i];
            ResourceManager.LoadGameObject(string.Format("Skin/{0}/Skin", info.SkinRoot), (obj) =>
            {
                var skin = Instantiate(obj);
                skin.transform.AttachTo(song.FindChild<Transform>("ScaleRoot"));
                FrameMovie fm = skin.GetComponent<FrameMovie>();
                fm.enabled = false;
                if (info.ID == Player.main.UsedSkin)
                {
                    fm.AniState = (AniState.run);
                }
                else
                {
                    fm.AniState = (AniState.stand);
                }
            });
            songRoot.contants.Add(song.GetComponent<ViewChild>());
        }

        down.transform.SetAsFirstSibling();
        up.transform.SetAsLastSibling();
    }

    void InitScroll()
    {
        skinInfos = TemplateManager.GetTemplateData<SkinInfoData>().data;
        // Of the 21 cells, indices 0, 1, 19 and 20 are blank padding, and 2 to 18 show skins 0 to
        // 16. Each skin cell is named with its skin index, which OnScrollSelected and Update parse
        // back. The last argument is UsedSkin - 1, matching this class's use of ID as array
        // position plus 1.
        LoopScrollManager.Start(loopScroll, 21, (item, index) =>
        {
            if (index <= 1 || index >= 19)
            {
                item.FindChild("Lock").SetActive(false);
                item.FindChild("Sides").SetActive(false);
                item.gameObject.FindChild("ScaleRoot").SetActive(false);
                item.gameObject.FindChild("Image").SetActive(false);
            }
            else
            {
                item.name = (index - 2).ToString();
                item.gameObject.FindChild("ScaleRoot").SetActive(true);
                item.gameObject.FindChild("Image").SetActive(true);
                var info = skinInfos[index - 2];
                item.GetComponent<ViewChild>().midPoint = loopScroll.midPoint.gameObject;
                item.FindChild("Lock").SetActive(!Player.main.ownedSkin.Contains(info.ID));
                item.FindChild("Sides").SetActive(Player.main.UsedSkin == info.ID);
                // When the model arrives it becomes the cell's scaled object; if it is the used
                // skin it runs and is stored in lastRun for the next Use.
                ResourceManager.LoadGameObject(string.Format("Skin/{0}/Skin", info.SkinRoot),
                    (obj) =>
                    {
                        var skin = Instantiate(obj);
                        item.GetComponent<ViewChild>().needScale = skin;
                        skin.transform.AttachTo(item.FindChild<Transform>("ScaleRoot"));
                        FrameMovie fm = skin.GetComponent<FrameMovie>();

                        if (info.ID == Player.main.UsedSkin)
                        {
                            lastRun = fm;
                            fm.AniState = (AniState.run);
                        }
                        else
                        {
                            fm.AniState = (AniState.stand);
                        }
                    });
            }
        }, (item, index) =>
        {
            // Before a cell returns to the pool, its loaded model is destroyed, so a reused cell
            // gets a fresh model from the fill callback.
            if (item.FindChild<Transform>("ScaleRoot").childCount != 0)
                Destroy(item.FindChild<Transform>("ScaleRoot").GetChild(0).gameObject);
            PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.SkinRoot, item.gameObject);
        }, () => { return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.SkinRoot); }, null,
            Player.main.UsedSkin - 1);
    }

    FrameMovie fm, lastRun;
    LoopHorizontalScrollRect loopScroll;
    FrameMovie currentFrameMovie;
    GameObject currentUnLock;
    private SkinInfo selectedSkinInfo;
    private SkinInfo[] skinInfos;

    private void OnScrollSelected(params object[] args)
    {
        Transform tran = (Transform) args[0];
        currentFrameMovie = tran.GetComponentInChildren<FrameMovie>();
        currentUnLock = tran.gameObject.FindChild("Lock");

        SelecectSkin(skinInfos[tran.name.IntParse(0)]);
    }

    protected override void OnClose(bool pushSelf)
    {
        // Undoes the subscriptions made in OnInit and OnOpen; the pool is destroyed last, after
        // the scroll view clears its cells.
        Player.main.coinDelegate.RemoveCalls(OnCoinChanged);
        loopScroll.onScrollSelected.RemoveCalls(OnScrollSelected);
        loopScroll.ClearCells();
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.SkinRoot);
    }
}
