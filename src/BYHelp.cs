/*
 * Help panel that shows one page of objs at a time and returns to bt_menu on Back.
 */
using UnityEngine;
using UnityEngine.UI;
using FENVEVEX;

public class BYHelp : MonoBehaviour {

    public ToggleGroup TG;
    public GameObject[] objs;
	// Use this for initialization
	void Start () 
    {
	
	}

    /// <summary>
    /// Activates only objs[id]: with four pages and id 2, pages 0, 1 and 3 are hidden, and an id
    /// outside the array hides every page.
    /// </summary>
    public void GameToggeChange(int id)
    {
        for (int i = 0; i < objs.Length; i++)
        {
            if (i == id)
            {
                objs[i].SetActive(true);
            }
            else
            {
                objs[i].SetActive(false);
            }
        }
    }
	
    public void Back()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_menu);
        Destroy(this.gameObject);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
