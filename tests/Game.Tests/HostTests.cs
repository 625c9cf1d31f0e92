// The start: it runs typed commands one per line and prints what `show` sees.
using System.IO;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each typed line goes through Host.Execute, which returns true to keep reading; only "quit"
    /// returns false here.
    /// </summary>
    public class HostTests : GameTest
    {
        [Fact]
        public void CommandLinesDriveTheGameAndShowPrintsIt()
        {
            // The asserts below read the text that Printed returns for the whole block, so `show`
            // is checked by its printed lines rather than by querying objects.
            string text = Printed(() =>
            {
                Start();
                Assert.True(Host.Execute("click StartBtn"));
                Assert.True(Host.Execute("click \"Shop (1)\"")); // a quoted name with a space
                Assert.True(Host.Execute("# a comment"));
                Assert.True(Host.Execute("show"));
                Assert.False(Host.Execute("quit"));
            });
            // StartBtn leads to MainPanel, and the quoted "Shop (1)" adds SystemPromopt, so the
            // name with a space reached its button.
            Assert.Contains("panels: MainPanel, SystemPromopt", text);
            Assert.Contains("text TiliText: 5/5", text);
            Assert.DoesNotContain("nothing to click", text);
        }

        [Fact]
        public void AListenersExceptionIsLoggedAndTheNextCommandRuns()
        {
            Directory.CreateDirectory(DataDir);
            // The saved prefs give lastMovieImage the value "missing", so InfoPanel is sent to a
            // picture file that does not exist.
            File.WriteAllText(Path.Combine(DataDir, "PlayerPrefs.txt"), "s\tlastMovieImage\tmissing\n");
            string text = Printed(() =>
            {
                Start();
                Assert.True(Host.Execute("click StartBtn"));
                Assert.True(Host.Execute("click Info")); // its picture is not there: InfoPanel throws
                Assert.True(Host.Execute("click Close"));
            });
            // The exception is printed with an [error] prefix instead of stopping the block, and
            // the following Close still runs.
            Assert.Contains("[error] System.IO.FileNotFoundException", text);
            Assert.DoesNotContain("InfoPanel", Show());
        }
    }
}
