/// <summary>
/// 专辑配置 (Data/AlbumInfo.json): Contains 是用 ';' 分开的歌曲 ID.
/// </summary>
public class AlbumInfo : TemplateBase
{
    public string Name;
    public string Contains;
}

public class AlbumInfoData : TemplateData<AlbumInfo> { }
