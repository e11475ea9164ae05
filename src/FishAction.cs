/*
 * Moves a fish forward while steering toward tagerRotation, and reports to Lua when it leaves the
 * play area or is double-clicked. BeDie plays its death and deactivates it, and OnEnable resets
 * the collider and Animator for reuse. Move works only while isDie is false; isDie starts true,
 * and BeDie sets it true again.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class FishAction : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public float moveSpeed = 0.01f;
    public float rotateSpeed = 0.01f;
    public Vector3 tagerRotation;
    public bool isDie = true;
    private Vector3 rotation;
    private Transform my;
    private Animator Am;
    private float clickdis = 0;

	// Update is called once per frame
	void Update ()
    {
        Move();
	}

    public void Move()
    {
        if (isDie) 
        {
            return;
        }
        my.Translate(Vector3.forward * moveSpeed * Time.deltaTime);
        my.localRotation = Quaternion.Lerp(my.localRotation, Quaternion.Euler(tagerRotation), rotateSpeed * Time.deltaTime);
        // Leaving this local x/z rectangle reports OnFishDie with the fish's name parsed as an
        // int, then deactivates the fish.
        if (my.localPosition.x < -1736 || my.localPosition.x > 2872 || my.localPosition.z < -1280 || my.localPosition.z > 1880)
        {
            UnityToLua.CallLua("OnFishDie", int.Parse(my.name), "0");
            this.gameObject.SetActive(false);
        }
        if (clickdis > 0)
        {
            // The double-click window counts down in unscaled time, and only while the fish is
            // alive, because Move returns early otherwise.
            clickdis -= Time.unscaledDeltaTime;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click within 2 seconds of the previous one counts as a double click. Clicks at 0 s and
        // 1.5 s fire OnDoubleClickFish, while a 2.5 s gap just restarts the window.
        if(clickdis>0)
        {
            UnityToLua.CallLua("OnDoubleClickFish",int.Parse(my.name),this.gameObject);
            clickdis = 0;
        }
        else
        {
            clickdis = 2;
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        UnityToLua.CallLua("CallUIEvent", "Down", "FightPanel", "BackPic/backbutton");
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        UnityToLua.CallLua("CallUIEvent", "Up", "FightPanel", "BackPic/backbutton");
    }
    void OnEnable()
    {
        // The Transform and Animator are looked up once, on the first enable.
        if (my == null)
        {
            my = transform;
            Am = my.GetComponentInChildren<Animator>();
        }
        if (Am != null && Am.parameters.Length>0)
        {
            Am.SetBool("die", false);
        }
        this.GetComponent<Collider>().enabled = true;
    }

    public void BeDie()
    {
        // The collider goes off first, so a dying fish takes no more clicks. Without Animator
        // parameters the fish is deactivated at once; otherwise it goes after one second.
        this.GetComponent<Collider>().enabled = false;
        isDie = true;
        if (Am != null && Am.parameters.Length>0)
        {
            Am.SetBool("die", true);
            this.StartCoroutine(WaitDisabled());
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }
    IEnumerator WaitDisabled()
    {
        yield return new WaitForSeconds(1);
        this.gameObject.SetActive(false);
    }

    private float ClampAngle(float angle, float minAngle, float maxAgnle)
    {
        if (angle <= -360)
        {
            angle += 360;
        }
        if (angle >= 360)
        {
            angle -= 360;
        }
        return Mathf.Clamp(angle, minAngle, maxAgnle);
    }
}
