// The UI framework the panels stand on: panels, prompts, timers, delegates, templates, lists.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class FrameworkTests : GameTest
    {
        /// <summary>
        /// Counts the active copies of a panel that hang directly under UIRoot. The tests use it to
        /// prove that opening or reopening a panel never leaves two copies.
        /// </summary>
        static int Count(string name) =>
            Engine.AllActive<Transform>().Count(t => t.name == name && t.parent != null && t.parent.name == "UIRoot");

        [Fact]
        public void OpeningAnOpenPanelOpensItAgainWithoutDoubling()
        {
            Start();
            var first = UIManager.CreatePanel<SystemPromopt>(true, "t", "one", null, null, "", "", true);
            // The second call, for a panel that is already open, returns the same component and
            // puts the new text on it. It does not build a second copy.
            var again = UIManager.CreatePanel<SystemPromopt>(true, "t", "two", null, null, "", "", true);
            Host.Step();
            Assert.Same(first, again);
            Assert.Equal(1, Count("SystemPromopt"));
            Assert.Contains("text Text: two", Show());
            Assert.True(UIManager.HasPanel<SystemPromopt>());
        }

        [Fact]
        public void HiddenPanelIsGoneAndCreatedAfreshWithItsInit()
        {
            Start();
            SystemPromopt.ShowTip("a", "first");
            var first = UIManager.GetPanelScript<SystemPromopt>();
            // After HideSelf the panel no longer exists for the manager: GetPanelScript gives null
            // and HasPanel gives false. The next ShowTip must then build a new instance.
            first.HideSelf();
            Assert.Null(UIManager.GetPanelScript<SystemPromopt>());
            Assert.False(UIManager.HasPanel<SystemPromopt>());
            SystemPromopt.ShowTip("b", "second");
            Host.Step();
            Assert.NotSame(first, UIManager.GetPanelScript<SystemPromopt>());
            Assert.Equal(1, Count("SystemPromopt"));
            Assert.Contains("text Text: second", Show());
        }

        [Fact]
        public void PromptOkAndCancelHideItAndRunTheirAction()
        {
            Start();
            var said = new List<string>();
            // The cancel label is passed empty, yet the checks below expect 取消 to be shown.
            SystemPromopt.Show("提示", "是否继续", () => said.Add("ok"), () => said.Add("cancel"), "继续游戏", "");
            Host.Step();
            string shown = Show();
            Assert.Contains("text Title: 提示", shown);
            Assert.Contains("继续游戏", shown);
            Assert.Contains("取消", shown);
            // Cancel runs only the cancel action and closes the prompt, so "ok" is never recorded.
            Click("Cancel");
            Assert.Equal(new[] { "cancel" }, said);
            Assert.DoesNotContain("SystemPromopt", Show());

            // The ok action may open another prompt: it shows, since the first is closed before.
            SystemPromopt.Show("提示", "again", () => SystemPromopt.ShowTip("提示", "next"));
            Host.Step();
            Click("Ok");
            Assert.Contains("text Text: next", Show());
        }

        [Fact]
        public void TipHasOneButton()
        {
            Start();
            bool ok = false;
            SystemPromopt.ShowTip("提示", "今日次数已经用尽", () => ok = true);
            Host.Step();
            // Picks out the one line of Show's output that lists buttons. This way "Cancel"
            // appearing elsewhere in the text can't satisfy the check.
            string buttons = Show().Split('\n').First(l => l.StartsWith("buttons:"));
            Assert.Contains("Ok", buttons);
            Assert.DoesNotContain("Cancel", buttons);
            Click("Ok");
            Assert.True(ok);
        }

        [Fact]
        public void RebindingAButtonReplacesTheListener()
        {
            Start();
            SystemPromopt.ShowTip("提示", "x");
            var panel = UIManager.GetPanelScript<SystemPromopt>();
            int clicks = 0;
            panel.BindButton("Ok", () => clicks++);
            panel.BindButton("Ok", () => clicks++);
            // The Ok button is bound three times, twice by name and once by its Button. If
            // listeners piled up, one click would give 1 + 1 + 10 = 12. The expected 10 shows that
            // each bind replaces the last.
            panel.BindButton(panel.gameObject.FindChild<Button>("Ok"), () => clicks += 10);
            Host.Step();
            Click("Ok");
            Assert.Equal(10, clicks);
        }

        [Fact]
        public void TimersRunInScaledTimeAndAreReplacedOrClearedByName()
        {
            Start();
            var fired = new List<string>();
            TimerManager.AddDelayTimer("once", 1f, a => fired.Add("once:" + a[0]), 7);
            TimerManager.AddTimerRepeat("tick", 0.5f, a => fired.Add("tick"));
            // After 0.9 s the 0.5 s repeat has fired once, at 0.5. The 1 s delay has not fired
            // yet.
            Host.Wait(0.9f);
            Assert.Equal(new[] { "tick" }, fired);
            // With timeScale 0, two seconds of frames add no scaled time, so nothing fires.
            Time.timeScale = 0;
            Host.Wait(2f);
            Assert.Single(fired);
            Time.timeScale = 1;
            // Another 0.2 s takes scaled time to 1.1 s. The delay fires with its argument 7, and
            // the repeat fires again at 1.0. The sort keeps same-frame order out of the check.
            Host.Wait(0.2f);
            Assert.Equal(new[] { "once:7", "tick", "tick" }, fired.OrderBy(f => f));
            // Without this, tick would keep firing during the 0.5 s wait below and break the final
            // check.
            TimerManager.Destroy("tick");

            fired.Clear();
            for (int i = 0; i < 3; i++)
            {
                // Each lambda captures its own copy. The for variable itself is shared, so without
                // the copy every lambda would read 3.
                int n = i;
                TimerManager.AddDelayTimer("waitRefresh" + i, 0.1f, a => fired.Add("refresh" + n));
            }
            TimerManager.AddDelayTimer("other", 0.1f, a => fired.Add("old"));
            // Adding a second timer named "other" replaces the first, so "old" never fires.
            TimerManager.AddDelayTimer("other", 0.1f, a => fired.Add("other"));
            // All three "waitRefresh" timers go by their shared prefix. In the end only "other"
            // fires.
            TimerManager.ClearTimerWithPrefix("waitRefresh");
            Host.Wait(0.5f);
            Assert.Equal(new[] { "other" }, fired);
        }

        [Fact]
        public void TimersDieWithTheWorld()
        {
            Start();
            bool fired = false;
            TimerManager.AddDelayTimer("old", 0.5f, a => fired = true);
            // The second Start builds a new host. The timer added before it never fires, while
            // timers added afterwards do.
            Start();
            Host.Wait(1f);
            Assert.False(fired);
            TimerManager.AddDelayTimer("new", 0.1f, a => fired = true);
            Host.Wait(0.3f);
            Assert.True(fired);
        }

        [Fact]
        public void UserDelegateCallsEachCallbackOnceWithItsArgs()
        {
            var d = new UserDelegate();
            var got = new List<string>();
            UserDelegate.OnCallBack a = args => got.Add("a" + args[0] + args[1]);
            UserDelegate.OnCallBack b = args => got.Add("b" + args.Length);
            d.AppendCalls(a);
            // Appending the same callback twice still calls it once, so "a3True" appears a single
            // time. After RemoveCalls only b runs, and with no arguments it records b0.
            d.AppendCalls(a);
            d.AppendCalls(b);
            d.Call(3, true);
            d.RemoveCalls(a);
            d.Call();
            Assert.Equal(new[] { "a3True", "b2", "b0" }, got);
        }

        [Fact]
        public void TemplatesAndLookups()
        {
            Start();
            var skins = TemplateManager.GetTemplateData<SkinInfoData>();
            Assert.Equal(17, skins.data.Length);
            Assert.Equal("都市达人", skins.GetTemplate(2).Name);
            Assert.Null(skins.GetTemplate(99));
            // 3725 s is 1 h 2 min 5 s, giving 01:02:05. Without the hour field the minutes run on
            // to 62, giving 62:05.
            Assert.Equal("01:02:05", UtilTools.TimeFormat(3725));
            Assert.Equal("62:05", UtilTools.TimeFormatWithoutHour(3725));
            Assert.Equal(-1, "x".IntParse(-1));
            var lrc = new DictionaryEx<float, string>();
            lrc.Add(2f, "b");
            lrc[1f] = "a";
            lrc[2f] = "c";
            // mList keeps keys in the order they were first added. 2f came in first through Add,
            // and setting it again later does not move it behind 1f.
            Assert.Equal(new[] { 2f, 1f }, lrc.mList);
        }

        [Fact]
        public void CarouselCentresTheClickedCellAndStopsAtTheEnd()
        {
            ToMenu();
            Click("AddCoin");
            Click("SkinBtn1");
            // These clicks use Host.Click directly rather than Click, so a cell name with nothing
            // to click doesn't fail the test. Only the final five children are checked.
            for (int i = 2; i <= 18; i += 2) Host.Click(i.ToString());
            var content = GameObject.Find("Content").transform;
            Assert.Equal(5, content.childCount);
            Assert.Equal(new[] { "14", "15", "16", "Cell19", "Cell20" },
                Enumerable.Range(0, 5).Select(i => content.GetChild(i).name));
            Assert.Contains("SkinName: 摩羯座", Show());
            Click("14");
            // Clicking cell 14 brings it to index 2, the middle of the five children, and its skin
            // name is then shown.
            Assert.Equal("14", content.GetChild(2).name);
            Assert.Contains("SkinName: 黄金甲", Show());
        }

        [Fact]
        public void ResourcesLoadOnTheNextFrameAndAMissingOneIsNotCalledBack()
        {
            Start();
            object got = null;
            bool missing = false;
            ResourceManager.LoadRes("UI/SystemPromopt", a => got = a[0]);
            ResourceManager.LoadGameObject("UI/NoSuchPanel", g => missing = true);
            // Loading finishes on a later frame, so right after LoadRes the callback has not run
            // yet.
            Assert.Null(got);
            Host.Step();
            Assert.IsAssignableFrom<GameObject>(got);
            // After the frame the callback has received the GameObject in a[0]. The missing
            // panel's callback has never been called.
            Assert.False(missing);
        }
    }
}
