/*
 * Holds one head photo's state, which HeadPhotoPanel stores in PlayerPrefs as the enum numbers 0,
 * 1 and 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadPhoto : MonoBehaviour
{
    /// <summary>
    /// 用于状态控制
    /// </summary>
    public HeadPhotoState currentState = HeadPhotoState.Unlock;
    /// <summary>
    /// 头像三种状态
    /// </summary>
    public enum HeadPhotoState
    {
        Using = 0,
        Unuse = 1,
        Unlock = 2,
    }
}
