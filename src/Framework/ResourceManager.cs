/*
 * Gathers small runtime helpers: a loader that delivers Resources assets one frame later through
 * coroutines on the ResourceManager singleton, a console logger, an alpha fade run by the
 * AlphaTween component, and a keyed prefab pool. AlphaTo and DoTweenKill share the one AlphaTween
 * on an object, so a new fade reuses and restarts it. Pools hide returned objects by parenting
 * them under an inactive holder placed beside the prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// 资源加载(异步): 从 Resources 加载, 下一帧回调; 资源不存在时报错且不回调.
/// 由一个隐藏的常驻物体驱动.
/// </summary>
public class ResourceManager : MonoSingleton<ResourceManager>
{
    /// <summary>args[0] 为加载到的资源</summary>
    public static void LoadRes(string path, Action<object[]> callback)
    {
        // Wraps the asset as the single element of an object array for callers using that
        // signature.
        Instance.StartCoroutine(Load<Object>(path, res => callback(new object[] { res })));
    }

    public static void LoadGameObject(string path, Action<GameObject> callback)
    {
        Instance.StartCoroutine(Load<GameObject>(path, callback));
    }

    private static IEnumerator Load<T>(string path, Action<T> callback) where T : Object
    {
        // Waiting one frame makes the callback always asynchronous, although Resources.Load itself
        // is synchronous.
        yield return null;
        T res = Resources.Load<T>(path);
        // On a missing asset the callback never runs; it is also skipped when its target Unity
        // object was destroyed during the wait.
        if (res == null)
            Debug.LogError("ResourceManager: no resource " + path);
        else if (!callback.TargetDestroyed())
            callback(res);
    }
}

public class LogHelper
{
    public static LogHelper instance = new LogHelper();

    public void ShowLog(string log)
    {
        Debug.Log(log);
    }
}

public class Util
{
    /// <summary>停止物体上的动画(DOTween 动画和 AlphaTo)</summary>
    public static void DoTweenKill(GameObject go)
    {
        // Kills DOTween tweens targeting the transform; the fade is only disabled, so its callback
        // never fires.
        go.transform.DOKill();
        AlphaTween tween = go.GetComponent<AlphaTween>();
        if (tween != null)
            tween.enabled = false;
    }

    /// <summary>在 duration 秒内把物体(Graphic 或 TextMesh)的透明度从 from 变到 to, 结束时调用 callback</summary>
    public static void AlphaTo(GameObject go, float from, float to, float duration, Action callback)
    {
        AlphaTween tween = go.GetComponent<AlphaTween>();
        if (tween == null)
            tween = go.AddComponent<AlphaTween>();
        tween.from = from;
        tween.to = to;
        tween.duration = duration;
        // Restarting from zero and setting the start alpha at once avoids a frame showing the
        // previous alpha; an unfinished fade's callback is replaced and never called.
        tween.time = 0;
        tween.callback = callback;
        tween.SetAlpha(from);
        tween.enabled = true;
    }
}

public class AlphaTween : MonoBehaviour
{
    public float from, to, duration, time;
    public Action callback;

    public void SetAlpha(float a)
    {
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null)
        {
            Color c = graphic.color;
            c.a = a;
            graphic.color = c;
        }
        TextMesh mesh = GetComponent<TextMesh>();
        if (mesh != null)
        {
            Color c = mesh.color;
            c.a = a;
            mesh.color = c;
        }
    }

    private void Update()
    {
        time += Time.deltaTime;
        // Lerp clamps its factor; fading 0 to 1 over 0.5 s gives alpha 0.5 after 0.25 s, and a
        // duration of 0 or less jumps straight to the end value.
        SetAlpha(Mathf.Lerp(from, to, duration > 0 ? time / duration : 1));
        if (time >= duration)
        {
            // Disabling before the callback lets the callback start a new fade on the same object.
            enabled = false;
            if (callback != null)
                callback();
        }
    }
}

/// <summary>预制体对象池: 回收的物体隐藏并挂在池节点下(池节点与预制体同父节点)</summary>
public class PoolManagerUtils
{
    public enum PoolKey
    {
        SkinRoot,
    }

    private class Pool
    {
        public GameObject prefab;
        public Transform holder;
        public Stack<GameObject> items = new Stack<GameObject>();
    }

    private static Dictionary<PoolKey, Pool> pools = new Dictionary<PoolKey, Pool>();

    /// <summary>preload: 立即预先创建一个物体放入池中</summary>
    public static void CreatePrefabPool(PoolKey key, GameObject prefab, bool preload)
    {
        // An existing pool under the same key is discarded first, along with any objects held in
        // it.
        DestoryPools(key);
        GameObject holder = new GameObject("Pool_" + key);
        holder.transform.SetParent(prefab.transform.parent, false);
        holder.SetActive(false);
        pools[key] = new Pool { prefab = prefab, holder = holder.transform };
        if (preload)
            PushPrefab(key, Object.Instantiate(prefab));
    }

    public static GameObject PopPrefab(PoolKey key)
    {
        Pool pool;
        if (!pools.TryGetValue(key, out pool) || pool.holder == null)
        {
            Debug.LogError("PoolManagerUtils: no pool " + key);
            return null;
        }
        GameObject go = null;
        // Skips entries destroyed while pooled, which Unity reports as null.
        while (go == null && pool.items.Count > 0)
            go = pool.items.Pop();
        if (go == null)
            go = Object.Instantiate(pool.prefab);
        // The object is detached to the scene root; callers must parent it themselves.
        go.transform.SetParent(null, false);
        go.SetActive(true);
        return go;
    }

    public static void PushPrefab(PoolKey key, GameObject go)
    {
        Pool pool;
        if (!pools.TryGetValue(key, out pool) || pool.holder == null)
        {
            // With no live pool, returned objects are destroyed instead of kept.
            Object.Destroy(go);
            return;
        }
        go.SetActive(false);
        go.transform.SetParent(pool.holder, false);
        pool.items.Push(go);
    }

    public static void DestoryPools(PoolKey key)
    {
        Pool pool;
        if (!pools.TryGetValue(key, out pool))
            return;
        pools.Remove(key);
        if (pool.holder != null)
            Object.Destroy(pool.holder.gameObject);
    }
}
