// Shop, skins, ads, pay channels; the challenge mode against the game-service stand-in.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so the console redirect
    /// and the server last one test.
    /// </summary>
    public class SdkTests : GameTest, IDisposable
    {
        /// <summary>
        /// Collects everything written to the console during this test.
        /// </summary>
        readonly StringWriter log = new StringWriter();
        readonly TextWriter stdout = Console.Out;
        /// <summary>
        /// Set by Serve so that Dispose and the tests can stop or restart it.
        /// </summary>
        GameService server;

        /// <summary>
        /// The log is synchronized because the service answers on another thread.
        /// </summary>
        public SdkTests() { Console.SetOut(TextWriter.Synchronized(log)); }

        /// <summary>
        /// `new` hides the base Dispose: the console is restored and the server stopped before
        /// base.Dispose runs.
        /// </summary>
        public new void Dispose()
        {
            Console.SetOut(stdout);
            if (server != null) server.Stop();
            Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
            base.Dispose();
        }

        /// <summary>
        /// The whole log so far, so each Contains also matches earlier output.
        /// </summary>
        string Log => log.ToString();
        /// <summary>
        /// The first line of Show is the panel list.
        /// </summary>
        string Panels() => Show().Split('\n')[0].Trim();

        /// <summary>Steps frames in real time until cond holds: the service answers on another thread.</summary>
        bool Until(Func<bool> cond, int ms = 8000)
        {
            // The limit is on the real clock, since frames alone don't wait for another thread.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            for (; !cond(); Thread.Sleep(5))
            {
                // The condition is checked before each frame, so it returns true at once if it
                // already holds, and false once the time is up.
                if (DateTime.Now > end) return false;
                Host.Step();
            }
            return true;
        }

        GameService Serve()
        {
            // StartService is given the host name the game calls, and the result is kept in the
            // field.
            return server = StartService("api.game-service.example");
        }

        void SignIn()
        {
            ToMenu();
            // Without the partner app, the first click only offers its download.
            Click("Shop (1)"); // the partner app not installed: its download
            Click("Ok");
            Assert.Contains("[url] http://www.partner-download.example", Log);
            // Host.Java makes isPackageAvilible answer "true", so the second click goes on to
            // Init.
            Host.Java("com.tjtools.Tools", "isPackageAvilible", "true");
            Click("Shop (1)");
            Assert.Contains("MainActivity.Init()", Log);
            // The sign-in with u1 and tok1 is what the service checks.
            Host.Login("u1", "tok1");
        }

        void Paid(string call, string shown)
        {
            // Two frames let the channel answer and the result prompt appear.
            Host.Step(2);
            Assert.Contains(call, Log);
            Assert.Contains(shown, Show());
        }

        [Fact]
        public void ShopPacks_AnsweredUnpaid_ChangeNothing_TabsSlide()
        {
            ToMenu();
            Click("AddTili");
            var shop = GameObject.Find("ShopPanel").transform;
            Click("MovieBtn1");
            Host.Wait(1);
            // MovieBtn1 slides the movie tab open and the song tab closed.
            Assert.Equal(shop.Find("MovieRootOpen").position, shop.Find("MovieRoot").position);
            Assert.Equal(shop.Find("SongRootClose").position, shop.Find("SongRoot").position);
            Click("Tili1");
            Paid("pay(2, 体力5格, 5格体力)", "购买失败");
            Click("Ok");
            Click("Tili3");
            Paid("pay(8, 无限体力24h, 无限体力24h)", "购买失败");
            Click("Ok");
            Click("Coin3");
            // Coin3 shows no failure prompt, so the check is only that the shop is still open.
            Paid("pay(20, 2600金币, 购买金币)", "ShopPanel");
            Assert.DoesNotContain("SystemPromopt", Show()); // the coin packs show nothing when unpaid
            // The unpaid answers changed nothing: no free stamina, stamina 5, coins 0.
            Assert.False(Player.main.TiliFree());
            Assert.Equal(5, Player.main.TiliCount);
            Assert.Equal(0, Player.main.Coin);
        }

        [Fact]
        public void FreeCoinsAndStaminaByAd_FiveTimesADay_BackAfter24Hours()
        {
            ToMenu();
            Click("AddCoin");
            // Five rounds of each ad: 5 × 30 = 150 coins, and stamina 5 + 5 × 2 = 15.
            for (int i = 0; i < 5; i++) { Click("CoinFree"); Click("Ok"); Click("TiliFree"); Click("Ok"); }
            Assert.Equal(150, Player.main.Coin);
            Assert.Equal(15, Player.main.TiliCount);
            Click("CoinFree");
            Assert.Contains("今日次数已经用尽", Show());
            Click("Ok");
            // The coin ads' start time is moved 24 hours back, which resets only the coin count;
            // stamina keeps its own time.
            PlayerPrefs.SetString("dailyFreeCoinStartTime", DateTime.Now.AddHours(-24).Ticks.ToString());
            Click("Close");
            // Reopening the shop reads the moved time again.
            Click("AddCoin");
            Click("CoinFree");
            Assert.Contains("30金币购买成功", Show());
            // One more coin ad: 150 + 30 = 180.
            Assert.Equal(180, Player.main.Coin);
            Click("Ok");
            Click("TiliFree");
            Assert.Contains("今日次数已经用尽", Show()); // stamina's day has not passed
        }

        [Fact]
        public void Skins_UnlockForPriceOrOfferShop_WornOneRuns()
        {
            ToMenu();
            Click("AddCoin");
            Click("SkinBtn1");
            Assert.Contains("SkinName: 经典皮肤", Show());
            Click("2"); // the third skin moves to the middle
            Assert.Contains("SkinName: 简约休闲", Show());
            Click("UnLock");
            // 0 coins are not enough for the 300-coin skin.
            Assert.Contains("金币不够是否充值？", Show());
            Click("Ok");
            Assert.Contains("ShopPanel", Show());
            Click("Close");
            Click("WatchAd");
            // A skin ad gives 10 coins.
            Assert.Equal(10, Player.main.Coin);
            Click("Ok");
            Player.main.Coin = 1000;
            Click("UnLock");
            Assert.Contains("是否花费300金币解锁该皮肤", Show());
            Click("Ok");
            // 1000 − 300 = 700, and skin 3 is now owned.
            Assert.Equal(700, Player.main.Coin);
            Assert.Contains(3, Player.main.ownedSkin);
            Click("Use");
            Assert.Equal(3, Player.main.UsedSkin);
            Host.Step(2);
            foreach (Transform cell in GameObject.Find("Content").transform)
            {
                var fm = cell.GetComponentInChildren<FrameMovie>();
                // Only the cell named "2", the worn skin, plays the run animation; every other
                // cell stands.
                if (fm != null) Assert.Equal(cell.name == "2" ? AniState.run : AniState.stand, fm.AniState);
            }
        }

        [Fact]
        public void SkinFreeCoins_FiveADay_KeptWhenReopened()
        {
            ToMenu();
            Click("AddCoin");
            Click("SkinBtn1");
            for (int i = 0; i < 5; i++) { Click("WatchAd"); Click("Ok"); }
            Click("BackBtn");
            Click("SkinBtn1");
            Click("WatchAd");
            Assert.Contains("今日次数已经用尽", Show());
            // Five ads at 10 coins make 50; the sixth, after reopening, is refused.
            Assert.Equal(50, Player.main.Coin);
        }

        /// <summary>
        /// The pay call text that most channels share.
        /// </summary>
        const string D = "pay(2, 体力5格, 5格体力)"; // PayBase's own pay call

        /// <summary>
        /// The amount 2 comes out in each channel's own format: 200, 2.00, 20 or 2 with fewer
        /// fields.
        /// </summary>
        [Theory]
        [InlineData("HuaweiPay", D)]
        [InlineData("X7Pay", D)]
        [InlineData("QihooPay", "pay(200, 体力5格, 5格体力)")]
        [InlineData("DownjoyPay", "pay(2)")]
        [InlineData("IapPay", D)]
        [InlineData("JinliPay", D)]
        [InlineData("MeizuPay", D)]
        [InlineData("MiguPay", "pay(2, 2)")]
        [InlineData("NubiaPay", D)]
        [InlineData("OppoPay", "pay(200, 体力5格, 5格体力)")]
        [InlineData("SamsungPay", "pay(2, 体力5格)")]
        [InlineData("UCPay", D)]
        [InlineData("VivoPay", "pay(2.00, 体力5格, 5格体力)")]
        [InlineData("XiaomiPay", "pay(2)")]
        [InlineData("YYBPay", "pay(20, 体力5格, 5格体力)")]
        [InlineData("M4399Pay", "pay(2, 体力5格)")]
        public void PayChannel_NamedBySetting_InitPayAndResult(string channel, string payCall)
        {
            Start();
            PlayerPrefs.SetString("PayChannel", channel);
            // The channel is read at start-up, so the setting takes effect only after ToMenu
            // starts again.
            ToMenu(); // started again: the setting now names the channel
            Assert.Contains("支付渠道 " + channel, Log);
            // The absence of this line shows the channel has its own Init.
            Assert.DoesNotContain("请重载 Init", Log);
            Click("AddTili");
            Click("Tili1");
            Paid(payCall, "购买失败");
            // The failure also reaches the log with the TJSDK prefix.
            Assert.Contains("TJSDK---支付失败", Log);
        }

        [Fact]
        public void Challenge_SignIn_PlayUploadAndChanceDrops()
        {
            Serve();
            SignIn();
            // Passing Show() as the message prints the screen if the wait fails.
            Assert.True(Until(() => Show().Contains("LeftChange: 3")), Show());
            Assert.Contains("Cost: 免费", Show());
            Assert.Contains("重置时间：", Show());
            Click("Refresh1"); // a paid song: ¥1, answered unpaid
            Paid("pay(1, 1元购买歌曲, 1元购买歌曲)", "Cost: 1元");
            Click("Start");
            Assert.Equal(GameMode.score, Player.main.gameMode);
            // Host.Click returns true once PauseBtn exists, so this waits up to 15 s for the run
            // to start.
            Assert.True(Until(() => Host.Click("PauseBtn"), 15000));
            Click("Cancel"); // 立即结算
            Assert.True(Until(() => Show().Contains("已经上传地表最强APP")), Show());
            // The upload uses one chance: 3 becomes 2.
            Assert.True(Until(() => Player.main.ChallengeTimes.remainTimes == 2));

            Click("Menu"); // 返回: the challenge on top, the main menu under it
            // EndsWith, because the list may begin with earlier panels.
            Assert.EndsWith("MainPanel, ScoreModePanel", Panels());
            Assert.Contains("LeftChange: 2", Show());
            Click("Refresh"); // 换一批: each card names its new song
            Host.Wait(1.5f);
            var panel = UIManager.GetPanelScript<ScoreModePanel>();
            string[] cards = { "Refresh1", "Refresh2", "Refresh3", "Free", "Refresh4" };
            Action named = () =>
            {
                for (int i = 0; i < cards.Length; i++)
                    Assert.Equal(TemplateManager.GetTemplateData<SongInfoData>().GetTemplate(panel.songs[i]).Name,
                        panel.gameObject.FindChild(cards[i]).FindChild<UnityEngine.UI.Text>("Name").text);
            };
            named();
            panel.freeSongs.Add(panel.songs[0]);
            // After the swap the names must still match their songs.
            Click("Refresh1"); // a bought song swaps with the centre card, names too
            named();
            panel.freeSongs.AddRange(new[] { panel.songs[1], panel.songs[2], panel.songs[4] });
            // A copy is taken so the refused refresh can be compared with what was shown.
            int[] shown = (int[])panel.songs.Clone();
            Click("Refresh"); // four bought: refused, the songs stay those shown
            Assert.Contains("歌曲唱完一首才可以刷新", Show());
            Assert.Equal(shown, panel.songs);
            Click("Ok");
            Click("Close");
            Assert.EndsWith("MainPanel", Panels());
        }

        [Fact]
        public void Challenge_NoneLeft_BuyingAChanceAnsweredUnpaid()
        {
            Serve();
            SignIn();
            Assert.True(Until(() => Show().Contains("LeftChange: 3")));
            // No chances left but two purchases allowed, so Start offers the purchase.
            Player.main.ChallengeTimes = new JsonTimes { remainTimes = 0, canBuyCount = 2 };
            Click("Start");
            Click("ConfirmBuy");
            Paid("pay(3, 3元购买一次机会, 3元购买一次机会)", "LeftChange: 0");
            // No buytimeid is saved because the order was not paid.
            Assert.False(PlayerPrefs.HasKey("buytimeid"));
        }

        [Fact]
        public void Service_ExpiredSignIn_ReturnsToMenu()
        {
            // A zero lifetime makes the sign-in expire at once.
            Serve().TokenLifetime = TimeSpan.Zero;
            SignIn();
            Assert.True(Until(() => Show().Contains("授权已过期")), Show());
            Click("Ok");
            // Confirming the expiry clears openId and leaves the challenge closed.
            Assert.Null(Player.main.openId);
            Assert.DoesNotContain("ScoreModePanel", Show());
        }

        [Fact]
        public void Service_OldVersion_OffersDownloadAndQuits()
        {
            // A minimum version of 99.0 is above the client's own.
            Serve().MinVersion = new Version(99, 0);
            SignIn();
            Assert.True(Until(() => Show().Contains("当前游戏版本过低")), Show());
            Click("Ok");
            Assert.Contains("[url] http://www.game-download.example", Log);
            // After the download offer the game asks to quit.
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void Service_UploadFailure_OffersRetry()
        {
            Serve();
            SignIn();
            Assert.True(Until(() => Show().Contains("LeftChange: 3")));
            Click("Start");
            Assert.True(Until(() => Host.Click("PauseBtn"), 15000));
            // The server stops before the settle, so the upload has nowhere to go.
            server.Stop();
            Click("Cancel");
            Assert.True(Until(() => Show().Contains("上传分数失败")), Show());
        }

        [Fact]
        public void Service_OfflineOrExpired_SignInAndChanceOrderAnswered()
        {
            // The service is started and stopped at once, so the field holds its port for Start
            // below.
            Serve().Stop();
            SignIn();
            Assert.True(Until(() => Show().Contains("网络连接失败")), Show());
            Click("Ok");
            server.Start(server.Port);
            Click("Shop (1)");
            Assert.True(Until(() => Show().Contains("LeftChange: 3")), Show());
            server.Stop();
            bool answered = false;
            var sdk = GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>();
            sdk.BuyChance(true, ok => answered = true);
            // The order is sent again each second while offline, yet the pay line is logged only
            // once.
            Host.Wait(2); // offline: the order is sent again each second, reported paid once
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(Log, "pay 3 积分模式次数"));
            server.Start(server.Port);
            // Once the server is back, the resent order is answered as invalid and the callback
            // runs.
            Assert.True(Until(() => answered && Show().Contains("无效订单")), Show());
            Click("Ok");
            server.TokenLifetime = TimeSpan.Zero; // answered with no data
            sdk.BuyChance(true);
            Assert.True(Until(() => Show().Contains("授权已过期")), Show());
        }

        [Fact]
        public void Service_BadSignOrUnpaidOrder_Refused()
        {
            Serve();
            SignIn();
            Assert.True(Until(() => Player.main.ChallengeTimes.remainTimes == 3));
            // The form carries sign "0", which the service rejects with 签名错误.
            var form = new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("params",
                "{\"clientVer\":\"1.0\",\"openId\":\"u1\",\"userToken\":\"tok1\",\"sign\":\"0\",\"body\":{}}") });
            var answer = new HttpClient().PostAsync("http://127.0.0.1:" + server.Port + "/v3/games/user/queryRemainTimes.action", form).Result;
            Assert.Contains("签名错误", answer.Content.ReadAsStringAsync().Result);
            Player.main.PayBackId = "order-1"; // never paid
            // The order id is sent to the service, which answers that it is invalid.
            GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>().SendPayId();
            Assert.True(Until(() => Show().Contains("无效订单")), Show());
        }
    }
}
