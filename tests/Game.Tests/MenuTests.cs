// Start, main menu, albums, song choice, stamina, head photos and the info panel.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>
        /// GameObject.Find returns null for a missing name, so this throws if the object is absent.
        /// </summary>
        static Vector3 Pos(string name) => GameObject.Find(name).transform.position;

        /// <summary>open slides panel to openPos in half a second, close slides it back to closePos.</summary>
        void Slides(string panel, string open, string openPos, string close, string closePos)
        {
            Click(open);
            // Half a second matches the slide time, and the position check below uses exact
            // equality, so the panel must end exactly on the target and not just near it.
            Host.Wait(0.5f);
            Assert.Equal(Pos(openPos), Pos(panel));
            Click(close);
            Host.Wait(0.5f);
            Assert.Equal(Pos(closePos), Pos(panel));
        }

        [Fact]
        public void StartLeadsToMainMenuAndItsButtonsWork()
        {
            Start();
            // Show's first line lists the open panels.
            Assert.Contains("panels: StartPanel", Show());
            Click("StartBtn");
            string menu = Show();
            // A fresh player starts with full stamina, 5 of 5, and no coins.
            Assert.Contains("text TiliText: 5/5", menu);
            Assert.Contains("text CoinText: 0", menu);

            Slides("Setting", "SettingBtn", "SettingOpen", "CloseSetting", "SettingClose");
            Slides("GiftPanel", "GiftBtn", "GiftPanelPos", "GiftCloseBtn", "GiftPanelStartPos");
            // Once the panel has slid back, its close button is no longer listed.
            Assert.DoesNotContain("GiftCloseBtn", Show());

            Click("SupportBtn");
            Assert.Contains("text Title: 联系我们", Show());
            Click("Ok");

            Click("Shop"); // scene 3 is not in the build: Unity's error, nothing changes
            Assert.Contains("panels: MainPanel", Show());

            Click("AddCoin");
            // AddCoin opens ShopPanel over the main menu; Close below returns to it.
            Assert.Contains("ShopPanel", Show());
            Click("Close");
            Click("Start");
            Assert.Contains("panels: AlbumPanel", Show());
            // Two Backs go from the albums to the main menu, then to the start panel.
            Click("BackBtn");
            Click("BackBtn");
            Assert.Contains("panels: StartPanel", Show());
        }

        [Fact]
        public void SettingsStayAfterRestart()
        {
            ToMenu();
            Assert.NotNull(SoundControl.Instance.GetMainClip());
            // The button shows the current state: clicking SoundOn turns the music off, and after
            // a restart SoundOff is listed instead.
            Click("SoundOn");
            Assert.Null(SoundControl.Instance.GetMainClip());
            Click("RecOff");
            // Host.Slide returns true when the slider was found and set.
            Assert.True(Host.Slide("MicSlider", 0.8f));

            // Calling ToMenu again acts as a restart, so each setting below must come back from
            // what was saved.
            ToMenu();
            string menu = Show();
            Assert.Null(SoundControl.Instance.GetMainClip());
            Assert.Contains("SoundOff", menu);
            Assert.DoesNotContain("SoundOn", menu);
            Assert.Contains("RecOn", menu);
            Assert.Contains("slider MicSlider: 0.8", menu);
        }

        [Fact]
        public void AlbumSongChoiceAndStartTakesOneStamina()
        {
            ToSongs(2); // album 2 is locked: a tip, no song list
            Assert.DoesNotContain("SongPanel", Show());
            Click("Ok");
            Click("Album1");
            UIManager.CreatePanel<SongPanel>(true, 1); // opened again while open: still five cells, one selection per click
            Host.Step();
            string songs = Show();
            // Each song cell prints one "text ScaleRoot:" line, so a count of 5 shows the panel
            // opened twice did not duplicate its cells.
            Assert.Equal(5, songs.Split('\n').Count(l => l.StartsWith("text ScaleRoot:")));
            Player.main.songPercent[5] = 0.421f;
            // Exactly one "[sound] change" line: one click plays one selection sound, even with
            // the panel created twice.
            Assert.Single(Printed(() => Click("SongPrefab4")).Split('\n'), l => l == "[sound] change"); // the last song of the album
            // 0.421 shows as 43%, not 42%: the percent is rounded up.
            Assert.Contains("SelectedSongPercent: 43%", Show());
            Assert.Equal("Song_1", SoundControl.Instance.GetMainClip().clip.name);

            Click("StartBtn");
            // Starting a song takes one stamina: 5 becomes 4.
            Assert.Equal(4, Player.main.TiliCount);
            Assert.True(GameObject.Find("TiliAni").activeSelf); // the icon flies to the button
            // After 1.5 s the loading panel is up; 2.5 s more reaches GamePanel.
            Host.Wait(1.5f);
            string loading = Show();
            Assert.Contains("panels: LoadingPanel", loading);
            Assert.Contains("text Tip:", loading);
            Host.Wait(2.5f);
            Assert.Contains("GamePanel", Show());
        }

        [Fact]
        public void NoStaminaNothingStartsAndDailyCardTakesNone()
        {
            ToMenu();
            Player.main.TiliCount = 0;
            ToSongs(1);
            Click("StartBtn");
            // With no stamina, StartBtn does nothing, and two seconds later the song list is still
            // the top panel.
            Host.Wait(2);
            Assert.Contains("panels: SongPanel", Show());

            // The daily card lets a song start without stamina, so the count stays at 0.
            Player.main.SetDailyCard();
            Click("StartBtn");
            Host.Wait(1);
            Assert.Contains("panels: LoadingPanel", Show());
            Assert.Equal(0, Player.main.TiliCount);
        }

        [Fact]
        public void ClosedSongSaysNotOpenAndBackReturnsToAlbums()
        {
            ToMenu();
            // Songs 1 to 5 at 0.6 average 60%, which opens album 2.
            for (int i = 1; i <= 5; i++) Player.main.songPercent[i] = 0.6f;
            ToSongs(2);
            Click("SongPrefab4"); // song 10 is not open
            Click("StartBtn");
            Assert.Contains("该关卡暂未开放", Show());
            // The refused start costs no stamina.
            Assert.Equal(5, Player.main.TiliCount);
            Click("Ok");
            Click("BackBtn");
            Assert.Contains("panels: AlbumPanel", Show());
        }

        [Fact]
        public void AlbumOpensAtSixtyPercentAverage()
        {
            ToMenu();
            for (int i = 1; i <= 4; i++) Player.main.songPercent[i] = 0.5f;
            Assert.Equal(1, Player.main.CheckUnLockAlbum()); // (4 * 0.5) / 5 = 0.4
            Player.main.songPercent[5] = 1f; // 3 / 5 = 0.6
            Assert.Equal(2, Player.main.CheckUnLockAlbum());
            ToMenu(); // percents are kept
            // The percents come back after the restart, so the unlock holds.
            Assert.Equal(2, Player.main.CheckUnLockAlbum());
        }

        [Fact]
        public void StaminaRestoresOnePerTenMinutesAlsoWhileAway()
        {
            ToMenu();
            // Two starts' worth of stamina: 5 becomes 3.
            Assert.True(Player.main.CostTili());
            Assert.True(Player.main.CostTili());
            Host.Wait(2);
            // The restore timer shows only while stamina is below its maximum.
            Assert.True(GameObject.Find("TiliRestore").activeSelf);
            Assert.Contains("后恢复", Show());
            // 600 seconds is one ten-minute period: 3 becomes 4.
            Host.Wait(600);
            Assert.Equal(4, Player.main.TiliCount);

            Player.main.TiliCount = 1;
            // TiliTime is stored as DateTime ticks in a string; 25 minutes back is two whole
            // periods, so 1 + 2 = 3, and the five minutes left over do not count.
            PlayerPrefs.SetString("TiliTime", DateTime.Now.AddMinutes(-25).Ticks.ToString());
            ToMenu();
            Assert.Equal(3, Player.main.TiliCount); // 25 minutes away: two points back
            Host.Wait(1.5f);
            Assert.Contains("text TiliText: 3/5", Show());

            Player.main.TiliCount = 0;
            // CostTili refuses at 0 and reports it with false.
            Assert.False(Player.main.CostTili());
        }

        static HeadPhoto Photo(int i) => GameObject.Find("HeadPhoto" + i).GetComponent<HeadPhoto>();
        /// <summary>
        /// Reads the sprite name on SkinBtn; Find returns null for a missing name, so this throws
        /// if it is absent.
        /// </summary>
        static string SkinBtnPhoto() => GameObject.Find("SkinBtn").GetComponent<UnityEngine.UI.Image>().sprite.name;

        [Fact]
        public void ChosenHeadPhotoShowsOnSkinBtnAndIsKeptAfterRestart()
        {
            ToMenu();
            Click("SkinBtn");
            Assert.Contains("HeadPhotoPanel", Show());
            Assert.Equal("head_default", SkinBtnPhoto()); // nothing saved: none in use, the menu's picture stays
            // Choosing photo 3 puts sprite head2 on SkinBtn.
            Click("HeadPhoto3");
            Photo(4).currentState = HeadPhoto.HeadPhotoState.Unlock;
            Click("HeadPhoto4"); // locked: not chosen
            Click("BackBtn");
            Assert.DoesNotContain("HeadPhotoPanel", Show());
            Assert.Equal("head2", SkinBtnPhoto());

            ToMenu();
            Click("SkinBtn");
            // Range(2, 6) covers photos 2 to 7: after the restart only photo 3 is Using and photo
            // 4 keeps Unlock.
            var states = Enumerable.Range(2, 6).Select(i => Photo(i).currentState).ToArray();
            Assert.Equal(new[] { HeadPhoto.HeadPhotoState.Unuse, HeadPhoto.HeadPhotoState.Using, HeadPhoto.HeadPhotoState.Unlock,
                HeadPhoto.HeadPhotoState.Unuse, HeadPhoto.HeadPhotoState.Unuse, HeadPhoto.HeadPhotoState.Unuse }, states);
            Assert.Equal("head2", SkinBtnPhoto());
        }

        [Fact]
        public void InfoPanelListsPlayedSongs()
        {
            ToMenu();
            Click("Info");
            string empty = Show();
            // With nothing played and no recording, both placeholders show.
            Assert.Contains("NoSong", empty);
            Assert.Contains("NoMovie", empty);
            Click("Close");

            // 0.501 shows as 51% below, rounded up as on the song panel.
            Player.main.songPercent[2] = 0.501f;
            Click("Info");
            UIManager.CreatePanel<InfoPanel>(); // opened again while open: still one row
            Host.Step();
            string info = Show();
            // Assert.Single shows that song 2's row appears once although InfoPanel was created
            // twice.
            Assert.Single(info.Split('\n'), l => l == "text Name: 星光");
            Assert.Contains("text Percent: 51%", info);
            Assert.DoesNotContain("NoSong", info);
        }

        [Fact]
        public void InfoPanelShowsTheRecordedRunAndItsHelp()
        {
            // record: true starts the run with recording on, which later gives the movie picture
            // and video path.
            ToSongs(1, record: true);
            Click("StartBtn");
            Host.Wait(10); // the picture is taken 5 s into the recording
            Click("PauseBtn");
            Click("Cancel"); // settle: game over stops the recorder
            Host.Wait(4); // the video is put together first
            Click("Menu");
            Click("BackBtn");
            Click("Info");
            Assert.DoesNotContain("NoMovie", Show());
            Assert.NotNull(GameObject.Find("MovieImage").GetComponent<UnityEngine.UI.Image>().sprite);
            // A non-empty path shows the video was saved, so PlayMovie has something to open.
            Assert.NotEqual("", ScreenRec.instance.GetLastLocalVideoPath());
            Click("PlayMovie");

            // The help tip slides like the other panels, checked by the same Slides helper.
            Slides("Tip", "Help", "OpenPosition", "CloseSettingBtn", "ClosePosition");
        }
    }
}
