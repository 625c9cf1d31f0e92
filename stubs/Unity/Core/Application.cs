// Stand-in for Unity's Application and Screen (an Android phone, 1280x720), with their enums.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public static class Application
    {
        public static string persistentDataPath { get; private set; }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }
        public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "Cache"); } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string identifier { get { return "com.example.game"; } }
        public static int targetFrameRate { get; set; }
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        internal static void Reset(string path)
        {
            persistentDataPath = Path.GetFullPath(path ?? Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? "PlayerData");
            Directory.CreateDirectory(persistentDataPath);
            targetFrameRate = -1;
            runInBackground = false;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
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
