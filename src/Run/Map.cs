/*
 * Scrolls a list of UI blocks left by runDis. Each block's starting x is recorded the first time
 * it is seen, and every LateUpdate places it at that start minus runDis. Blocks whose right edge
 * passes hideX are hidden, and the first block still on screen is stored as unitIndex.
 * ShowAfterUnits turns blocks and their units back on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地图: 按跑动距离 runDis 左移所有走块, 走出屏幕左侧的走块隐藏
/// </summary>
public class Map : MonoBehaviour
{
    public List<RectTransform> units = new List<RectTransform>();
    public float runDis;
    public int unitIndex;           //第一个还没走过的走块
    public float hideX = -900;      //走块右边缘在此左侧即算走过
    private List<float> startX = new List<float>();

    void LateUpdate()
    {
        ForceUpdatePos();
    }

    public void ForceUpdatePos()
    {
        for (int i = startX.Count; i < units.Count; i++)
        {
            // Adding the current runDis keeps a block added mid-run at its on-screen x. A block
            // added at x 500 when runDis is 200 starts at 700.
            startX.Add(units[i].anchoredPosition.x + runDis);
        }
        // If no block remains on screen, this stays at units.Count.
        unitIndex = units.Count;
        for (int i = 0; i < units.Count; i++)
        {
            float x = startX[i] - runDis;
            units[i].anchoredPosition = new Vector2(x, units[i].anchoredPosition.y);
            // A block at x −1000 that is 150 wide has its right edge at −925 and is hidden. Hidden
            // blocks come back only through ShowAfterUnits.
            if (x + units[i].sizeDelta.x / 2 < hideX)
            {
                if (units[i].gameObject.activeSelf) units[i].gameObject.SetActive(false);
            }
            else if (unitIndex == units.Count)
            {
                unitIndex = i;
            }
        }
    }

    /// <summary>
    /// 从 index 起重新显示走块和其中的道具
    /// </summary>
    public void ShowAfterUnits(int index)
    {
        for (int i = index; i < units.Count; i++)
        {
            units[i].gameObject.SetActive(true);
            foreach (Unit unit in units[i].GetComponentsInChildren<Unit>(true))
            {
                unit.Show();
            }
        }
        // Positions are updated right away instead of waiting for LateUpdate.
        ForceUpdatePos();
    }
}
