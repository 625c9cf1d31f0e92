/*
 * Holds the player's state. Coins, stamina, skins, song completion and settings are read from and
 * written to PlayerPrefs, while score, head photo, score song and challenge data live only in
 * memory. Awake loads saved values and credits stamina regained while the app was closed. Update
 * keeps regenerating stamina and raises a countdown about once per second. The coin, stamina,
 * head-photo, score, challenge and score-song setters notify listeners through UserDelegate so
 * that UI can refresh. Stored times are DateTime tick counts saved as strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public enum GameMode
{
    normal,
    score
}

/// <summary>
/// 玩家数据: 金币, 体力, 体力卡, 皮肤, 头像, 歌曲完成度, 挑战模式, 设置. 存在 PlayerPrefs.
/// Launch.Awake 创建它 (挂在不随场景销毁的 "PlayerData" 上, Update 里恢复体力).
/// </summary>
public class Player : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; Launch checks it so that only one PlayerData object is ever created.
    /// </summary>
    public static Player main;

    public const int TiliMax = 5;
    /// <summary>体力每 10 分钟恢复 1 点 (不满 5 点时)</summary>
    public const int TiliRestoreTime = 600;
    /// <summary>上一张专辑的平均完成度达到 60% 时打开下一张</summary>
    public const float AlbumUnLockPercent = 0.6f;

    public UserDelegate coinDelegate = new UserDelegate();
    /// <summary>
    /// Called with a second argument of true only when stamina was spent through CostTili, so
    /// listeners can tell spending from gaining.
    /// </summary>
    public UserDelegate tiliCountChandeDelegate = new UserDelegate();
    /// <summary>
    /// Receives whether stamina is regenerating and the seconds left until the next point, rounded
    /// up, or 0 when full.
    /// </summary>
    public UserDelegate onTiliTimeChange = new UserDelegate();
    public UserDelegate dailyCardStartTimeChange = new UserDelegate();
    public UserDelegate usedHeadPhotoDelegate = new UserDelegate();
    public UserDelegate scoreDelegate = new UserDelegate();
    public UserDelegate scoreSongChanged = new UserDelegate();
    public UserDelegate onChallengeTimeschanged = new UserDelegate();

    public GameMode gameMode = GameMode.normal;
    public int NormalSong;
    public bool isPausing;
    public bool isWin;
    public bool isRecording;

    public SongPercent songPercent;
    public List<int> ownedSkin = new List<int>();

    //挑战模式 (地表最强)
    public string openId;
    public string userToken;
    public string appId = "YOUR_APP_ID";
    public string VersionName;
    public bool IsVip;
    public string PayBackId;

    private int tiliCount;
    /// <summary>
    /// Seconds left in the current restore period; it only counts down while stamina is below
    /// TiliMax.
    /// </summary>
    private float tiliLeft = TiliRestoreTime;
    /// <summary>
    /// Adds up unscaled time so that the countdown notification fires about once a second.
    /// </summary>
    private float secondTick;
    private int score;
    private int scoreSong;
    private Sprite usedHeadPhoto;
    private JsonTimes challengeTimes = new JsonTimes();

    void Awake()
    {
        main = this;
        VersionName = Application.version;
        // An empty or missing save splits into no entries and gives an empty dictionary.
        songPercent = new SongPercent(PlayerPrefs.GetString("SongPercent"));
        // Owned skins are saved as a comma-separated ID list; with no save the list is just skin
        // 1.
        foreach (string s in PlayerPrefs.GetString("OwnedSkin", "1").Split(','))
            ownedSkin.Add(s.IntParse(1));
        // A fresh save starts with full stamina.
        tiliCount = PlayerPrefs.GetInt("TiliCount", TiliMax);
        if (tiliCount < TiliMax && PlayerPrefs.HasKey("TiliTime"))
        {
            // 按真实时间补上离线期间恢复的体力
            double passed = Math.Max(0, (DateTime.Now - new DateTime(long.Parse(PlayerPrefs.GetString("TiliTime")))).TotalSeconds);
            // TiliTime marks when the current restore period began. After 1500 s offline, 1500 /
            // 600 adds 2 points (capped at TiliMax) and 1500 % 600 leaves 300 s until the next
            // one. Math.Max above keeps a clock set backwards from giving negative time.
            tiliLeft = TiliRestoreTime - (float)(passed % TiliRestoreTime);
            SetTili(Math.Min(TiliMax, tiliCount + (int)(passed / TiliRestoreTime)), false);
        }
    }

    void Update()
    {
        if (tiliCount < TiliMax)
        {
            // Unscaled time lets stamina regenerate even while the game is paused with time scale
            // 0.
            tiliLeft -= Time.unscaledDeltaTime;
            if (tiliLeft <= 0)
            {
                // Adding the period instead of resetting it keeps the overshoot, so frame timing
                // does not make the schedule drift.
                tiliLeft += TiliRestoreTime;
                SetTili(tiliCount + 1, false);
            }
        }
        secondTick += Time.unscaledDeltaTime;
        if (secondTick >= 1)
        {
            secondTick = 0;
            bool restoring = tiliCount < TiliMax;
            // When stamina is full, listeners get false and 0.
            onTiliTimeChange.Call(restoring, restoring ? Mathf.CeilToInt(tiliLeft) : 0);
        }
    }

    #region 金币 体力
    public int Coin
    {
        // Read straight from PlayerPrefs on each access, so HeroCtrl's Coin++ reads, saves and
        // notifies in one step.
        get { return PlayerPrefs.GetInt("Coin", 0); }
        set
        {
            PlayerPrefs.SetInt("Coin", value);
            coinDelegate.Call(value);
        }
    }

    public int TiliCount
    {
        get { return tiliCount; }
        // This path never passes cost, so listeners get the single-argument call.
        set { SetTili(value, false); }
    }

    private void SetTili(int value, bool cost)
    {
        // 从满体力变为不满时重新开始计时
        if (tiliCount >= TiliMax && value < TiliMax)
            tiliLeft = TiliRestoreTime;
        tiliCount = value;
        PlayerPrefs.SetInt("TiliCount", value);
        // Saves the start of the current period, which is now minus the seconds already elapsed in
        // it. For example tiliLeft 200 means 400 s have passed, so the stamp is now − 400 s. Awake
        // measures offline time from this stamp.
        PlayerPrefs.SetString("TiliTime", (DateTime.Now.Ticks - (long)((TiliRestoreTime - tiliLeft) * TimeSpan.TicksPerSecond)).ToString());
        if (cost)
            tiliCountChandeDelegate.Call(value, true);
        else
            tiliCountChandeDelegate.Call(value);
    }

    /// <summary>消耗 1 点体力, 没有体力时返回 false</summary>
    public bool CostTili()
    {
        // At zero it returns false and changes nothing; otherwise it lowers stamina by one and
        // flags the change as a cost.
        if (tiliCount <= 0)
            return false;
        SetTili(tiliCount - 1, true);
        return true;
    }

    public void AddTiliByShop(int count)
    {
        // No cap is applied, so a purchase can raise stamina above TiliMax. Update then stops
        // regenerating until it drops back below.
        TiliCount = tiliCount + count;
    }

    /// <summary>24 小时无限体力卡</summary>
    public void SetDailyCard()
    {
        // Only the start tick is stored; GetLeftDailyCardTime measures a 24-hour window from it.
        PlayerPrefs.SetString("DailyCardStart", DateTime.Now.Ticks.ToString());
        dailyCardStartTimeChange.Call();
    }

    public bool TiliFree()
    {
        return GetLeftDailyCardTime() > 0;
    }

    public int GetLeftDailyCardTime()
    {
        if (!PlayerPrefs.HasKey("DailyCardStart"))
            return 0;
        // A card started 20 hours ago gives about 14400 seconds left; an expired card gives 0.
        DateTime end = new DateTime(long.Parse(PlayerPrefs.GetString("DailyCardStart"))).AddDays(1);
        return Math.Max(0, (int)(end - DateTime.Now).TotalSeconds);
    }
    #endregion

    #region 皮肤 头像
    public int UsedSkin
    {
        get { return PlayerPrefs.GetInt("UsedSkin", 1); }
        set { PlayerPrefs.SetInt("UsedSkin", value); }
    }

    /// <summary>花费金币解锁皮肤, 金币不够返回 false</summary>
    public bool UnLockSkin(SkinInfo info)
    {
        if (Coin < info.UnLockCoin)
            return false;
        // Spending goes through Coin so that coin listeners fire. The whole owned list is then
        // rewritten as one comma-joined string.
        Coin -= info.UnLockCoin;
        ownedSkin.Add(info.ID);
        PlayerPrefs.SetString("OwnedSkin", string.Join(",", ownedSkin));
        return true;
    }

    public Sprite UsedHeadPhoto
    {
        get { return usedHeadPhoto; }
        set
        {
            usedHeadPhoto = value;
            usedHeadPhotoDelegate.Call(value);
        }
    }
    #endregion

    #region 专辑
    /// <summary>
    /// 返回已打开的专辑数 (按 AlbumInfo 的顺序): 第一张总是打开, 之后每张在上一张歌曲的平均完成度
    /// 达到 AlbumUnLockPercent 时打开.
    /// </summary>
    public int CheckUnLockAlbum()
    {
        AlbumInfo[] albums = TemplateManager.GetTemplateData<AlbumInfoData>().data;
        // The first album counts as open even when the table is empty.
        int open = 1;
        while (open < albums.Length)
        {
            // Songs the player has no saved percent for count as 0. For example, songs "1;2;3" at
            // 0.9, 0.6 and unplayed average 0.5, which is below 0.6, so the loop stops.
            string[] songs = albums[open - 1].Contains.Split(';');
            float sum = 0, per;
            foreach (string id in songs)
                if (songPercent.TryGetValue(id.IntParse(0), out per))
                    sum += per;
            if (sum / songs.Length < AlbumUnLockPercent)
                break;
            open++;
        }
        return open;
    }
    #endregion

    #region 挑战模式
    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            scoreDelegate.Call(value);
        }
    }

    public int GameScore
    {
        get { return PlayerPrefs.GetInt("GameScore", 0); }
        set { PlayerPrefs.SetInt("GameScore", value); }
    }

    public JsonTimes ChallengeTimes
    {
        get { return challengeTimes; }
        set
        {
            challengeTimes = value;
            onChallengeTimeschanged.Call(value);
        }
    }

    public int ScoreChance
    {
        // Reflects whichever JsonTimes was last assigned to ChallengeTimes.
        get { return challengeTimes.remainTimes; }
    }

    public string BuyTimeId
    {
        get { return PlayerPrefs.GetString("buytimeid"); }
        set { PlayerPrefs.SetString("buytimeid", value); }
    }

    /// <summary>今天的免费歌曲, 0 表示没有</summary>
    public int freesong
    {
        get { return PlayerPrefs.GetInt("FreeSongID", 0); }
        set { PlayerPrefs.SetInt("FreeSongID", value); }
    }

    public int ScoreSong
    {
        get { return scoreSong; }
        set
        {
            scoreSong = value;
            scoreSongChanged.Call(value);
        }
    }

    public int GetFreeSong()
    {
        // The upper bound is exclusive for ints, so the result is 1 to 10.
        return UnityEngine.Random.Range(1, 11);
    }

    /// <summary>5 首随机的挑战歌曲, 免费歌曲在第 4 个 (下标 3)</summary>
    public int[] GetRandomScoreSong()
    {
        // Leaves out the free song; with freesong 0 the pool keeps all 10 songs.
        List<int> pool = new List<int>();
        for (int i = 1; i <= 10; i++)
            if (i != freesong)
                pool.Add(i);
        int[] songs = new int[5];
        for (int i = 0; i < 5; i++)
        {
            // Index 3 is set aside for the free song, so only four songs are drawn from the pool.
            if (i == 3)
            {
                songs[i] = freesong;
                continue;
            }
            int index = UnityEngine.Random.Range(0, pool.Count);
            songs[i] = pool[index];
            // Removing the drawn song keeps the four drawn songs distinct.
            pool.RemoveAt(index);
        }
        return songs;
    }

    /// <summary>刷新: 免费歌曲以外的 4 首重新随机</summary>
    public int[] GetRandomScoreSongExceptFree()
    {
        // freesong is unchanged, so a fresh draw keeps it at index 3 and only the other four
        // change.
        return GetRandomScoreSong();
    }

    /// <summary>每天第一次检查时换一首免费歌曲</summary>
    public void CheckRefresh()
    {
        // Compares calendar-day strings, so the first call on each new local date picks a new free
        // song, which may repeat yesterday's.
        string today = DateTime.Now.ToString("yyyyMMdd");
        if (PlayerPrefs.GetString("RefreshDay") == today)
            return;
        PlayerPrefs.SetString("RefreshDay", today);
        freesong = GetFreeSong();
    }
    #endregion

    #region 设置
    /// <summary>0 声音开, 1 静音</summary>
    public int SoundOpen
    {
        get { return PlayerPrefs.GetInt("SoundOpen", 0); }
        set { PlayerPrefs.SetInt("SoundOpen", value); }
    }

    public bool defaultRecord
    {
        // Stored as an int; only 1 reads as true.
        get { return PlayerPrefs.GetInt("defaultRecord", 0) == 1; }
        set { PlayerPrefs.SetInt("defaultRecord", value ? 1 : 0); }
    }

    /// <summary>麦克风灵敏度</summary>
    public float inputOffset
    {
        get { return PlayerPrefs.GetFloat("inputOffset", 0.5f); }
        set { PlayerPrefs.SetFloat("inputOffset", value); }
    }

    /// <summary>歌曲音量</summary>
    public float songOffset
    {
        get { return PlayerPrefs.GetFloat("songOffset", 1f); }
        set { PlayerPrefs.SetFloat("songOffset", value); }
    }

    public bool noAD
    {
        // Read-only here; only a stored 1 disables ads.
        get { return PlayerPrefs.GetInt("noAD", 0) == 1; }
    }

    public string lastMovieImage
    {
        get { return PlayerPrefs.GetString("lastMovieImage"); }
        set { PlayerPrefs.SetString("lastMovieImage", value); }
    }
    #endregion

    /// <summary>歌曲 ID -> 最好完成度 (0..1), 每次写入都存进 PlayerPrefs "SongPercent"</summary>
    public class SongPercent : Dictionary<int, float>
    {
        /// <summary>
        /// Parses "id:percent" pairs separated by ";" with the invariant culture, so decimal points
        /// read the same under any locale.
        /// </summary>
        public SongPercent(string saved)
        {
            foreach (string item in saved.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = item.Split(':');
                // Writing through base skips the saving indexer below, so loading does not re-save
                // once for each entry.
                base[kv[0].IntParse(0)] = float.Parse(kv[1], CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// The new keyword hides the dictionary indexer. Only writes made through a
        /// SongPercent-typed reference are saved; Add, or writes through a Dictionary reference,
        /// are not. Reading a missing id throws, so callers use TryGetValue.
        /// </summary>
        public new float this[int id]
        {
            get { return base[id]; }
            set
            {
                base[id] = value;
                // Each write re-serializes the whole dictionary, for example {3:0.5, 7:1} becomes
                // "3:0.5;7:1".
                List<string> items = new List<string>();
                foreach (var kv in this)
                    items.Add(kv.Key + ":" + kv.Value.ToString(CultureInfo.InvariantCulture));
                PlayerPrefs.SetString("SongPercent", string.Join(";", items));
            }
        }
    }
}
