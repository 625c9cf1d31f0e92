// Shared start for the tests: each test plays a fresh game from the start through the host.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServer;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        protected GameHost Host;

        protected GameHost Start()
        {
            Host = new GameHost(DataDir);
            return Host;
        }

        /// <summary>Clicks, failing the test when nothing of that name can be clicked.</summary>
        protected void Click(string name) => Assert.True(Host.Click(name), "nothing to click: " + name);

        protected string Show() => Host.Show();

        /// <summary>A fresh start, on to the main menu.</summary>
        protected void ToMenu()
        {
            Start();
            Click("StartBtn");
        }

        /// <summary>A fresh start, on to an album's songs; record switches recording on in the menu first.</summary>
        protected void ToSongs(int album, bool record = false)
        {
            ToMenu();
            if (record) Click("RecOff");
            Click("Start");
            Click("Album" + album);
        }

        /// <summary>Steps frames (at 30 a second) until done holds or the seconds are up; says whether it holds.</summary>
        protected bool WaitFor(Func<bool> done, float seconds)
        {
            for (int i = 0; i < seconds * 30 && !done(); i++) Host.Step();
            return done();
        }

        /// <summary>What play prints (the game's log, sounds and stand-in calls).</summary>
        protected static string Printed(Action play)
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try { play(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>Starts the game-service stand-in on a free loopback port and sends the game's requests for host to it.</summary>
        protected static GameService StartService(string host)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var service = new GameService();
            service.Start(port);
            Environment.SetEnvironmentVariable("UNITY_WWW_HOSTS", host + "=127.0.0.1:" + port);
            return service;
        }

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
