// The start of the game: plays the engine's part (loads scene 0, steps frames at 30 fps) and turns typed
// commands into a player's input. It makes no payment succeed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        /// <summary>
        /// Each step advances the engine by a fixed 1/30 s, whereas Unity's frame time follows the
        /// real time each frame took.
        /// </summary>
        public const float FrameTime = 1f / 30;

        public GameHost(string dataDir = null)
        {
            Engine.Boot(dataDir);
            Step();
        }

        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                // The network answers within a frame, as on a device whose frames take real time.
                for (int w = 0; WWW.InFlight > 0 && w < 500; w++) System.Threading.Thread.Sleep(10);
                Engine.Step(FrameTime);
            }
        }

        public void Wait(float seconds) => Step(Math.Max(1, (int)Math.Round(seconds / FrameTime)));

        /// <summary>The topmost active object of that name carrying T (last in hierarchy order).</summary>
        static T Find<T>(string name) where T : Component =>
            Engine.AllActive<T>().LastOrDefault(c => c.gameObject.name == name);

        public bool Click(string name)
        {
            bool done;
            if (Find<Button>(name) is Button button) done = button.Click();
            else if (Find<tk2dUIItem>(name) is tk2dUIItem item) done = item.Click();
            else
            {
                GUI.PendingClick = name;
                Step();
                done = GUI.PendingClick == null;
                GUI.PendingClick = null;
            }
            if (!done) Console.WriteLine("[host] nothing to click: " + name);
            Step();
            return done;
        }

        public bool Slide(string name, float value)
        {
            var slider = Find<Slider>(name);
            if (slider == null) { Console.WriteLine("[host] no slider: " + name); return false; }
            slider.value = value;
            Step();
            return true;
        }

        public bool Type(string name, string text)
        {
            var field = Find<InputField>(name);
            if (field == null) { Console.WriteLine("[host] no input field: " + name); return false; }
            field.text = text;
            field.onEndEdit.Invoke(text);
            Step();
            return true;
        }

        public void Mic(float level) => Microphone.SetLevel(level);

        /// <summary>The partner app's sign-in answering the game.</summary>
        public void Login(string openId, string token)
        {
            var sdk = GameObject.Find("LanriTraSDK");
            if (sdk == null) { Console.WriteLine("[host] no LanriTraSDK in this scene"); return; }
            sdk.SendMessage("OnLoginResult", openId + ";" + token);
            Step();
        }

        public void Java(string cls, string method, string value) => AndroidJava.SetAnswer(cls, method, value);

        public void Scene(string nameOrIndex)
        {
            if (int.TryParse(nameOrIndex, out int index)) UnityEngine.SceneManagement.SceneManager.LoadScene(index);
            else UnityEngine.SceneManagement.SceneManager.LoadScene(nameOrIndex);
            Step(2);
        }

        /// <summary>What a player sees: the open panels, the texts and the buttons.</summary>
        public string Show()
        {
            var sb = new StringBuilder();
            var panels = Engine.AllActive<PanelLogic>().Select(p => p.gameObject.name);
            sb.AppendLine("panels: " + string.Join(", ", panels));
            var texts = Engine.AllActive<Text>().Where(t => t.color.a > 0).Select(t => (t.gameObject.name, t.text)) // a clear text is not seen
                .Concat(Engine.AllActive<TextMesh>().Select(t => (t.gameObject.name, t.text)))
                .Concat(Engine.AllActive<tk2dTextMesh>().Select(t => (t.gameObject.name, t.text)));
            foreach (var (name, text) in texts)
                if (!string.IsNullOrEmpty(text)) sb.AppendLine("text " + name + ": " + text.Replace("\n", "\\n"));
            var buttons = Engine.AllActive<Button>().Where(b => b.interactable).Select(b => b.gameObject.name)
                .Concat(Engine.AllActive<tk2dUIItem>().Select(b => b.gameObject.name))
                .Concat(GUI.Drawn);
            sb.AppendLine("buttons: " + string.Join(", ", buttons));
            foreach (var s in Engine.AllActive<Slider>())
                sb.AppendLine("slider " + s.gameObject.name + ": " + s.value.ToString("0.##", CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        static List<string> Split(string line)
        {
            // Words, with "quoted words" kept together (button names hold spaces).
            var parts = new List<string>();
            var cur = new StringBuilder();
            bool quoted = false;
            foreach (char c in line)
            {
                if (c == '"') { quoted = !quoted; continue; }
                if (c == ' ' && !quoted) { if (cur.Length > 0) { parts.Add(cur.ToString()); cur.Clear(); } continue; }
                cur.Append(c);
            }
            if (cur.Length > 0) parts.Add(cur.ToString());
            return parts;
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Runs one command line; false for quit.</summary>
        public bool Execute(string line)
        {
            var p = Split(line.Trim());
            if (p.Count == 0 || p[0].StartsWith("#")) return true;
            string rest = string.Join(" ", p.Skip(1));
            switch (p[0])
            {
                case "click": Click(rest); break;
                case "slide": Slide(string.Join(" ", p.Skip(1).Take(p.Count - 2)), F(p[p.Count - 1])); break;
                case "type": Type(p[1], string.Join(" ", p.Skip(2))); break;
                case "wait": Wait(F(p[1])); break;
                case "mic": Mic(F(p[1])); break;
                case "login": Login(p[1], p[2]); break;
                case "java": Java(p[1], p[2], p.Count > 3 ? p[3] : ""); break;
                case "scene": Scene(rest); break;
                case "show": Console.Write(Show()); break;
                case "quit": return false;
                default: Console.WriteLine("[host] unknown command: " + line); break;
            }
            return !Engine.QuitRequested;
        }
    }
}
