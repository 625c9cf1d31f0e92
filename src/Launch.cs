/*
 * Sets up the first scene. Awake publishes the instance, keeps the screen awake and creates the
 * persistent player-data object once. Start opens the start panel, and TjAna forwards analytics
 * events.
 */
using UnityEngine;

/// <summary>
/// 场景 0 的启动类: 创建玩家数据, 打开开始界面.
/// </summary>
public class Launch : MonoBehaviour
{
    public static Launch instance;

    void Awake()
    {
        instance = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Player.main outlives scene loads, so coming back to this scene does not create a second
        // PlayerData object.
        if (Player.main == null)
        {
            GameObject go = new GameObject("PlayerData");
            DontDestroyOnLoad(go);
            go.AddComponent<Player>();
        }
    }

    void Start()
    {
        UIManager.CreatePanel<StartPanel>();
    }

    /// <summary>统计事件</summary>
    public void TjAna(string eventName)
    {
        TJSDKBase.Instance.AnalyzeEvent(eventName, null);
    }
}
