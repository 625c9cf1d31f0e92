/*
 * Adds GameObject and Transform helpers for child lookup and parenting, culture-independent
 * parsing and time formatting, plus a check for callbacks whose Unity target has been destroyed.
 * The Transform overloads of FindChild forward to the GameObject ones, and all of them use the
 * same breadth-first search.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Extensions
{
    /// <summary>按名字查找子物体(包括未激活的), 由浅到深; 找不到返回 defaultObj</summary>
    public static GameObject FindChild(this GameObject go, string name, GameObject defaultObj = null)
    {
        Transform t = Find(go.transform, name);
        return t != null ? t.gameObject : defaultObj;
    }

    public static T FindChild<T>(this GameObject go, string name, T defaultValue = null) where T : Component
    {
        Transform t = Find(go.transform, name);
        // A child found without a T component yields null, not defaultValue; the default only
        // covers a missing child.
        return t != null ? t.GetComponent<T>() : defaultValue;
    }

    public static GameObject FindChild(this Transform tran, string name, GameObject defaultObj = null)
    {
        return FindChild(tran.gameObject, name, defaultObj);
    }

    public static T FindChild<T>(this Transform tran, string name, T defaultValue = null) where T : Component
    {
        return FindChild<T>(tran.gameObject, name, defaultValue);
    }

    /// <summary>
    /// Searches breadth-first over children only, so root itself is never matched; the first hit in
    /// sibling order at the shallowest depth wins.
    /// </summary>
    private static Transform Find(Transform root, string name)
    {
        Queue<Transform> queue = new Queue<Transform>();
        queue.Enqueue(root);
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.name == name)
                    return child;
                queue.Enqueue(child);
            }
        }
        return null;
    }

    /// <summary>挂到 parent 下, 缩放归一; resetPos 时位置归零</summary>
    public static void AttachTo(this Transform tran, Transform parent, bool resetPos = false)
    {
        // worldPositionStays false keeps the object's local position and rotation rather than its
        // world placement.
        tran.SetParent(parent, false);
        tran.localScale = Vector3.one;
        if (resetPos)
            tran.localPosition = Vector3.zero;
    }

    /// <summary>回调的对象是已销毁的 Unity 物体</summary>
    public static bool TargetDestroyed(this System.Delegate call)
    {
        // Unity's overloaded == reports destroyed objects as null; static methods have a null
        // Target and so are never treated as destroyed.
        return call.Target is Object && (Object)call.Target == null;
    }

    public static int IntParse(this string str, int defaultValue)
    {
        int value;
        return int.TryParse(str, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }
}

public static class UtilTools
{
    public static string StringBuilder(params object[] args)
    {
        StringBuilder sb = new StringBuilder();
        foreach (object arg in args)
            sb.Append(arg);
        return sb.ToString();
    }

    public static float FloatParse(string str)
    {
        float value;
        // A failed parse leaves value at 0, so bad input returns 0.
        float.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        return value;
    }

    /// <summary>秒 -> hh:mm:ss</summary>
    public static string TimeFormat(double seconds)
    {
        // Fractions are truncated and negatives clamp to 0; 3725.9 gives 01:02:05, and hours are
        // not capped, so 360000 gives 100:00:00.
        int s = Mathf.Max(0, (int)seconds);
        return string.Format("{0:00}:{1:00}:{2:00}", s / 3600, s / 60 % 60, s % 60);
    }

    /// <summary>秒 -> mm:ss</summary>
    public static string TimeFormatWithoutHour(double seconds)
    {
        int s = Mathf.Max(0, (int)seconds);
        // Minutes are not wrapped: 3725 gives 62:05.
        return string.Format("{0:00}:{1:00}", s / 60, s % 60);
    }
}
