/*
 * Task panel; back passes bt_room to UIManager.MessageHashDistribute and destroys this panel's
 * GameObject.
 */
using UnityEngine;
using FENVEVEX;

public class BYTask : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }
    public void back()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_room);
        Destroy(this.gameObject);
    }
    private void Update()
    {
    }
}
