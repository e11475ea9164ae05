/*
 * Scales an object's local x position by the screen aspect ratio relative to 3:2, once at start,
 * or every frame when isUpdate is set.
 */
using UnityEngine;

public class UIpoint : MonoBehaviour {

    public Transform RT;

    private Vector3 oldpoint;

    public bool isUpdate;

    private float bit;//宽高比

    void Start () {
        if (RT == null)
        {
            RT = this.transform;
        }
        // The original x is kept, so scaling never compounds across frames.
        oldpoint = RT.localPosition;

        bit = Screen.width / (Screen.height * 1.0f);
        // Example: 1920x1080 gives about 1.778, so an x of 100 becomes about 118.5; z is set to 0.
        if (bit != 1.5f )
        {
           RT.localPosition = new Vector3(oldpoint.x * (bit /1.5f), RT.localPosition.y, 0);  
        }
    }
	void Update () {
        if (isUpdate)
        {
            bit = Screen.width / (Screen.height * 1.0f);
            if (bit != 1.5f)
            {
                RT.localPosition = new Vector3(oldpoint.x * (bit / 1.5f), RT.localPosition.y, 0);
            }
        }
	}
}
