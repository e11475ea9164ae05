using UnityEngine;
using FENVEVEX;

/// <summary>
/// More-games panel, with the preview hidden until ShowGame is called.
/// </summary>
public class BYMoreGame : MonoBehaviour {

    public GameObject showgame;
	// Use this for initialization
	void Start () {
        showgame.SetActive(false);
	}

    public void ShowGame()
    {
        showgame.SetActive(true);
    }

    public void CloseShow()
    {
        showgame.SetActive(false);
    }

    public void BackMenu()
    {
        UIManager.MessageHashDistribute(UIButtonType.bt_menu);
        Destroy(this.gameObject);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
