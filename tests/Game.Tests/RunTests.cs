// The song run (GamePanel, voice-controlled hero, map, lyrics), revive and game over, the recorder screen.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class RunTests : GameTest
    {
        // The map runs at 300 a second whatever the voice does. Song 1 (map "Map1"): checkpoint at 7.9 s, gaps
        // (runDis 2640 and 5840 to jump them) at 9.1 s and 19.1 s. Song 2 (map "Map2"): one gap (runDis 4840)
        // at 16.5 s. Both: the end at 29.8 s, lyrics every 3 s from 3.5 s, colour pink at 6, green at 16,
        // countdowns at 0.5 s and 14.5 s.
        void Run(string song = "SongPrefab0", bool record = false)
        {
            ToSongs(1, record);
            Click(song);
            Click("StartBtn");
            // Fails with a message if HeroCtrl has no instance within WaitFor's limit of 6.
            Assert.True(WaitFor(() => HeroCtrl.instance != null, 6), "the run did not start");
        }

        /// <summary>
        /// Returns null for a missing or inactive object, so waiting for non-null waits for a label
        /// to appear.
        /// </summary>
        static string Text(string name) => GameObject.Find(name) is GameObject go && go.activeInHierarchy ? go.GetComponent<Text>().text : null;
        /// <summary>
        /// TimeText is parsed with the invariant culture so the decimal point reads the same on any
        /// machine; an absent or unparsable label gives 0.
        /// </summary>
        static float SongTime => float.TryParse(Text("TimeText"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float t) ? t : 0;
        /// <summary>
        /// Looked up by type on every use, so it finds the current Map after a restart or revive.
        /// </summary>
        static Map Map => UnityEngine.Object.FindObjectOfType<Map>();
        /// <summary>
        /// Pink is (255, 105, 180) scaled to 0..1 and is compared exactly with ColorImage's colour.
        /// </summary>
        static readonly Color Pink = new Color(1, 105 / 255f, 180 / 255f, 1);
        bool Dead() => HeroCtrl.instance.curState == HeroBase.HeroState.die;

        /// <summary>A loud voice for 0.2 s as the hero reaches each gap.</summary>
        void JumpGaps(params float[] gaps)
        {
            foreach (float gap in gaps)
            {
                // Waits until the distance reaches this gap's jump point, failing with its value
                // after WaitFor's limit of 25.
                Assert.True(WaitFor(() => Map.runDis >= gap, 25), "the gap at " + gap + " was not reached");
                Host.Mic(1);
                Host.Wait(0.2f);
                // The voice drops to silence after 0.2 s, so only one jump is made per gap.
                Host.Mic(0);
            }
        }

        [Fact]
        public void LyricsCoinsColourCountdownAndTipsFollowTheSong()
        {
            Run();
            Host.Mic(0.3f);
            string[] numbers = { "Three: 3", "Two: 2", "One: 1" };
            for (int i = 0; i <= 3; i++) // a second after the countdown point at 0.5 s, one number at a time, then none
            {
                // At i = 0, a wait to 1.1 s shows only "Three: 3"; at i = 3, a wait to 4.1 s shows
                // no number at all.
                Assert.True(WaitFor(() => SongTime >= 1.1f + i, 10));
                string shown = Show();
                // Each number is shown exactly when n equals i, so for i = 3 none of them is.
                for (int n = 0; n < 3; n++) Assert.Equal(n == i, shown.Contains(numbers[n]));
            }
            Assert.True(WaitFor(() => SongTime >= 4, 10));
            Assert.Equal("清晨的风吹过街角", Text("LrcText1"));
            Assert.Equal("我听见远方的歌谣", Text("LrcText2"));
            // The countdown object stays active after its numbers are gone, ready for the one at
            // 14.5 s.
            Assert.True(GameObject.Find("CountDown").activeSelf);
            Assert.True(WaitFor(() => SongTime >= 7.5f, 10));
            Assert.Equal("跟着节拍向前奔跑", Text("LrcText1"));
            Assert.Equal("跟着节奏大声唱", Text("Tip"));
            // The colour changed to pink at 6 s.
            Assert.Equal(Pink, GameObject.Find("ColorImage").GetComponent<Image>().color);
            Assert.True(int.Parse(Text("CoinText")) >= 4);
            // The label matches Player.main.Coin, so the coins picked up during the run are stored
            // and not only shown.
            Assert.Equal(Player.main.Coin.ToString(), Text("CoinText"));
        }

        [Fact]
        public void SilenceRunsOnAtThePaceAndALoudVoiceJumps()
        {
            Run("SongPrefab1");
            Host.Wait(1);
            float dis = Map.runDis;
            Host.Wait(1);
            // At 300 a second, one second of silence covers 290 to 310.
            Assert.InRange(Map.runDis - dis, 290, 310);
            Assert.Equal(HeroBase.HeroState.run, HeroCtrl.instance.curState);
            Host.Mic(1);
            Host.Wait(0.2f);
            Assert.Equal(HeroBase.HeroState.jump, HeroCtrl.instance.curState);
            // A loud voice lifts the hero above 150 within 0.2 s.
            Assert.True(HeroCtrl.instance.transform.localPosition.y > 150);
        }

        [Fact]
        public void JumpingTheGapsReachesTheEndAsTheSongEnds()
        {
            Run();
            // Song 1's two gaps are jumped at their runDis values.
            JumpGaps(2640, 5840);
            Assert.True(WaitFor(() => Text("Title") != null, 15), "the end was not reached");
            // The end comes around 29.8 s, within half a second.
            Assert.InRange(SongTime, 29.5f, 30.5f);
            Assert.True(Player.main.isWin);
            Assert.Equal("游戏胜利", Text("Title"));
            Assert.Equal("完成度：100%", Text("NormalProgress"));
            // A win stores song 1 as 100%.
            Assert.Equal(1f, Player.main.songPercent[1]);
        }

        [Fact]
        public void PauseContinuesOrSettles()
        {
            Run("SongPrefab1");
            Host.Mic(0.3f);
            Host.Wait(2);
            Click("PauseBtn");
            float t = SongTime, dis = Map.runDis;
            Host.Wait(1);
            // While paused, both the song time and the distance stay exactly the same.
            Assert.Equal(t, SongTime);
            Assert.Equal(dis, Map.runDis);
            // Ok resumes the run, so the distance grows again.
            Click("Ok");
            Host.Wait(1);
            Assert.True(Map.runDis > dis);
            Click("PauseBtn");
            // Cancel settles the run at once and opens GameoverPanel.
            Click("Cancel");
            Assert.Contains("GameoverPanel", Show());
            Assert.Equal("星光", Text("NormalTitle"));
        }

        [Fact]
        public void FallCountsDownThenGameOverKeepsTheBestPercent()
        {
            Run();
            Player.main.songPercent[1] = 0.5f;
            // In silence the hero falls into the first gap, and the countdown appears within 15.
            Assert.True(WaitFor(() => Text("ReviveTime") != null, 15), "silence: no fall into the first gap");
            Assert.Equal("5", Text("ReviveTime"));
            Host.Wait(3);
            // Three seconds later, 5 has counted down to 2.
            Assert.Equal("2", Text("ReviveTime"));
            // When the countdown runs out, the game-over panel appears on its own, without a
            // revive.
            Assert.True(WaitFor(() => Text("NormalProgress") != null, 3));
            Assert.DoesNotContain("RevivePanel", Show());
            Assert.Equal("晨风", Text("NormalTitle"));
            Assert.Equal("游戏失败", Text("Title"));
            Assert.Equal("完成度：32%", Text("NormalProgress"));
            // The stored best of 0.5 is kept because this run reached a lower percent.
            Assert.Equal(0.5f, Player.main.songPercent[1]);
        }

        [Fact]
        public void ReviveByAdGoesOnFromTheCheckpoint()
        {
            Run();
            // 0.3 does not jump, so the hero dies at the first gap at 9.1 s.
            Host.Mic(0.3f);
            Assert.True(WaitFor(Dead, 15));
            // One frame lets the revive button appear before it is clicked.
            Host.Step();
            int tili = Player.main.TiliCount;
            Click("Revive");
            Host.Step(2);
            // Reviving by ad costs no stamina.
            Assert.Equal(tili, Player.main.TiliCount);
            // Time goes back to the checkpoint at 7.9 s.
            Assert.InRange(SongTime, 7.8f, 8.1f);
            // The lyric shown at 7.5 s is back in one of the two lines.
            Assert.Contains("跟着节拍向前奔跑", new[] { Text("LrcText1"), Text("LrcText2") });
            Assert.Equal(Pink, GameObject.Find("ColorImage").GetComponent<Image>().color);
            Assert.False(Dead());
            // Still in silence, the hero dies at the same gap again.
            Assert.True(WaitFor(Dead, 5));
            Assert.True(WaitFor(() => Text("ReviveTime") != null, 1));
            Click("CancelRevive");
            Assert.Contains("GameoverPanel", Show());
        }

        [Fact]
        public void RestartCostsStaminaAndNeedsSome()
        {
            Run();
            Host.Mic(0.3f);
            Assert.True(WaitFor(Dead, 15));
            Host.Step();
            Click("CancelRevive");
            int tili = Player.main.TiliCount;
            Click("Restart");
            Host.Wait(1);
            // Restart takes one stamina.
            Assert.Equal(tili - 1, Player.main.TiliCount);
            Assert.True(SongTime < 1.5f);
            // Time is back under 1.5 s.
            Assert.Contains("Three: 3", Show()); // the countdown runs again
            Assert.False(Dead());

            Assert.True(WaitFor(Dead, 15));
            Host.Step();
            Click("CancelRevive");
            Player.main.TiliCount = 0;
            Click("Restart");
            Host.Wait(1);
            Assert.Contains("GameoverPanel", Show());
            // With no stamina, Restart is refused: the game-over panel stays and the hero stays
            // dead.
            Assert.True(Dead());
        }

        [Fact]
        public void RecordingCapturesThePictureAndTheRecorderScreenWorks()
        {
            Run("SongPrefab1", record: true);
            Host.Wait(6);
            // After 6 s the picture, taken 5 s in, is named in lastMovieImage and saved as a PNG
            // under DataDir.
            Assert.False(string.IsNullOrEmpty(Player.main.lastMovieImage));
            Assert.True(File.Exists(Path.Combine(DataDir, Player.main.lastMovieImage + ".png")));
            Click("PauseBtn");
            Click("Cancel");
            Click("Menu"); // refused while the video is put together
            Assert.Contains("视频合成中请稍后", Show());
            // Four seconds later the video is finished, so Menu is accepted.
            Host.Wait(4);
            Click("Menu");
            Assert.DoesNotContain("GameoverPanel", Show());

            Host.Scene("RecorderTest");
            Click("Start Record");
            Click("Stop Record");
            Click("Capture Screen");
            // One recording and one capture leave two files in Videos.
            Assert.Equal(2, Directory.GetFiles(Path.Combine(DataDir, "Videos")).Length);
            Assert.Contains("text Message:", Show());
        }

        [Fact]
        public void LyricsAreOrderedAndShiftedByTheOffset()
        {
            Start();
            DictionaryEx<float, string> lrc = null;
            // Load hands the parsed lyrics to the callback, and the Host.Step below lets it run.
            new LRCHelper().Load("Song_2", 1.5f, d => lrc = d);
            Host.Step();
            Assert.Equal(11, lrc.Count);
            Assert.Equal(1.5f, lrc.mList[0]);
            Assert.Equal("夜空亮起一颗星", lrc[lrc.mList[1]]);
            Assert.Equal(5f, lrc.mList[1]);
            // mList holds the time keys in ascending order, so reading them by index follows the
            // song; with the 1.5 offset the first two are 1.5 and 5.
            Assert.True(lrc.mList.SequenceEqual(lrc.mList.OrderBy(t => t)));
        }
    }
}
