// Stand-in for iTween (the tweening library): Hash and AudioTo, run on the frame loop in scaled time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
    class Fade { public GameObject go; public AudioSource source; public float to, time, delay, elapsed, from; public bool started; }
    static readonly List<Fade> fades = new List<Fade>();

    static iTween()
    {
        Engine.FrameHooks += Update;
        Engine.ResetHooks += () => fades.Clear();
    }

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
        return h;
    }

    /// <summary>Fades the target's AudioSource volume to args["volume"] over args["time"] (default 1 s)
    /// after args["delay"], with iTween's default ease (easeOutExpo).</summary>
    public static void AudioTo(GameObject target, Hashtable args)
    {
        var source = args["audiosource"] as AudioSource ?? target.GetComponent<AudioSource>();
        if (source == null) { Debug.LogError("iTween Error: AudioTo requires an AudioSource."); return; }
        fades.Add(new Fade
        {
            go = target, source = source,
            to = args.ContainsKey("volume") ? Convert.ToSingle(args["volume"]) : source.volume,
            time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f,
            delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f,
        });
    }

    static void Update()
    {
        foreach (var f in fades.ToArray())
        {
            if (f.go == null || f.source == null) { fades.Remove(f); continue; }
            f.elapsed += Time.deltaTime;
            if (!f.started)
            {
                if (f.elapsed < f.delay) continue;
                // As iTween: on start an older tween of the same kind on that object is dropped.
                fades.RemoveAll(o => o != f && o.go == f.go && o.started);
                f.started = true; f.from = f.source.volume; f.elapsed -= f.delay;
            }
            if (f.elapsed >= f.time) { f.source.volume = f.to; fades.Remove(f); }
            else f.source.volume = f.from + (f.to - f.from) * (1 - Mathf.Pow(2, -10 * f.elapsed / f.time));
        }
    }
}
