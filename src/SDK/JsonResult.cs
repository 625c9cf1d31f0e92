// 合作方游戏服务 (LanriTraSDK) 的应答, 由 LitJson 按字段名解析

/// <summary>通用应答: code 0 成功, 100001 授权过期, 100002 版本过低, 其他见 msg</summary>
public class JsonResult
{
    public int code;
    public string msg;
    public JsonTimes data;
}

/// <summary>今日挑战次数</summary>
public class JsonTimes
{
    public int remainTimes;
    public int canBuyCount;
    public int boughtCount;
    public int playedCount;
}

/// <summary>getInfo 的应答</summary>
public class JsonVip
{
    public int code;
    public string msg;
    public JsonBoolean data;
}

public class JsonBoolean
{
    public bool isVIP;
}
