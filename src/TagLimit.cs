/*
 * Moves this object's RectTransform pivot to the given point.
 */
using UnityEngine;

/// <summary>
/// 轮播项：转向中心
/// </summary>
public class TagLimit : MonoBehaviour
{
    public void TurnToTarget(Vector2 center)
    {
        GetComponent<RectTransform>().pivot = center;
    }
}
