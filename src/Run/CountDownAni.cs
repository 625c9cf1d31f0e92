/*
 * Each time the object is enabled, it hides every child Text, inactive ones included. It then
 * shows them one at a time in hierarchy order, each fading from white to transparent over interval
 * seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 倒计时动画: 每次激活时, 子物体的数字 (3, 2, 1) 每隔一秒依次出现并淡出, 结束后都不可见
/// </summary>
public class CountDownAni : MonoBehaviour
{
    public float interval = 1f;

    void OnEnable()
    {
        StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        Text[] numbers = GetComponentsInChildren<Text>(true);
        foreach (Text number in numbers)
        {
            // Stops fades left from an earlier run so they cannot fight the new one when the
            // object is re-enabled.
            number.DOKill();
            number.color = new Color(1, 1, 1, 0);
        }
        foreach (Text number in numbers)
        {
            number.color = Color.white;
            number.DOColor(new Color(1, 1, 1, 0), interval);
            yield return new WaitForSeconds(interval);
        }
    }
}
