/*
 * Hooks the required Button in Start so that each click broadcasts buttonType through UIManager.
 * The literal null reaches handlers as a null argument array.
 */
using UnityEngine;
using FENVEVEX;
using UnityEngine.UI;

/// <summary>
/// UI按钮控制
/// </summary>
[RequireComponent(typeof(Button))]
public class UIButtonItem : MonoBehaviour {

    public UIButtonType buttonType;

	// Use this for initialization
	void Start ()
    {
        Button but = transform.GetComponent<Button>();
        but.onClick.AddListener(OnClick);
	}
	
	public void OnClick()
    {
        UIManager.MessageHashDistribute(buttonType, null);
    }
}
