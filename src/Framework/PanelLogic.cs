/*
 * Supplies the panel base class that UIManager creates and closes, and the click binding every
 * panel uses. Bind wraps each action in a listener that applies a cooldown, optional one-shot
 * removal and the shrink-and-restore effect from UIBase.PlayAni, and records it per button so a
 * later bind replaces it. Close unregisters from UIManager before OnClose and destruction; the
 * image helpers swap in sprites loaded synchronously from Resources.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIBase
{
    /// <summary>按钮点击动画</summary>
    public enum ButtonAniType
    {
        none,
        shake,
    }

    /// <summary>播放点击动画, 结束时调用 onEnd</summary>
    public static void PlayAni(Transform tran, ButtonAniType aniType, int aniMs, TweenCallback onEnd)
    {
        // With no shake or a non-positive duration, onEnd runs at once, inside this call.
        if (aniType != ButtonAniType.shake || aniMs <= 0)
        {
            if (onEnd != null) onEnd();
            return;
        }
        Vector3 scale = tran.localScale;
        // Each half takes aniMs/2 ms; the default 118 gives 0.059 s down to 90% and 0.059 s back.
        float half = aniMs / 2000f;
        tran.DOScale(scale * 0.9f, half).OnComplete(() =>
        {
            tran.DOScale(scale, half).OnComplete(onEnd);
        });
    }
}

/// <summary>
/// 面板基类: 视图为 Resources/UI/&lt;类名&gt;, 由 UIManager.CreatePanel 创建.
/// OnInit 在创建时调用一次, OnOpen 每次打开调用; HideSelf/Close 调用 OnClose 后销毁面板.
/// </summary>
public class PanelLogic : MonoBehaviour
{
    private Dictionary<Button, UnityAction> bindings = new Dictionary<Button, UnityAction>();
    private bool closed;

    public PanelLogic(string prefabName)
    {
    }

    internal void Init()
    {
        OnInit();
    }

    internal void Open(object[] showParams)
    {
        OnOpen(showParams);
    }

    protected virtual void OnInit()
    {
    }

    protected virtual void OnOpen(params object[] showParams)
    {
    }

    protected virtual void OnClose(bool pushSelf)
    {
    }

    /// <summary>关闭面板: OnClose(pushSelf), 然后隐藏并销毁</summary>
    public virtual void Close(bool pushSelf = true)
    {
        // The flag makes repeated Close calls do nothing, so OnClose runs at most once.
        if (closed)
            return;
        closed = true;
        // Unregistering first means a panel of the same type opened from OnClose is created anew
        // instead of reusing this closing one.
        UIManager.RemovePanel(this);
        OnClose(pushSelf);
        gameObject.SetActive(false);
        Destroy(gameObject);
    }

    public void HideSelf()
    {
        Close();
    }

    /// <summary>
    /// 按子物体名绑定按钮. waitAni: 动画结束后才执行; once: 只响应一次; aniMs: 动画时长(毫秒).
    /// 同一按钮再次绑定时替换上次的回调.
    /// </summary>
    public void BindButton(string childName, UnityAction action, UIBase.ButtonAniType aniType = UIBase.ButtonAniType.shake,
        bool waitAni = false, bool once = false, int aniMs = 118)
    {
        Button btn = gameObject.FindChild<Button>(childName);
        if (btn == null)
        {
            Debug.LogWarning(UtilTools.StringBuilder(name, ": no button ", childName));
            return;
        }
        // Buttons bound by name never get a cooldown.
        Bind(btn, action, aniType, waitAni, once, 0f, aniMs);
    }

    /// <summary>
    /// 绑定按钮. interactable: 按钮是否可点; cd: 两次点击的最短间隔(秒, 0 为不限); aniMs: 动画时长(毫秒).
    /// </summary>
    public void BindButton(Button btn, UnityAction action, UIBase.ButtonAniType aniType = UIBase.ButtonAniType.shake,
        bool interactable = true, float cd = 0f, int aniMs = 118)
    {
        btn.interactable = interactable;
        Bind(btn, action, aniType, false, false, cd, aniMs);
    }

    private void Bind(Button btn, UnityAction action, UIBase.ButtonAniType aniType, bool waitAni, bool once, float cd, int aniMs)
    {
        UnityAction old;
        // Only the listener this panel added earlier is removed; listeners added elsewhere stay.
        if (bindings.TryGetValue(btn, out old))
            btn.onClick.RemoveListener(old);
        // Starting at float.MinValue lets the first click through whatever cd is.
        float lastClick = float.MinValue;
        UnityAction call = null;
        call = () =>
        {
            // Only accepted clicks update lastClick; with cd 0.5, clicks at 10.0 and 10.3 run
            // once, and a click at 10.6 runs again.
            if (cd > 0 && Time.unscaledTime - lastClick < cd)
                return;
            lastClick = Time.unscaledTime;
            if (once)
            {
                // Detaching before the action runs stops a second click during the animation from
                // firing again.
                btn.onClick.RemoveListener(call);
                bindings.Remove(btn);
            }
            if (waitAni)
            {
                // The action waits for the shake; with ButtonAniType.none it still runs at once.
                UIBase.PlayAni(btn.transform, aniType, aniMs, () => action());
            }
            else
            {
                UIBase.PlayAni(btn.transform, aniType, aniMs, null);
                action();
            }
        };
        bindings[btn] = call;
        btn.onClick.AddListener(call);
    }

    /// <summary>从 Resources 按路径加载图片设给 image; 加载后调用 onLoaded</summary>
    public void BindImage(Image image, string path, UnityAction onLoaded = null)
    {
        Sprite sprite = Resources.Load<Sprite>(path);
        if (sprite == null)
        {
            Debug.LogWarning("BindImage: no sprite " + path);
            return;
        }
        image.sprite = sprite;
        if (onLoaded != null)
            onLoaded();
    }

    /// <summary>每张图从 Resources 加载 path + 当前图片名 的图片(有则替换)</summary>
    public void BindImages(Image[] images, string path)
    {
        foreach (Image image in images)
        {
            if (image == null || image.sprite == null)
                continue;
            // With path "Skin/" and a current sprite named "icon", this loads "Skin/icon"; if that
            // is absent the old sprite stays.
            Sprite sprite = Resources.Load<Sprite>(path + image.sprite.name);
            if (sprite != null)
                image.sprite = sprite;
        }
    }
}
