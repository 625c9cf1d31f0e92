/// <summary>
/// 开始界面: 一个按钮进入主菜单.
/// </summary>
public class StartPanel : PanelLogic
{
    public StartPanel() : base("StartPanel")
    {
    }

    protected override void OnInit()
    {
        base.OnInit();
        // The click sound plays first, then this panel hides before MainPanel is created.
        BindButton("StartBtn", () =>
        {
            SoundControl.Instance.PlaySound("btn");
            HideSelf();
            UIManager.CreatePanel<MainPanel>();
        });
    }
}
