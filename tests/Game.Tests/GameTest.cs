// Shared start for the tests: each test plays a fresh game from the start through the host.
using System;
using System.IO;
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

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
