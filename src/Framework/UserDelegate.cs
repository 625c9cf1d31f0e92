/*
 * Holds a callback list that drops callbacks on destroyed Unity objects, a dictionary that records
 * insertion order, and a lazily created plain-class singleton.
 */
using System.Collections.Generic;

/// <summary>回调列表: 每个回调收到同一个 object[]</summary>
public class UserDelegate
{
    public delegate void OnCallBack(params object[] args);

    private List<OnCallBack> calls = new List<OnCallBack>();

    public void AppendCalls(OnCallBack call)
    {
        // Equal delegates, with the same target and method, are stored once.
        if (!calls.Contains(call))
            calls.Add(call);
    }

    public void RemoveCalls(OnCallBack call)
    {
        calls.RemoveAll(c => c == call);
    }

    /// <summary>依次调用所有回调; 目标已销毁的回调被移除</summary>
    public void Call(params object[] args)
    {
        // Iterating a copy lets callbacks add or remove entries; ones added during Call wait until
        // the next Call.
        foreach (OnCallBack call in calls.ToArray())
        {
            if (call.TargetDestroyed())
            {
                calls.Remove(call);
                continue;
            }
            call(args);
        }
    }
}

/// <summary>记住插入顺序的字典: mList 为按插入顺序的键</summary>
public class DictionaryEx<TKey, TValue> : Dictionary<TKey, TValue>
{
    public List<TKey> mList = new List<TKey>();

    /// <summary>
    /// Only this Add and the indexer setter record keys in mList; a duplicate key throws before the
    /// list changes.
    /// </summary>
    public new void Add(TKey key, TValue value)
    {
        base.Add(key, value);
        mList.Add(key);
    }

    public new TValue this[TKey key]
    {
        get { return base[key]; }
        set
        {
            if (!ContainsKey(key))
                mList.Add(key);
            base[key] = value;
        }
    }
}

public class Singleton<T> where T : new()
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Created with new T() on first access.
            if (instance == null)
                instance = new T();
            return instance;
        }
    }
}
