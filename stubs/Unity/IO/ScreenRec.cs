// Stand-in for ScreenRec, the screen-recording plugin (a device): keeps its state and, on stop, leaves a
// placeholder video file so the last video's path exists.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class ScreenRec
{
    static ScreenRec _instance;
    static ScreenRec() { Engine.ResetHooks += () => _instance = null; }

    public static ScreenRec instance { get { return _instance ?? (_instance = new ScreenRec()); } }

    /// <summary>The input level the recorder hears (the microphone's).</summary>
    public float volume { get { return Microphone.Level; } }
    /// <summary>Stand-in only: the device's state.</summary>
    public bool recording, paused;

    static string VideoDir { get { return Path.Combine(Application.persistentDataPath, "Videos"); } }

    public void StartRecoder() { recording = true; paused = false; Console.WriteLine("[rec] start"); }
    public void PauseRecoder() { if (recording) paused = true; Console.WriteLine("[rec] pause"); }
    public void ResumeRecoder() { paused = false; Console.WriteLine("[rec] resume"); }

    public void StopRecoder()
    {
        if (!recording) { Console.WriteLine("[rec] stop (not recording)"); return; }
        recording = paused = false;
        Directory.CreateDirectory(VideoDir);
        string path = Path.Combine(VideoDir, DateTime.Now.Ticks + ".mp4");
        File.WriteAllText(path, "placeholder video\n");
        Console.WriteLine("[rec] stop " + path);
    }

    public string GetLastLocalVideoPath()
    {
        if (!Directory.Exists(VideoDir)) return "";
        return Directory.GetFiles(VideoDir, "*.mp4").OrderBy(f => f, StringComparer.Ordinal).LastOrDefault() ?? "";
    }

    public void ShowLocalVideos()
    {
        int n = Directory.Exists(VideoDir) ? Directory.GetFiles(VideoDir, "*.mp4").Length : 0;
        Console.WriteLine("[rec] local videos: " + n);
    }

    public void ShowLastVideos() { Console.WriteLine("[rec] play " + GetLastLocalVideoPath()); }
    public void ShowShare() { Console.WriteLine("[rec] share " + GetLastLocalVideoPath()); }
}
