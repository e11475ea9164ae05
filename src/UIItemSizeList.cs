/*
 * Shrinks the listed children each physics step according to their horizontal world distance from
 * parent. Scale is 1 - distance/sizeLimit, so a child 250 away with the default 500 gets 0.5.
 */
using UnityEngine;

/// <summary>
/// 设置UI列表的大小
/// </summary>
public class UIItemSizeList : MonoBehaviour
{
    /// <summary>
    /// 影响的子物体
    /// </summary>
    public Transform[] childs_trans;

    /// <summary>
    /// 父物体
    /// </summary>
    public Transform parent;

    /// <summary>
    /// 受影响的距离
    /// </summary>
    public float sizeLimit = 500;

    /// <summary>
    /// 距离
    /// </summary>
    float size;


    void FixedUpdate()
    {
        if (childs_trans.Length > 0)
        {
            for (int i = 0; i < childs_trans.Length; i++)
            {
                if (null != childs_trans[i])
                {
                    size = Mathf.Abs(childs_trans[i].position.x - parent.position.x);
                    // Children at or beyond sizeLimit keep whatever scale they last had.
                    if (size < sizeLimit)
                    {
                        childs_trans[i].localScale = new Vector3(1 - (size / sizeLimit), 1 - (size / sizeLimit), 1);
                    }
                }
            }
        }
    }

}
