/*
 * Runs named one-shot and repeating timers from the TimerManager singleton's Update on scaled
 * time, so a timeScale of 0 pauses them. Each frame works on a snapshot of the table, letting
 * handlers add, replace or remove timers while it runs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>按名字管理的计时器, 走缩放时间(Time.deltaTime); 同名计时器被替换</summary>
public class TimerManager : MonoSingleton<TimerManager>
{
    public delegate void TimerManagerHandler(params object[] args);

    private class Timer
    {
        public float interval, left;
        public bool repeat;
        public TimerManagerHandler handler;
        public object[] args;
    }

    private Dictionary<string, Timer> timers = new Dictionary<string, Timer>();

    public static void AddDelayTimer(string name, float delay, TimerManagerHandler handler, params object[] args)
    {
        Add(name, delay, false, handler, args);
    }

    public static void AddTimerRepeat(string name, float interval, TimerManagerHandler handler, params object[] args)
    {
        Add(name, interval, true, handler, args);
    }

    private static void Add(string name, float time, bool repeat, TimerManagerHandler handler, object[] args)
    {
        // A timer with an existing name is replaced, restarting its countdown.
        Instance.timers[name] = new Timer { interval = time, left = time, repeat = repeat, handler = handler, args = args };
    }

    public static void Destroy(string name)
    {
        if (IsValidate)
            Instance.timers.Remove(name);
    }

    public static void ClearTimerWithPrefix(string prefix)
    {
        if (!IsValidate)
            return;
        foreach (string name in new List<string>(Instance.timers.Keys))
            if (name.StartsWith(prefix))
                Instance.timers.Remove(name);
    }

    private void Update()
    {
        foreach (KeyValuePair<string, Timer> pair in new List<KeyValuePair<string, Timer>>(timers))
        {
            Timer timer = pair.Value;
            Timer current;
            // Skips timers removed or replaced by an earlier handler in this same frame.
            if (!timers.TryGetValue(pair.Key, out current) || current != timer)
                continue;
            // 回调的对象已销毁时计时器随之移除
            if (timer.handler.TargetDestroyed())
            {
                timers.Remove(pair.Key);
                continue;
            }
            timer.left -= Time.deltaTime;
            if (timer.left > 0)
                continue;
            // Leftover time carries over: interval 1 and left -0.2 becomes 0.8; a timer fires at
            // most once per frame, however long the frame.
            if (timer.repeat)
                timer.left += Mathf.Max(timer.interval, 0.0001f);
            else
                timers.Remove(pair.Key);
            // A one-shot timer is already removed here, so its handler may add a new timer under
            // the same name.
            timer.handler(timer.args);
        }
    }
}
