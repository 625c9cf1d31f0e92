/// <summary>
/// 关卡模式的全局数据：由选歌界面设置，BFYFGameScene 读取。
/// </summary>
public enum GameModel
{
	LEVEL,
	ENDLESS
}

/// <summary>
/// Static fields keep their values across scene loads for the whole process.
/// </summary>
public static class GlobalData
{
	public static GameModel gameMode = GameModel.LEVEL;
	public static int curLevel = 1;
	//每局可复活次数
	public static int reviveTimes = 3;
}
