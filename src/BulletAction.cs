/*
 * Moves a bullet across a bounded UI plane at 80 units per second, bouncing it off the edges and
 * optionally steering it toward a target fish, then reports a hit to Lua and deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class BulletAction : MonoBehaviour 
{

    public GameObject TargObj;

    private RectTransform my;
    private RectTransform rectT;

    public bool others = false;

    public Image image;
    public Sprite[] bulletSprites;

    public string LuaFuc = "OnBulletHitFish";

    private FishAction FA;
    private Vector3 point = new Vector3();

	void Start ()
    {
        my = this.transform.GetComponent<RectTransform>();
    }

	void Update ()
    {
        // Past x ±568 the heading is mirrored left-right, so 30° becomes 330°; past z ±320 it is
        // mirrored front-back, so 30° becomes 150°.
        if (my.anchoredPosition3D.x > 568 || my.anchoredPosition3D.x < -568)
        {
            my.transform.localEulerAngles = new Vector3(0, 360 - my.transform.localEulerAngles.y, 0);
        }

        if (my.anchoredPosition3D.z > 320 || my.anchoredPosition3D.z < -320)
        {
            my.transform.localEulerAngles = new Vector3(0, 180 - my.transform.localEulerAngles.y, 0);
        }

        if (my.localEulerAngles.x != 0)
        {
            my.transform.localEulerAngles = new Vector3(0, my.transform.localEulerAngles.y, 0);
        }

        // Clamping the bullet back inside the bounds keeps the bounce from firing again on the
        // next frame.
        my.anchoredPosition3D = new Vector3(Mathf.Clamp(my.anchoredPosition3D.x, -568, 568), 0, Mathf.Clamp(my.anchoredPosition3D.z, -320, 320));

        my.transform.Translate(Vector3.forward * 80 * Time.deltaTime);

        if (TargObj != null)
        {
            if (FA == null) FA = TargObj.GetComponent<FishAction>();
            if (rectT == null) rectT = TargObj.GetComponent<RectTransform>();

            // The target is dropped when its fish dies or leaves anchored x 1–1135 or z 1–639, and
            // the bullet then flies straight.
            if (FA.isDie || (rectT.anchoredPosition3D.x < 1 || rectT.anchoredPosition3D.x > 1135 || rectT.anchoredPosition3D.z < 1 || rectT.anchoredPosition3D.z > 639))
            {
                TargObj = null;
                rectT = null;
                FA = null;
                return;
            }
            else
                this.transform.LookAt(new Vector3(TargObj.transform.position.x, this.transform.position.y, TargObj.transform.position.z));
        }

        // Sprite 1 marks another player's bullet and sprite 0 the local player's.
        if (others)
        {
            image.sprite = bulletSprites[1];
        }
        else
            image.sprite = bulletSprites[0];
	}

    void OnTriggerEnter(Collider hit)
    {

        // With a target set, only a collision with that target counts; without one, the first
        // collider hit does. Only the local player's bullets report hits to Lua.
        if (TargObj != null)
        {
            if (hit.gameObject.Equals(TargObj))
            {
                if (!others)
                    UnityToLua.CallLua(LuaFuc, my.name, hit.gameObject);
                TargObj = null;
                FA = null;
                ToDisable();
            }
        }
        else
        {
            if (!others && hit != null)
                UnityToLua.CallLua(LuaFuc, my.name, hit.gameObject);
            TargObj = null;
            FA = null;
            ToDisable();
        }
    }

    private void ToDisable()
    {
        // 子弹爆炸特效
        UnityToLua.CreatResouce("TX_bullet", "UIS/Canvas/Panel/Bullets", my.anchoredPosition3D, new Vector3(1, 1, 1), Vector3.zero, true);
        
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Clearing the references here means a reactivated bullet starts without its old target.
    /// </summary>
    private void OnDisable()
    {
        TargObj = null;
        FA = null;
        rectT = null;
    }
}
