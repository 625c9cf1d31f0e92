/*
 * Each frame stretches every listed transform vertically to 1 + volume × scale, using the hero's
 * volume, or 0 when there is no hero. For example volume 0.5 with scale 2 gives a y scale of 2.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 背景灯光随声音跳动
/// </summary>
public class G2MusicEF : MonoBehaviour
{
    public List<Transform> pointEx = new List<Transform>();
    public float scale = 2f;

    void Update()
    {
        float v = HeroCtrl.instance != null ? HeroCtrl.instance.volume : 0;
        foreach (Transform point in pointEx)
        {
            if (point != null) point.localScale = new Vector3(1, 1 + v * scale, 1);
        }
    }
}
