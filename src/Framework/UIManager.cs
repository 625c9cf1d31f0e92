/*
 * Opens panels from UI prefabs under the UIRoot object and tracks at most one live panel per panel
 * class. CreatePanel instantiates and initialises a panel on first use and calls its OnOpen on
 * every call; PanelLogic.Close calls RemovePanel, so the next CreatePanel builds a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>面板管理: 面板视图 Resources/UI/&lt;类名&gt; 实例化在 UIRoot 下, 每个类同时只有一个面板</summary>
public class UIManager
{
    private static Dictionary<Type, PanelLogic> panels = new Dictionary<Type, PanelLogic>();

    public static Transform uiRoot
    {
        get
        {
            // Looked up by name on every access; GameObject.Find skips inactive objects.
            GameObject root = GameObject.Find("UIRoot");
            return root != null ? root.transform : null;
        }
    }

    public static Camera uiCamera
    {
        get
        {
            Transform root = uiRoot;
            Transform cam = root != null ? root.Find("UICamera") : null;
            return cam != null ? cam.GetComponent<Camera>() : null;
        }
    }

    /// <summary>
    /// 打开面板 T: 没有则创建(OnInit), 然后 OnOpen(args). 已打开的面板再次打开(不重复创建),
    /// toTop 时把它移到最上层. 新面板总在最上层(除非它在 OnInit 里自己移开).
    /// </summary>
    public static T CreatePanel<T>(bool toTop = true, params object[] args) where T : PanelLogic
    {
        T panel = GetPanelScript<T>();
        if (panel == null)
        {
            string name = typeof(T).Name;
            GameObject prefab = Resources.Load<GameObject>("UI/" + name);
            if (prefab == null)
            {
                Debug.LogError("UIManager: no view UI/" + name);
                return null;
            }
            Transform root = uiRoot;
            // Without a UIRoot the panel is created at the scene root.
            GameObject go = root != null ? Object.Instantiate(prefab, root) : Object.Instantiate(prefab);
            go.name = name;
            go.SetActive(true);
            panel = go.GetComponent<T>();
            if (panel == null)
                panel = go.AddComponent<T>();
            // Registering before Init lets code in OnInit find this panel through GetPanelScript.
            panels[typeof(T)] = panel;
            panel.Init();
        }
        else if (toTop)
        {
            // New panels are already the last child after instantiation; toTop only moves a panel
            // that already existed.
            panel.transform.SetAsLastSibling();
        }
        panel.Open(args ?? new object[0]);
        return panel;
    }

    public static T GetPanelScript<T>() where T : PanelLogic
    {
        PanelLogic panel;
        if (!panels.TryGetValue(typeof(T), out panel))
            return null;
        // A destroyed panel compares equal to null, and its stale entry is dropped.
        if (panel == null)
        {
            panels.Remove(typeof(T));
            return null;
        }
        return (T)panel;
    }

    public static bool HasPanel<T>() where T : PanelLogic
    {
        T panel = GetPanelScript<T>();
        return panel != null && panel.gameObject.activeSelf;
    }

    internal static void RemovePanel(PanelLogic panel)
    {
        PanelLogic p;
        // Only the registered instance is removed, so closing another instance cannot drop the
        // panel registered for that type.
        if (panels.TryGetValue(panel.GetType(), out p) && ReferenceEquals(p, panel))
            panels.Remove(panel.GetType());
    }
}
