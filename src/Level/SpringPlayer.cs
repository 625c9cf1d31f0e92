/// <summary>
/// 弹簧模式的英雄；GamePanelMgr 在没有 HeroCtrl 时读它的状态。
/// </summary>
public class SpringPlayer : HeroBase {
	public static SpringPlayer instance;

	void Awake(){
		instance = this;
	}
}
