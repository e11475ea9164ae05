/*
 * Mail panel; Back passes bt_room to UIManager.MessageHashDistribute and destroys this panel's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using FENVEVEX;

public class BYEmail : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
    }
    public void Back()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_room);
        Destroy(this.gameObject);
    }
    private void Update()
    {

    }
}
