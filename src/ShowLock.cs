/*
 * Draws a lock-on line toward TargetObj every LateUpdate. While the target exists and is active,
 * obj is shown and StartObj turns to face the target at this object's height. targetba sits on
 * that point, and the items are spread along the line. Otherwise obj is hidden and isLocking is
 * false.
 */
using UnityEngine;

/// <summary>
/// 显示屏幕准星
/// </summary>
public class ShowLock : MonoBehaviour {

    public Transform StartObj;
    public Transform TargetObj;

    public bool isLocking = false;
    public GameObject obj;

    public Transform targetba;

    public Transform[] items;
    int len;
    Vector3 targetpoint;
	// Use this for initialization
	void Start ()
    {
        len = items.Length;
	}

    void LateUpdate()
    {
        if (TargetObj == null || !TargetObj.gameObject.activeSelf)
        {
            isLocking = false;
            obj.SetActive(false);
            return;
        }


        obj.SetActive(true);

        isLocking = true;

        targetpoint = new Vector3(TargetObj.position.x, transform.position.y, TargetObj.position.z);

        StartObj.LookAt(targetpoint);

        targetba.position = targetpoint;

        for (int i = 0; i < len; i++)
        {
            // Item i sits i/len of the way along the line. With 4 items they fall at 0, 0.25, 0.5
            // and 0.75, so the first item is on StartObj and none is on the target. len is read
            // once, in Start.
            items[i].position = StartObj.position + (targetpoint - StartObj.position) / len * i;
        }
    }
}
