/*
 * Forwards click, press, release and drag pointer events on this element to the Lua function
 * CallUIEvent through UnityToLua, passing the event kind with the panel and control names set in
 * the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UnityButtonToLua : MonoBehaviour,
                IDragHandler, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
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

    public void OnPointerDown(PointerEventData eventData)
    {
        UnityToLua.CallLua("CallUIEvent", "Down", m_panelName, m_CtrlName);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        UnityToLua.CallLua("CallUIEvent", "Up", m_panelName, m_CtrlName);
    }

    /// <summary>
    /// OnDrag fires on each pointer movement during a drag, so Lua receives many "Drag" calls for
    /// one drag.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        UnityToLua.CallLua("CallUIEvent", "Drag", m_panelName, m_CtrlName);
    }

}
