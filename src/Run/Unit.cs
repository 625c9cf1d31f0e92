/*
 * A map item or floor piece. SetMap records the map, the runDis at binding, the anchored position
 * and whether the item was still uncollected, and Show brings back that collected and visible
 * state. Floor units move each frame by how far the map has run since binding: start x 300 bound
 * at runDis 100 sits at x 150 when runDis reaches 250.
 */
using UnityEngine;

/// <summary>
/// 地图上的单元: 金币/积分道具/存档点/终点, 以及复活时临时补上的地块
/// </summary>
public class Unit : MonoBehaviour
{
    public enum UnitType
    {
        coin,
        score,
        savePoint,
        end,
        floor
    }
    public UnitType unitType;
    public bool hasCollected;

    private Map map;
    private float startDis;
    private Vector2 startPos;
    private bool show;

    /// <summary>
    /// 绑定地图; 地块类单元从 dis 开始跟随地图移动
    /// </summary>
    public void SetMap(Map map, float dis)
    {
        this.map = map;
        startDis = dis;
        startPos = (transform as RectTransform).anchoredPosition;
        show = !hasCollected;
    }

    /// <summary>
    /// 重新显示(复活/重开时)
    /// </summary>
    public void Show()
    {
        if (map == null) return;
        hasCollected = !show;
        gameObject.SetActive(show);
    }

    void Update()
    {
        if (map != null && unitType == UnitType.floor)
        {
            (transform as RectTransform).anchoredPosition = new Vector2(startPos.x - (map.runDis - startDis), startPos.y);
        }
    }
}
