/// <summary>
/// 界面语言，用于关卡界面图片名 (Back_CN, Time_CN ...)。
/// </summary>
public class UISceneMgr {
	public static string language = "CN";
}
