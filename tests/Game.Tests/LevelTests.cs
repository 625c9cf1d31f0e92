// Level mode (scene 1, "BFYFGameScene"): the hero runs on the voice, falls, revives, ends or finishes.
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelTests : GameTest
    {
        // Level 1 is flat to its Finish at x=30; level 2 has a gap from x=12 to x=13 (one loud jump clears it).
        void Level(int n, int revives = 3)
        {
            Start();
            // GlobalData is set before the scene loads, so the scene reads the mode, level and
            // revive count on load.
            GlobalData.gameMode = GameModel.LEVEL;
            GlobalData.curLevel = n;
            GlobalData.reviveTimes = revives;
            Host.Scene("BFYFGameScene");
        }

        /// <summary>
        /// Returns false both for a missing object and for an inactive one, so it can be asserted
        /// on panels that may not exist yet.
        /// </summary>
        bool Active(string name) { var go = GameObject.Find(name); return go != null && go.activeInHierarchy; }

        /// <summary>
        /// GameObject.Find returns null for a missing name, so this throws rather than returning
        /// empty text.
        /// </summary>
        static string Text(string name) => GameObject.Find(name).GetComponent<TextMesh>().text;

        void FallInGap()
        {
            // 0.15 is the quiet level that runs without jumping, so in level 2 the hero walks into
            // the gap at x=12.
            Host.Mic(0.15f);
            Assert.True(WaitFor(() => HeroCtrl.instance.curState == HeroBase.HeroState.die, 20));
            // The extra second gives the death time to bring up its panels before the caller
            // checks them.
            Host.Wait(1);
        }

        [Fact]
        public void LevelSongLoadsSceneWithMapAndMusic()
        {
            Start();
            for (int id = 1; id <= 10; id++) Player.main.songPercent[id] = 1; // the level album opens
            Click("StartBtn");
            Click("Start");
            Click("Album3");
            // curLevel is reset to 0 so the assert below shows that loading song 11 set it to 1.
            GlobalData.curLevel = 0;
            Click("StartBtn"); // song 11, level 1
            Assert.True(WaitFor(() => ReviveMgr.instance != null, 10), "scene 1 not loaded");
            // Two frames after loading let the map and the music start.
            Host.Step(2);
            Assert.Equal(1, GlobalData.curLevel);
            Assert.NotNull(GameObject.Find("Map/BFYFLevel_1(Clone)"));
            Assert.Equal(29.5f, TimeCtrl.instance.totalProgress);
            Assert.True(GameSoundMgr.Instance.bgMusic.isPlaying);
        }

        [Fact]
        public void HeroRunsOnVoiceLandsAndTimeCounts()
        {
            Level(1);
            Host.Wait(2);
            Assert.Equal(0f, TimeCtrl.instance.time); // silence: the hero stands, nothing counts
            Assert.InRange(HeroCtrl.instance.transform.position.y, 0.45f, 0.55f); // landed on the floor
            Host.Mic(0.15f);
            Host.Wait(3);
            // Three seconds of voice; the lower bound of 2.5 leaves room for the frames before the
            // hero starts.
            Assert.InRange(TimeCtrl.instance.time, 2.5f, 3.1f);
            Assert.InRange(TimeCtrl.instance.progress, 10, 20);
            // The integer progress is shown verbatim with a "%" in ProgressText.
            Assert.Contains("text ProgressText: " + TimeCtrl.instance.progress + "%", Show());
        }

        [Fact]
        public void ALoudJumpClearsTheGap()
        {
            Level(2);
            Host.Mic(0.15f);
            // The wait ends half a unit before the gap, so the loud jump starts just ahead of
            // x=12.
            Assert.True(WaitFor(() => HeroCtrl.instance.transform.position.x >= 11.5f, 20));
            Host.Mic(1);
            Assert.Contains("[sound] Jump", Printed(() => Host.Wait(0.3f)));
            Host.Mic(0.15f);
            Host.Wait(2);
            Assert.NotEqual(HeroBase.HeroState.die, HeroCtrl.instance.curState);
            // Past x=14 means the hero is beyond the gap's end at 13 and still alive.
            Assert.True(HeroCtrl.instance.transform.position.x > 14);
        }

        [Fact]
        public void FallShowsRevivePanelAndConfirmRevivesAtTheLastPoint()
        {
            Level(2);
            Assert.Contains("[sound] Die", Printed(FallInGap));
            Assert.True(Active("RevivePanel"));
            // At the first fall no revive is spent yet, so Level's default of 3 shows.
            Assert.Equal("3", Text("ReviveTimesText"));
            // While the panel is up the game is paused.
            Assert.Equal(0f, Time.timeScale);
            Click("ReviveConfirmBtn"); // the ad stand-in reports the ad watched
            Host.Step(2);
            Assert.False(Active("RevivePanel"));
            Assert.InRange(HeroCtrl.instance.transform.position.x, 8f, 8.3f); // revive point 8, before the gap
            Assert.NotEqual(HeroBase.HeroState.die, HeroCtrl.instance.curState);
            FallInGap(); // one revive spent
            // The confirmed revive used one, so 3 becomes 2.
            Assert.Equal("2", Text("ReviveTimesText"));
        }

        [Fact]
        public void CloseEndsTheRunAndKeepsProgressAsTheSongPercent()
        {
            Level(2);
            FallInGap();
            // Close turns down the revive and ends the run.
            Click("ReviveCloseBtn");
            Host.Wait(1);
            Assert.True(Active("OverPanel") && Active("Over") && !Active("Finished"));
            int progress = TimeCtrl.instance.progress;
            Assert.InRange(progress, 40, 50); // the gap is at 12..13 of 29.5
            Assert.Equal(progress + "%", Text("OverProgressText"));
            // Level 2 is song 12, as level 1 is song 11 above, and the percent is stored as a
            // fraction: progress 45 becomes 0.45.
            Assert.Equal(progress / 100f, Player.main.songPercent[12]);
            // The percent is written to PlayerPrefs.txt under DataDir, so it survives a restart.
            Assert.Contains("SongPercent", File.ReadAllText(Path.Combine(DataDir, "PlayerPrefs.txt")));
        }

        [Fact]
        public void WithNoRevivesLeftAFallGoesStraightToTheOverPanel()
        {
            // With zero revives the same fall must skip the RevivePanel.
            Level(2, 0);
            FallInGap();
            Assert.False(Active("RevivePanel"));
            Assert.True(Active("Over"));
        }

        [Fact]
        public void FinishShowsTimeUnlocksNextLevelAndUploadsTheRank()
        {
            Level(1);
            Host.Mic(0.15f);
            string output = Printed(() => Assert.True(WaitFor(() => Active("Finished"), 30)));
            Assert.Equal(100, TimeCtrl.instance.progress);
            string time = TimeCtrl.instance.time.ToString("0.00");
            Assert.Equal(time, Text("FinishTimeText"));
            // GetInt falls back to 1 when the key is absent; finishing level 1 raises it to 2.
            Assert.Equal(2, PlayerPrefs.GetInt("UnLockNum", 1));
            // The time is formatted "0.00" both on FinishTimeText and in the game-center log line,
            // so one string checks both.
            Assert.Contains("[gamecenter] level 1 time " + time, output);
            Assert.Contains("[sound] End", output);
        }

        [Fact]
        public void ReplayingAnEarlierLevelKeepsTheUnlock()
        {
            Level(1);
            // A higher unlock is already saved; finishing level 1 must not lower it to 2.
            PlayerPrefs.SetInt("UnLockNum", 3);
            Host.Mic(0.15f);
            Assert.True(WaitFor(() => Active("Finished"), 30));
            Assert.Equal(3, PlayerPrefs.GetInt("UnLockNum", 1));
        }

        [Fact]
        public void BackReturnsToTheMenuAndRestartToTheLevel()
        {
            Level(2);
            FallInGap();
            Click("ReviveCloseBtn");
            Host.Wait(1);
            Click("OverRestartBtn");
            Host.Step(2);
            // Restart takes the game out of the paused over panel, so timeScale is back to 1.
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0f, TimeCtrl.instance.time);
            // Precision 1 compares to one decimal place, so the hero must be back near x=0.
            Assert.Equal(0f, HeroCtrl.instance.transform.position.x, 1);
            Click("BackBtn");
            Host.Wait(1);
            // A null ReviveMgr shows the level scene has been unloaded.
            Assert.True(ReviveMgr.instance == null);
            Assert.Contains("StartPanel", Show());
        }

        [Fact]
        public void EndlessModeChainsThreeDistinctChunksStartingWithChunk0()
        {
            Start();
            GlobalData.gameMode = GameModel.ENDLESS;
            // GlobalData is static, so the finally block restores LEVEL and endless mode does not
            // leak into other tests.
            try
            {
                Host.Scene("BFYFGameScene");
                Transform map = GameObject.Find("Map").transform;
                Assert.Equal(3, map.childCount);
                Assert.Equal("Chunk_0(Clone)", map.GetChild(0).name);
                Assert.Equal(-2.5f, map.GetChild(0).position.x);
                // The first chunk sits at -2.5 and each chunk is 10 long: -2.5 + 3 * 10 = 27.5,
                // compared to 3 decimals.
                Assert.Equal(27.5f, MapLoader.instance.mapEndPos, 3); // three 10-unit chunks
                Host.Mic(0.15f);
                Host.Wait(3);
                // Endless mode shows the distance with two decimals instead of a percentage.
                Assert.Contains("text ProgressText: " + TimeCtrl.instance.distance.ToString("0.00"), Show());
            }
            finally { GlobalData.gameMode = GameModel.LEVEL; }
        }
    }
}
