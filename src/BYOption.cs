using UnityEngine;
using FENVEVEX;

/// <summary>
/// Options panel; Back goes back to the menu.
/// </summary>
public class BYOption : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }
    public void Back()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_menu);
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
