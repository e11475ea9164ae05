/*
 * Forwards only pointer clicks to the Lua function CallUIEvent as "Click", with the inspector-set
 * panel and control names.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UnityClickButtonToLua : MonoBehaviour, IPointerClickHandler
{
    //Panle 名称 Ctrl 控件名称
    public string m_panelName;
    public string m_CtrlName;

    void Start()
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        UnityToLua.CallLua("CallUIEvent", "Click", m_panelName, m_CtrlName);
    }
}
