// Shop, skins, ads, payment channels (issue 7) and the challenge mode against the game-service
// stand-in (issue 9).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SdkTests : GameTest, IDisposable
    {
        readonly StringWriter log = new StringWriter();
        readonly TextWriter stdout = Console.Out;
        GameService server;

        public SdkTests() { Console.SetOut(TextWriter.Synchronized(log)); }

        public new void Dispose()
        {
            Console.SetOut(stdout);
            if (server != null) server.Stop();
            Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", null);
            base.Dispose();
        }

        string Log => log.ToString();

        /// <summary>Steps frames in real time until cond holds: the service answers on another thread.</summary>
        bool Until(Func<bool> cond, int ms = 8000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!cond())
            {
                if (DateTime.Now > end) return false;
                Host.Step();
                Thread.Sleep(5);
            }
            return true;
        }

        GameService Serve()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            server = new GameService();
            server.Start(port);
            Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", "api.game-service.example=127.0.0.1:" + port);
            return server;
        }

        void Menu()
        {
            Start();
            Click("StartBtn");
        }

        /// <summary>From the menu: partner app installed, signed in; waits for the answer to be handled.</summary>
        void SignIn()
        {
            Menu();
            Host.Java("com.tjtools.Tools", "isPackageAvilible", "true");
            Click("Shop (1)");
            Assert.Contains("MainActivity.Init()", Log);
            Host.Login("u1", "tok1");
        }

        [Fact]
        public void ShopPacks_AnsweredUnpaid_ChangeNothing()
        {
            Menu();
            Click("AddTili");
            Click("Tili1");
            Host.Step(2);
            Assert.Contains("pay(2, 体力5格, 5格体力)", Log);
            Assert.Contains("购买失败", Show());
            Click("Ok");
            Click("Tili3");
            Host.Step(2);
            Assert.Contains("购买失败", Show());
            Assert.False(Player.main.TiliFree());
            Click("Ok");
            Click("Coin3");
            Host.Step(2);
            Assert.Contains("pay(20, 2600金币, 购买金币)", Log);
            Assert.DoesNotContain("SystemPromopt", Show()); // the coin packs' callback shows nothing when unpaid
            Assert.Equal(5, Player.main.TiliCount);
            Assert.Equal(0, Player.main.Coin);
        }

        [Fact]
        public void FreeCoinsAndStaminaByAd_FiveTimesADay_BackAfter24Hours()
        {
            Menu();
            Click("AddCoin");
            for (int i = 0; i < 5; i++) { Click("CoinFree"); Click("Ok"); Click("TiliFree"); Click("Ok"); }
            Assert.Equal(150, Player.main.Coin);
            Assert.Equal(15, Player.main.TiliCount);
            Click("CoinFree");
            Assert.Contains("今日次数已经用尽", Show());
            Click("Ok");
            Assert.Equal(150, Player.main.Coin);

            PlayerPrefs.SetString("dailyFreeCoinStartTime", DateTime.Now.AddHours(-24).Ticks.ToString());
            Click("Close");
            Click("AddCoin");
            Click("CoinFree");
            Assert.Contains("30金币购买成功", Show());
            Assert.Equal(180, Player.main.Coin);
            Click("Ok");
            Click("TiliFree");
            Assert.Contains("今日次数已经用尽", Show()); // stamina's day has not passed
        }

        [Fact]
        public void ShopTabs_Slide()
        {
            Menu();
            Click("AddTili");
            var shop = GameObject.Find("ShopPanel").transform;
            Host.Wait(1);
            Assert.Equal(shop.Find("SongRootOpen").position, shop.Find("SongRoot").position);
            Click("MovieBtn1");
            Host.Wait(1);
            Assert.Equal(shop.Find("MovieRootOpen").position, shop.Find("MovieRoot").position);
            Assert.Equal(shop.Find("SongRootClose").position, shop.Find("SongRoot").position);
        }

        [Fact]
        public void Skins_UnlockForPriceOrOfferShop_WornOneRuns()
        {
            Menu();
            Click("AddCoin");
            Click("SkinBtn1");
            Assert.Contains("SkinName: 经典皮肤", Show());
            Click("2"); // the third skin moves to the middle
            Assert.Contains("SkinName: 简约休闲", Show());
            Click("UnLock");
            Assert.Contains("金币不够是否充值？", Show());
            Click("Ok");
            Assert.Contains("ShopPanel", Show());
            Click("Close");

            Click("WatchAd");
            Assert.Equal(10, Player.main.Coin);
            Click("Ok");
            Player.main.Coin = 1000;
            Click("UnLock");
            Assert.Contains("是否花费300金币解锁该皮肤", Show());
            Click("Ok");
            Assert.Equal(700, Player.main.Coin);
            Assert.Contains(3, Player.main.ownedSkin);
            Click("Use");
            Assert.Equal(3, Player.main.UsedSkin);
            foreach (var cell in GameObject.Find("Content").transform)
            {
                var fm = ((Transform)cell).GetComponentInChildren<FrameMovie>();
                if (fm != null) Assert.Equal(((Transform)cell).name == "2" ? AniState.run : AniState.stand, fm.AniState);
            }
        }

        [Theory]
        [InlineData("HuaweiPay", "pay(2, 体力5格, 5格体力)")]
        [InlineData("X7Pay", "pay(2, 体力5格, 5格体力)")]
        [InlineData("QihooPay", "pay(200, 体力5格, 5格体力)")]
        [InlineData("DownjoyPay", "pay(2)")]
        [InlineData("IapPay", "pay(2, 体力5格, 5格体力)")]
        [InlineData("JinliPay", "pay(2, 体力5格, 5格体力)")]
        [InlineData("MeizuPay", "pay(2, 体力5格, 5格体力)")]
        [InlineData("MiguPay", "pay(2, 2)")]
        [InlineData("NubiaPay", "pay(2, 体力5格, 5格体力)")]
        [InlineData("OppoPay", "pay(200, 体力5格, 5格体力)")]
        [InlineData("SamsungPay", "pay(2, 体力5格)")]
        [InlineData("UCPay", "pay(2, 体力5格, 5格体力)")]
        [InlineData("VivoPay", "pay(2.00, 体力5格, 5格体力)")]
        [InlineData("XiaomiPay", "pay(2)")]
        [InlineData("YYBPay", "pay(20, 体力5格, 5格体力)")]
        [InlineData("M4399Pay", "pay(2, 体力5格)")]
        public void PayChannel_NamedBySetting_InitPayAndResult(string channel, string payCall)
        {
            Start();
            PlayerPrefs.SetString("PayChannel", channel);
            Menu(); // started again: the setting now names the channel
            Assert.Contains("支付渠道 " + channel, Log);
            Assert.DoesNotContain("请重载 Init", Log);
            Click("AddTili");
            Click("Tili1");
            Host.Step(2);
            Assert.Contains(payCall, Log);
            Assert.Contains("TJSDK---支付失败", Log);
            Assert.Contains("购买失败", Show());
        }

        [Fact]
        public void Challenge_PartnerAppMissing_OffersDownload()
        {
            Menu();
            Click("Shop (1)");
            Assert.Contains("您没有安装《地表最强》app", Show());
            Click("Ok");
            Assert.Contains("[url] http://www.partner-download.example", Log);
        }

        [Fact]
        public void Challenge_SignIn_PlayUploadAndChanceDrops()
        {
            Serve();
            SignIn();
            Assert.True(Until(() => Show().Contains("LeftChange: 3")), Show());
            string s = Show();
            Assert.Contains("ScoreModePanel", s);
            Assert.Contains("Cost: 免费", s);
            Assert.Contains("重置时间：", s);

            Click("Refresh1"); // a paid song: ¥1, answered unpaid
            Host.Step(2);
            Assert.Contains("pay(1, 1元购买歌曲, 1元购买歌曲)", Log);
            Assert.Contains("Cost: 1元", Show());

            Click("Start");
            Assert.Equal(GameMode.score, Player.main.gameMode);
            Assert.True(Until(() => Host.Click("PauseBtn"), 15000), Show());
            Click("Cancel"); // 立即结算
            Assert.True(Until(() => Show().Contains("已经上传地表最强APP")), Show());
            Assert.True(Until(() => Player.main.ChallengeTimes.remainTimes == 2), Log);
        }

        [Fact]
        public void Challenge_NoneLeft_BuyingAChanceAnsweredUnpaid()
        {
            Serve();
            SignIn();
            Assert.True(Until(() => Show().Contains("LeftChange: 3")));
            Player.main.ChallengeTimes = new JsonTimes { remainTimes = 0, canBuyCount = 2 };
            Click("Start");
            Click("ConfirmBuy");
            Host.Step(2);
            Assert.Contains("pay(3, 3元购买一次机会, 3元购买一次机会)", Log);
            Assert.False(PlayerPrefs.HasKey("buytimeid"));
            Assert.Equal(0, Player.main.ChallengeTimes.remainTimes);
        }

        [Fact]
        public void Service_ExpiredSignIn_ReturnsToMenu()
        {
            Serve().TokenLifetime = TimeSpan.Zero;
            SignIn();
            Assert.True(Until(() => Show().Contains("授权已过期")), Show());
            Click("Ok");
            Assert.Null(Player.main.openId);
            Assert.DoesNotContain("ScoreModePanel", Show());
        }

        [Fact]
        public void Service_OldVersion_OffersDownloadAndQuits()
        {
            Serve().MinVersion = new Version(99, 0);
            SignIn();
            Assert.True(Until(() => Show().Contains("当前游戏版本过低")), Show());
            Click("Ok");
            Assert.True(Log.Contains("[url] http://www.game-download.example"), Log);
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void Service_UploadFailure_OffersRetry()
        {
            Serve();
            SignIn();
            Assert.True(Until(() => Show().Contains("LeftChange: 3")));
            Click("Start");
            Assert.True(Until(() => Host.Click("PauseBtn"), 15000), Show());
            server.Stop();
            Click("Cancel");
            Assert.True(Until(() => Show().Contains("上传分数失败")), Show());
        }

        [Fact]
        public void Service_BadSignOrUnpaidOrder_Refused()
        {
            Serve();
            SignIn();
            Assert.True(Until(() => Player.main.ChallengeTimes.remainTimes == 3));
            var form = new System.Net.Http.FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>(
                "params", "{\"clientVer\":\"1.0\",\"openId\":\"u1\",\"userToken\":\"tok1\",\"sign\":\"0\",\"body\":{}}") });
            var answer = new System.Net.Http.HttpClient().PostAsync("http://127.0.0.1:" + server.Port + "/v3/games/user/queryRemainTimes.action", form).Result;
            Assert.Contains("签名错误", answer.Content.ReadAsStringAsync().Result);
            Player.main.PayBackId = "order-1"; // never paid
            GameObject.Find("LanriTraSDK").GetComponent<LanriTraSDK>().SendPayId();
            Assert.True(Until(() => Show().Contains("无效订单")), Show());
        }
    }
}
