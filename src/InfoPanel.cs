/*
 * Shows the player's song progress and last recorded video. Two tab buttons slide songRoot,
 * movieRoot and infoRoot with DOTween to anchor transforms; panelState ignores a press on the tab
 * already shown, and KillTweens first stops any moves still running. The help tip slides between
 * OpenPosition and ClosePosition, tracked by isHelpOpen. On each open the song list is rebuilt
 * from the song templates and Player.main.songPercent, and the video thumbnail is read from a PNG
 * in Application.persistentDataPath named by Player.main.lastMovieImage; OnClose frees that sprite
 * and texture.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InfoPanel : PanelLogic
{
    /// <summary>
    /// mid is the starting state, with neither tab chosen, so the first press of either tab always
    /// moves the roots.
    /// </summary>
    private enum PanelState
    {
        mid,
        song,
        movie
    }
    private PanelState panelState;

    private Button help;
    private GameObject tip;
    private Transform closePos;
    private Transform openPos;

    private Transform songPos;
    private Transform midPos;
    private Transform moviePos;

    private Transform songRootOpen;
    private Transform songRootClose;
    private Button closeSettingBtn;

    private Transform movieRootOpen;
    private Transform movieRootClose;

    private Transform movieRoot;
    private Transform songRoot;
    private Transform infoRoot;

    private GameObject songInfoPrefab;
    private GameObject songInfoRoot;
    private Image movieImage;
    private Sprite movieSprite;

    private GameObject noSong;
    private GameObject noMovie;


    private Button PlayMovie;

    private bool isHelpOpen;

    public InfoPanel() : base("InfoPanel")
    {

    }

    protected override void OnInit()
    {
        base.OnInit();
        help = gameObject.FindChild("Help").GetComponent<Button>();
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
        tip = gameObject.FindChild("Tip");
        closeSettingBtn = gameObject.FindChild("CloseSettingBtn").GetComponent<Button>();
        openPos = gameObject.FindChild("OpenPosition").transform;
        closePos = gameObject.FindChild("ClosePosition").transform;

        panelState = PanelState.mid;
    }

    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        noSong = gameObject.FindChild("NoSong");
        noMovie = gameObject.FindChild("NoMovie");
        movieImage = gameObject.FindChild<Image>("MovieImage");
        PlayMovie = gameObject.FindChild<Button>("PlayMovie");
        BindButton("Close", () =>
        {
            HideSelf();
            SoundControl.Instance.PlaySound("back");
        });
        BindButton("SongBtn1", Selectedsong);
        BindButton("MovieBtn1", Selectedmovie);
        BindButton(help, OnHelpBtnClick);
        BindButton(closeSettingBtn, CloseHelp);

        SetSongInfos();
        BindButton(PlayMovie, ScreenRec.instance.ShowLastVideos);
        // With no saved thumbnail name, the image and play button are hidden and the no-movie
        // marker is shown.
        if (string.IsNullOrEmpty(Player.main.lastMovieImage))
        {
            movieImage.gameObject.SetActive(false);
            noMovie.gameObject.SetActive(true);
            PlayMovie.gameObject.SetActive(false);
        }
        else
        {
            movieImage.gameObject.SetActive(true);
            PlayMovie.gameObject.SetActive(true);
            noMovie.gameObject.SetActive(false);
            //加载
            Texture2D tex = new Texture2D(100, 50);
            print(Player.main.lastMovieImage + "-------------------");
            print(Application.persistentDataPath + "++++++++++++++++");
            // LoadImage replaces the 100x50 size with the PNG's own, and the sprite rect below
            // uses the size after loading; a missing file makes ReadAllBytes throw.
            tex.LoadImage(System.IO.File.ReadAllBytes(Application.persistentDataPath+"/" + Player.main.lastMovieImage + ".png"));

            // Vector2.zero puts the sprite's pivot at its bottom-left corner.
            movieSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            movieImage.sprite = movieSprite;
        }
    }

    /// <summary>
    /// 帮助按钮按下后的方法
    /// </summary>
    private void OnHelpBtnClick()
    {
        // Tweening only when closed keeps a second press from restarting the 0.4-second move.
        if (!isHelpOpen)
        {
            if (closePos.gameObject.activeSelf)
            {
                closePos.gameObject.SetActive(false);
            }
            openPos.gameObject.SetActive(true);
            tip.transform.DOMove(openPos.position, 0.4f);
        }
        // The close button is shown on every press, whether help was already open or not.
        closeSettingBtn.gameObject.SetActive(true);
        isHelpOpen = true;
    }

    private void CloseHelp()
    {
        if (isHelpOpen)
        {
            if (openPos.gameObject.activeSelf)
            {
                openPos.gameObject.SetActive(false);
            }
            closePos.gameObject.SetActive(true);
            tip.transform.DOMove(closePos.position, 0.4f);


        }
        // Both end states are set even when help was already closed.
        isHelpOpen = false;
        closeSettingBtn.gameObject.SetActive(false);
    }
    void SetSongInfos()
    {
        SongInfo[] infos = TemplateManager.GetTemplateData<SongInfoData>().data;
        int count = 0;
        // Rows of an earlier open are removed first.
        foreach (Transform row in songInfoRoot.transform)
            Destroy(row.gameObject);
        for (int i = 0; i < infos.Length; i++)
        {
            float per = 0;
            // TryGetValue leaves per at 0 for a song missing from songPercent, so songs never
            // played and songs at 0 are both skipped.
            Player.main.songPercent.TryGetValue(infos[i].ID, out per);
            if (per == 0) continue;
            GameObject temp = Instantiate(songInfoPrefab);
            temp.transform.AttachTo(songInfoRoot.transform, true);
            temp.FindChild<Text>("Name").text = infos[i].Name;
            temp.SetActive(true);
            // Rounded up, so 0.421 shows 43%.
            temp.FindChild<Text>("Percent").text = UtilTools.StringBuilder(Mathf.CeilToInt(per * 100), "%");
            count++;
        }
        // noSong shows only when no row was made.
        noSong.SetActive(count == 0);
    }

    void SetMovieInfos()
    {

    }

    private void Selectedmovie()
    {
        // A press on the tab already shown does nothing, not even the sound.
        if (panelState == PanelState.movie)
        {
            return;
        }
        SoundControl.Instance.PlaySound("btn");
        panelState = PanelState.movie;
        // Stops moves still running from the other tab, so two tweens do not drive the same
        // transform.
        KillTweens();
        // The movie root slides open, the song root closed and the info root to its movie spot,
        // each over 0.5 seconds.
        movieRoot.DOMove(movieRootOpen.position, 0.5f);
        songRoot.DOMove(songRootClose.position, 0.5f);
        infoRoot.DOMove(moviePos.position, 0.5f);


    }

    private void Selectedsong()
    {

        if (panelState == PanelState.song)
        {
            return;
        }
        SoundControl.Instance.PlaySound("btn");
        panelState = PanelState.song;
        KillTweens();
        // Mirror of Selectedmovie, with the song root opened and the info root sent to its song
        // spot.
        movieRoot.DOMove(movieRootClose.position, 0.5f);
        songRoot.DOMove(songRootOpen.position, 0.5f);
        infoRoot.DOMove(songPos.position, 0.5f);

    }



    void KillTweens()
    {
        movieRoot.DOKill();
        songRoot.DOKill();
        infoRoot.DOKill();
    }

    protected override void OnClose(bool pushSelf)
    {
        // The picture loaded in OnOpen is released with the panel.
        if (movieSprite != null)
        {
            // The texture is destroyed as well, since destroying a sprite does not free the
            // texture it was created from.
            Destroy(movieSprite.texture);
            Destroy(movieSprite);
        }
    }

    /// <summary>
    /// 根据当前头像改变信息面板头像
    /// </summary>
    void CheckHeadPhoto()
    {
        // Copies the current head photo onto the child named Head.
        gameObject.transform.Find("Head").GetComponent<Image>().sprite = Player.main.UsedHeadPhoto;
    }


}
