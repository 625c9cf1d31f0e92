/*
 * Lets the player pick a song from one album and start it. OnOpen takes the album ID from
 * showParams[0] and builds one cell per song in the album's list. Selecting a cell runs Select,
 * which updates the difficulty stars, completion percent and music preview. While the daily card
 * makes tili free, starting goes straight to loading. Otherwise tili is spent, and the loading
 * path shown here is DoTiliAni, run from OnTiliChanged when a count change carries a true second
 * argument. OnClose removes the subscriptions made in OnInit.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SongPanel : PanelLogic
{
    private GameObject songPrefab;
    private GameObject down;
    private GameObject up;
    private ViewContentHelper songRoot;
    private GameObject startImage;
    private GameObject tiliAni;
    private GameObject tiliOwned;
    private Button startBtn;
    private Transform tiliRoot;
    private Text tiliText;
    private Text coinText;
    private Text tiliRestoreCount;
    private GameObject tili;
    private GameObject tiliCard;
    private Text tiliCardLeft;
    private Text selectedSongStar;
    private Text selectedSongPercent;

    private SongInfo SelectedInfo;

    public SongPanel() : base("SongPanel")
    {
    }


    protected override void OnInit()
    {
        base.OnInit();
        Launch.instance.TjAna("get_ready_interface");
        tili = gameObject.FindChild("Tili");
        selectedSongStar = gameObject.FindChild<Text>("SelectedSongStar");
        selectedSongPercent = gameObject.FindChild<Text>("SelectedSongPercent");
        coinText = gameObject.FindChild<Text>("CoinText");
        tiliCardLeft = gameObject.FindChild<Text>("TiliCardLeft");
        tiliCard = gameObject.FindChild("TiliCard");
        songRoot = gameObject.FindChild<ViewContentHelper>("SongRoot");
        songPrefab = gameObject.FindChild("SongPrefab");
        down = gameObject.FindChild("Down");
        up = gameObject.FindChild("Up");
        startImage = gameObject.FindChild("StartImage");
        tiliAni = gameObject.FindChild("TiliAni");
        tiliOwned = gameObject.FindChild("TiliOwned");
        startBtn = gameObject.FindChild<Button>("StartBtn");
        tiliRoot = gameObject.FindChild<Transform>("TiliOwned");
        tiliText = gameObject.FindChild<Text>("TiliText");
        tiliRestoreCount = gameObject.FindChild<Text>("TiliRestoreCount");

        BindButton("BackBtn", () =>
        {
            SoundControl.Instance.PlaySound("back");
            // Going back restarts background track BGM1 and reopens the album list.
            SoundControl.Instance.PlaySoundBG("BGM" + 1, 1, true, 0, false);
            HideSelf();
            UIManager.CreatePanel<AlbumPanel>();
        });

        // ShopPanel opens with 0 from the tili button and with 1 from the coin button.
        BindButton("AddTili", () =>
        {
            SoundControl.Instance.PlaySound("btn");
            UIManager.CreatePanel<ShopPanel>(true, 0);
        });
        BindButton("AddCoin", () =>
        {
            SoundControl.Instance.PlaySound("btn");
            UIManager.CreatePanel<ShopPanel>(true, 1);
        });


        BindButton("PlaySong", () => { SoundControl.Instance.PlaySoundSymple(SelectedInfo.MusicPath); });

        // This first call passes one argument, so the counter and text update without the
        // flying-icon animation.
        OnTiliChanged(Player.main.TiliCount);
        Player.main.tiliCountChandeDelegate.AppendCalls(OnTiliChanged);
        Player.main.onTiliTimeChange.AppendCalls(OnTimeChanged);
        Player.main.dailyCardStartTimeChange.AppendCalls(CheckTiliCard);
        CheckTiliCard();

        OnCoinChange();
        Player.main.coinDelegate.AppendCalls(OnCoinChange);
    }

    private void CheckHeadPhoto()
    {
        gameObject.transform.Find("Head").GetComponent<Image>().sprite = Player.main.UsedHeadPhoto;
    }

    void OnCoinChange(params object[] args)
    {
        coinText.text = Player.main.Coin.ToString();
    }

    private void CheckTiliCard(params object[] args)
    {
        // With the card active, the card countdown replaces the tili counter. The named timer is
        // destroyed before being re-added, so only one repeating 1-second countdown runs.
        if (Player.main.TiliFree())
        {
            OnTiliCardLeft();
            tiliCard.SetActive(true);
            tili.SetActive(false);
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
    /// Each tick shows the card's remaining time and switches back to the counter once the card has
    /// run out; the timer keeps running until CheckTiliCard or OnClose destroys it.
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
    /// args[0] shows or hides the restore countdown's parent; args[1] is the remaining time in
    /// seconds, shown without hours.
    /// </summary>
    void OnTimeChanged(params object[] args)
    {
        tiliRestoreCount.transform.parent.gameObject.SetActive((bool) args[0]);
        tiliRestoreCount.text = UtilTools.TimeFormatWithoutHour((int) args[1]);
    }

    private void OnTiliChanged(params object[] args)
    {
        // Of the five icons, child i is shown when 5 - count <= i, so a count of 3 shows children
        // 2, 3 and 4.
        int count = (int) args[0];
        for (int i = 0; i < tiliRoot.childCount; i++)
        {
            tiliRoot.GetChild(i).gameObject.SetActive(5 - count <= i);
        }

        tiliText.text = count + "/5";
        // A true second argument animates an icon from the slot just emptied. A count of 3 starts
        // from child |5 - 3 - 1| = 1, which the loop above has just hidden, and counts of 9 or
        // more start from child 0.
        if (args.Length == 2 && ((bool) args[1]))
        {
            if (10 - count - 1 <= 0)
            {
                DoTiliAni(tiliRoot.GetChild(0).position);
            }
            else
            { 
                DoTiliAni(tiliRoot.GetChild(Mathf.Abs(5 - count - 1)).position);
            }
        }
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        SetSongs((int) showParams[0]);

        BindButton(startBtn, StartGame);

        // A selected cell position maps through songIDs to a song ID, and opening preselects the
        // first song in the list.
        songRoot.selectAction = (_index) =>
        {
            selectedIndex = songIDs[_index].IntParse(0);
            Select(selectedIndex);

            SoundControl.Instance.PlaySound("change");
        };
        selectedIndex = songIDs[0].IntParse(0);
        Select(selectedIndex);
    }

    private int selectedIndex;

    void Select(int index)
    {
        // Reads selectedIndex rather than its parameter, so callers set the field first. Stars 1
        // to 3 set the text; any other value leaves the previous text.
        SelectedInfo = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(selectedIndex);
        switch (SelectedInfo.Star)
        {
            case 1:
                selectedSongStar.text = "难度\n★☆☆";
                break;
            case 2:
                selectedSongStar.text = "难度\n★★☆";
                break;
            case 3:
                selectedSongStar.text = "难度\n★★★";
                break;
        }

        // An unplayed song stays at 0, and the ratio is rounded up, so 0.123 shows 13%.
        float percent = 0;
        Player.main.songPercent.TryGetValue(SelectedInfo.ID, out percent);
        selectedSongPercent.text = Mathf.CeilToInt(percent * 100) + "%";
        SoundControl.Instance.PlaySoundSymple(SelectedInfo.MusicPath);
    }

    string[] songIDs;

    private void SetSongs(int albumID)
    {
        AlbumInfo info = TemplateManager.GetTemplateData<AlbumInfoData>().GetTemplate(albumID);
        // Contains is a ';'-separated list of song IDs, and each entry becomes one cell in list
        // order. The cells of an earlier open are removed first.
        songIDs = info.Contains.Split(';');
        foreach (ViewChild cell in songRoot.contants)
            Destroy(cell.gameObject);
        songRoot.contants.Clear();
        for (int i = 0; i < songIDs.Length; i++)
        {
            var song = Instantiate(songPrefab);
            song.SetActive(true);
            song.transform.AttachTo(songRoot.transform);

            songRoot.contants.Add(song.GetComponent<ViewChild>());
            var songInfo = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(songIDs[i].IntParse(0));
            song.FindChild<Text>("ScaleRoot").text = songInfo.Name;
        }

        // Down and Up are moved to the first and last sibling places so they bracket the new
        // cells.
        down.transform.SetAsFirstSibling();
        up.transform.SetAsLastSibling();
    }


    private void StartGame()
    {
        Player.main.gameMode = GameMode.normal;
        var info = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(selectedIndex);
        // Any Open value other than 0 blocks the start with a tip.
        if (info.Open != 0)
        {
            SystemPromopt.ShowTip("提示", "该关卡暂未开放");
            return;
        }

        Launch.instance.TjAna("game_start");
        SoundControl.Instance.PlaySound("beginGame");
        if (Player.main.TiliFree())
        {
            Debug.Log("tilifree");
            // Turning off the GraphicRaycaster stops further clicks on this panel while the start
            // transition runs.
            GetComponent<GraphicRaycaster>().enabled = false;

            startImage.SetActive(true);
            TimerManager.AddDelayTimer(
                "DelayLoading",
                0.4f,
                (o) =>
                {
                    SoundControl.Instance.StopBG();
                    // Level 0 loads the song itself by its ID; any other level switches GlobalData
                    // to level mode and passes 100 to LoadingPanel.
                    if (info.Level == 0)
                    {
                        Player.main.NormalSong = selectedIndex;
                        UIManager.CreatePanel<LoadingPanel>(true, selectedIndex);
                    }
                    else
                    {
                        GlobalData.gameMode = GameModel.LEVEL;
                        GlobalData.curLevel = info.Level;
                        UIManager.CreatePanel<LoadingPanel>(true, 100);
                    }

                    HideSelf();
                });
        }
        else if (Player.main.CostTili())
        {
            // No loading starts in this branch; the path shown here that loads after spending tili
            // is DoTiliAni.
            GetComponent<GraphicRaycaster>().enabled = false;
        }
    }

    /// <summary>
    /// The icon flies from startPosition to the start button over 1 second with an OutQuint ease.
    /// After that the start image shows, and 0.4 s later the same song-or-level loading as
    /// StartGame runs, with the song info read again from selectedIndex.
    /// </summary>
    void DoTiliAni(Vector3 startPosition)
    {
        tiliAni.transform.position = startPosition;
        tiliAni.SetActive(true);
        tiliAni.transform.DOMove(startBtn.transform.position, 1.0f).OnComplete(() =>
        {
            startImage.SetActive(true);
            TimerManager.AddDelayTimer(
                "DelayLoading",
                0.4f,
                (o) =>
                {
                    SoundControl.Instance.StopBG();
                    var info = TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(selectedIndex);
                    if (info.Level == 0)
                    {
                        Player.main.NormalSong = selectedIndex;
                        UIManager.CreatePanel<LoadingPanel>(true, selectedIndex);
                    }
                    else
                    {
                        GlobalData.gameMode = GameModel.LEVEL;
                        GlobalData.curLevel = info.Level;
                        UIManager.CreatePanel<LoadingPanel>(true, 100);
                    }

                    HideSelf();
                });
        }).SetEase(Ease.OutQuint);
    }

    protected override void OnClose(bool pushSelf)
    {
        Player.main.tiliCountChandeDelegate.RemoveCalls(OnTiliChanged);
        Player.main.onTiliTimeChange.RemoveCalls(OnTimeChanged);
        Player.main.dailyCardStartTimeChange.RemoveCalls(CheckTiliCard);
        Player.main.coinDelegate.RemoveCalls(OnCoinChange);

        // Destroying the card countdown here stops its repeating timer from updating this panel
        // after close.
        TimerManager.Destroy("TiliCardLeft");
    }
}
