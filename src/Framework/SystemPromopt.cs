/*
 * Shows a prompt whose title, body, button labels and callbacks arrive as seven positional OnOpen
 * arguments built by Show or ShowTip. Because UIManager keeps one panel per type, opening a prompt
 * while one is visible reuses it and overwrites the pending callbacks.
 */
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>系统提示框: Show 有确定/取消两个按钮, ShowTip 只有确定. 点击按钮先关闭提示框再执行回调</summary>
public class SystemPromopt : PanelLogic
{
    private Text title, text, okText, cancelText;
    private UnityAction ok, cancel;

    public SystemPromopt() : base("SystemPromopt")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        title = gameObject.FindChild<Text>("Title");
        text = gameObject.FindChild<Text>("Text");
        okText = gameObject.FindChild("Ok").FindChild<Text>("Label");
        cancelText = gameObject.FindChild("Cancel").FindChild<Text>("Label");
        BindButton("Ok", () => Answer(ok));
        BindButton("Cancel", () => Answer(cancel));
    }

    /// <summary>showParams: title, text, ok, cancel, okText, cancelText, 是否显示取消</summary>
    protected override void OnOpen(params object[] showParams)
    {
        base.OnOpen(showParams);
        title.text = (string)showParams[0];
        text.text = (string)showParams[1];
        ok = (UnityAction)showParams[2];
        cancel = (UnityAction)showParams[3];
        // A null or empty label falls back to the default text.
        okText.text = string.IsNullOrEmpty((string)showParams[4]) ? "确定" : (string)showParams[4];
        cancelText.text = string.IsNullOrEmpty((string)showParams[5]) ? "取消" : (string)showParams[5];
        gameObject.FindChild("Cancel").SetActive((bool)showParams[6]);
    }

    private void Answer(UnityAction action)
    {
        // Closing first unregisters the panel, so a callback that opens another prompt gets a
        // fresh one rather than this closing instance.
        HideSelf();
        if (action != null)
            action();
    }

    public static void Show(string title, string text, UnityAction ok = null, UnityAction cancel = null,
        string okText = "", string cancelText = "")
    {
        // The argument order here must match the indices read in OnOpen.
        UIManager.CreatePanel<SystemPromopt>(true, title, text, ok, cancel, okText, cancelText, true);
    }

    public static void ShowTip(string title, string text, UnityAction ok = null)
    {
        UIManager.CreatePanel<SystemPromopt>(true, title, text, ok, null, "", "", false);
    }
}
