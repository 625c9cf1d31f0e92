/// <summary>皮肤: Data/SkinInfo.json, 预制体 Skin/&lt;SkinRoot&gt;/Skin</summary>
public class SkinInfo : TemplateBase
{
    public string Name;
    public int UnLockCoin;
    public string SkinRoot;
}

/// <summary>
/// Typed container for SkinInfo templates; all its behaviour is inherited from TemplateData.
/// </summary>
public class SkinInfoData : TemplateData<SkinInfo> { }
