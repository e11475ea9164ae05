/*
 * Moves DragObj during a drag by mapping the mouse's fraction of the screen onto LimitRect's size,
 * then clamping its local position to 0..size on each axis. Nothing moves when LimitRect is unset.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

[AddComponentMenu("FENVEVEX/公用函数/拖动UIDragPanel")]
/// <summary>
/// UI拖曳
/// </summary>
public class UIDragPanel : MonoBehaviour, IDragHandler, IPointerDownHandler
{
    /// <summary>
    /// 拖曳区域
    /// </summary>
    [Header("限制区域")]
    public RectTransform LimitRect;

    /// <summary>
    /// 拖曳物体
    /// </summary>
    public RectTransform DragObj;

    /// <summary>
    /// 定义向量，用于判断位置的范围
    /// </summary>
    Vector2 vec;

    /// <summary>
    /// 接受事件
    /// </summary>
    /// <param name="data">data</param>
    public void OnPointerDown(PointerEventData data)
    {
    }

    /// <summary>
    /// 拖曳
    /// </summary>
    /// <param name="data">PointerEventData</param>
    public void OnDrag(PointerEventData data)
    {
        if (null != LimitRect)
        {
            // Uses Input.mousePosition rather than the event position. For example, mouse x 960 on
            // a 1920-wide screen with an 800-wide LimitRect puts DragObj at anchored x 400.
            vec = new Vector2( Input.mousePosition.x /(Screen.width * 1f), Input.mousePosition.y /(Screen.height * 1f));
            DragObj.anchoredPosition = new Vector2(LimitRect.sizeDelta.x * vec.x, LimitRect.sizeDelta.y * vec.y);

            DragObj.transform.localPosition = new Vector2(Mathf.Clamp(DragObj.transform.localPosition.x,0, LimitRect.sizeDelta.x), Mathf.Clamp(DragObj.transform.localPosition.y,0 , LimitRect.sizeDelta.y));
        }
    }
}
