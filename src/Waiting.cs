/*
 * Shows or hides one shared waiting object through a static call.
 */
using UnityEngine;

/// <summary>
/// 等待状态
/// </summary>
public class Waiting : MonoBehaviour {

    public GameObject obj;
    private static GameObject tager;
	void Start () {
        // The last instance to run Start sets the target; before that, WaitStatus does nothing.
        tager = obj;

	}


    public static void WaitStatus(bool show)
    {
        if (show)
        {
            if (tager != null)
            {
                tager.SetActive(true);
            }
        }
        else
        {
            if (tager != null)
            {
                tager.SetActive(false);
            }
        }
    }
}
