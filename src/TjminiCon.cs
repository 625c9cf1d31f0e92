using UnityEngine;

/// <summary>
/// 互推: 挂在 MainPanel 的 tjminiObj 上, StartShow 显示它的内容.
/// </summary>
public class TjminiCon : MonoBehaviour
{
    public static TjminiCon instance;

    void Awake()
    {
        instance = this;
    }

    public void StartShow()
    {
        foreach (Transform child in transform)
            child.gameObject.SetActive(true);
    }
}
