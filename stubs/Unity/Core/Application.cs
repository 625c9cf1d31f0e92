// Stand-in for Unity's Application and Screen (an Android phone, 1280x720), with their enums.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public static class Application
    {
        public static string persistentDataPath { get; private set; }
        /// <summary>
        /// Fixed at 1.0 here; Unity returns the version set in the project's player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        internal static void Reset(string path)
        {
            persistentDataPath = Path.GetFullPath(path ?? Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? "PlayerData");
            Directory.CreateDirectory(persistentDataPath);
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
        /// <summary>
        /// Only prints the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("[url] " + url); }
        public static void Quit()
        {
            Console.Out.WriteLine("[quit]");
            Engine.QuitRequested = true;
            foreach (var c in Engine.comps.ToArray()) if (!c.destroyed && c.awoken) Engine.Call(c, "OnApplicationQuit");
        }
        public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
    public static class SleepTimeout
    {
        public const int NeverSleep = -1, SystemSetting = -2;
    }
}
