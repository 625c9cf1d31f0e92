using UnityEngine;

/// <summary>
/// 歌曲配置 (Data/SongInfo.json)
/// </summary>
public class SongInfo : TemplateBase
{
    public string Name;
    public int Star;                //难度 1..3
    public int Open;                //0 开放
    public int Level;               //关卡模式的关卡号, 0 为普通歌曲
    public string MusicPath;        //Sound/ 下的音乐
    public string LrcPath;          //Lrc/ 下的歌词
    public string MapPath;          //Map/ 下的地图
    public float OffsetTime;        //歌词时间偏移
    public float TotleTime;         //歌曲总时长
    public Color colorBase;
    public Color colorChange;
    public float[] colorChangeTimes;    //降序, 至少三个
    public float[] countDownpoints;
    public string[] tips;               //"时间:文字"
}

/// <summary>
/// Typed container for the SongInfo rows.
/// </summary>
public class SongInfoData : TemplateData<SongInfo> { }
