using UnityEngine;

public class AnimationCtrl : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnAnimationEnd()
    {
        // Destroys the whole object this is on, not only the component.
        Destroy(this.gameObject);
    }
}
