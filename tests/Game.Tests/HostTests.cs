// The start (issue 2): it runs typed commands one per line and prints what `show` sees.
using System;
using System.IO;
using Xunit;

namespace Game.Tests
{
    public class HostTests : GameTest
    {
        [Fact]
        public void CommandLinesDriveTheGameAndShowPrintsIt()
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                Start();
                Assert.True(Host.Execute("click StartBtn"));
                Assert.True(Host.Execute("click \"Shop (1)\"")); // a quoted name with a space
                Assert.True(Host.Execute("# a comment"));
                Assert.True(Host.Execute("show"));
                Assert.False(Host.Execute("quit"));
            }
            finally { Console.SetOut(stdout); }
            string text = output.ToString();
            Assert.Contains("panels: MainPanel, SystemPromopt", text);
            Assert.Contains("text TiliText: 5/5", text);
            Assert.DoesNotContain("nothing to click", text);
        }

        [Fact]
        public void AListenersExceptionIsLoggedAndTheNextCommandRuns()
        {
            Directory.CreateDirectory(DataDir);
            File.WriteAllText(Path.Combine(DataDir, "PlayerPrefs.txt"), "s\tlastMovieImage\tmissing\n");
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                Start();
                Assert.True(Host.Execute("click StartBtn"));
                Assert.True(Host.Execute("click Info")); // its picture is not there: InfoPanel throws
                Assert.True(Host.Execute("click Close"));
            }
            finally { Console.SetOut(stdout); }
            Assert.Contains("[error] System.IO.FileNotFoundException", output.ToString());
            Assert.DoesNotContain("InfoPanel", Show());
        }
    }
}
