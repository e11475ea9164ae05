/*
 * Centres a scrolling row of TagLimit items on a chosen index. SetPoint turns that item toward
 * center, maps the index onto the Scrollbar, shows only a window of neighbours and hides the arrow
 * at either end. tagLeft, tagRight and center carry over between calls, and Center sets center.x
 * back to 0.5 one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class ScrollbarItemCenter : MonoBehaviour
{
    public List<TagLimit> tagScals;

    public Scrollbar sc;

    public Vector2 center;
    public GameObject left;
    public GameObject right;
    public int tagLeft=4;
    public int tagRight=4;
    public int start = 0;
    public int tagnow;
	// Use this for initialization
	void Start ()
    {
	}
    public void ChangeValue(float value)
    {

    }
    public void ItemClick(GameObject obj)
    {

    }

    public void SetPoint(int passPoint)
    {
        if (passPoint > tagScals.Count - 1 || passPoint < 0)
            return;
        tagnow = passPoint;
        left.SetActive(true);
        right.SetActive(true);
        // Cancels a pending Center reset left from an earlier pick.
        StopAllCoroutines();
        // Compares against the tagRight left by the previous call. With 9 items and tagRight 4,
        // picking 4 gives tagLeft 3 and tagRight 4. Picking 6 then gives tagLeft 4 and tagRight 3,
        // since only 3 items follow.
        if (passPoint >= tagRight)
        {
            if (passPoint - tagRight <= 0)
            {
                tagLeft = 3;
            }
            else
                tagLeft = 4;
            if (tagScals.Count - passPoint <= tagRight)
            {
                tagRight = 3;
            }
            else
            {
                tagRight = 4;
            }
            if (center.x == -0.4f && tagLeft == 3 && tagRight == 4 && passPoint - tagRight <= tagScals.Count - passPoint)
            {
                StartCoroutine(Center());
            }
            else if (center.x == 1.4f && tagLeft == 4 && tagRight == 3 && passPoint - tagRight > tagScals.Count - passPoint)
            {
                StartCoroutine(Center());                
            }
            else
            {
                center.x = 0.5f;
            }
        }
        else
        {
            center.x = -0.4f;
        }

        tagScals[passPoint].TurnToTarget(center);
        if (start == 0)
        {
            // With 9 items, index 3 gives 3/8 = 0.375, or 5/8 = 0.625 when start is non-zero.
            sc.value = passPoint * (1.0f / (tagScals.Count - 1));
        }
        else
        {
            // Reversed order: the last index maps to 0.
            sc.value = (tagScals.Count - 1 - passPoint) * (1.0f / (tagScals.Count - 1));
        }
        for (int i = 0; i < tagScals.Count; i++)
        {
            // For example, index 6 with tagLeft 4 and tagRight 3 keeps items 2 to 8 of 9 visible
            // and hides the rest.
            if (i < passPoint - tagLeft || i > passPoint + tagRight)
            {
                tagScals[i].gameObject.SetActive(false);
            }
            else
            {
                tagScals[i].gameObject.SetActive(true);
            }
        }
        left.SetActive(passPoint != 0);
        right.SetActive(passPoint != tagScals.Count - 1);
    }
    IEnumerator Center()
    {
        yield return new WaitForSeconds(1);
        center.x = 0.5f;
    }
}
