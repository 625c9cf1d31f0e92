/*
 * Publishes its instance through a static field. ChangeStateSprite sets the record button image to
 * recOn or recOff according to Player.main.isRecording.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏中的录像状态按钮组 (UIRoot/Btns)
/// </summary>
public class RecCon : MonoBehaviour
{
    public static RecCon instance;
    public GameObject mask;
    public Image stateImage;
    public Sprite recOn;
    public Sprite recOff;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 按是否在录像切换按钮图片
    /// </summary>
    public void ChangeStateSprite()
    {
        stateImage.sprite = Player.main.isRecording ? recOn : recOff;
    }
}
