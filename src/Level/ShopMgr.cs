/// <summary>
/// 没有复活次数时打开商店。
/// </summary>
public class ShopMgr {
	/// <summary>
	/// A single shared instance created eagerly; ShowPanel only opens the shop panel.
	/// </summary>
	public static ShopMgr instance = new ShopMgr ();

	public void ShowPanel(){
		UIManager.CreatePanel<ShopPanel> ();
	}
}
