// Stand-in for the EventSystem's pointer input: stand-in-only calls that press, release, click and drag a GameObject.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class StandIn
    {
        // Press then release on target; the click goes out when the press and click handlers are the same object.
        public static void Click(GameObject target)
        {
            GameObject pressed = Press(target);
            Release(pressed);
            if (pressed != null && pressed == HandlerOf<IPointerClickHandler>(target))
            {
                Execute<IPointerClickHandler>(pressed, (h, e) => h.OnPointerClick(e), NewPointerEvent(new Vector2()));
            }
        }


        // One drag step: the pointer moves by delta and the nearest drag handler gets it.
        public static void Drag(GameObject target, Vector2 delta)
        {
            Vector3 moved = Input.mousePosition + new Vector3(delta.x, delta.y, 0f);
            SetMousePosition(moved);
            Execute<IDragHandler>(HandlerOf<IDragHandler>(target), (h, e) => h.OnDrag(e), NewPointerEvent(delta));
        }

        // Pointer down goes to the nearest object handling it; the press belongs to that object, or else
        // to the nearest click handler. Returns the pressed object, or null.
        private static GameObject Press(GameObject target)
        {
            GameObject down = HandlerOf<IPointerDownHandler>(target);
            Execute<IPointerDownHandler>(down, (h, e) => h.OnPointerDown(e), NewPointerEvent(new Vector2()));
            return down ?? HandlerOf<IPointerClickHandler>(target);
        }

        private static void Release(GameObject pressed)
        {
            Execute<IPointerUpHandler>(pressed, (h, e) => h.OnPointerUp(e), NewPointerEvent(new Vector2()));
        }

        private static PointerEventData NewPointerEvent(Vector2 delta)
        {
            Vector3 p = Input.mousePosition;
            PointerEventData e = new PointerEventData();
            e.position = new Vector2(p.x, p.y);
            e.delta = delta;
            return e;
        }

        // As ExecuteEvents.GetEventHandler: the object itself or its nearest parent with an enabled
        // component of type T on an active object.
        private static GameObject HandlerOf<T>(GameObject target) where T : class
        {
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (c is T && Receives(c))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }

        private static bool Receives(Component c)
        {
            Behaviour b = c as Behaviour;
            return c.gameObject.activeInHierarchy && (b == null || b.enabled);
        }

        // Runs the handler on every receiving component of the object; as the EventSystem does, an
        // exception in one handler is logged and the others still run.
        private static void Execute<T>(GameObject go, Action<T, PointerEventData> call, PointerEventData eventData) where T : class
        {
            if (go == null)
            {
                return;
            }
            foreach (Component c in go.GetComponents<Component>())
            {
                T handler = c as T;
                if (handler == null || !Receives(c))
                {
                    continue;
                }
                try
                {
                    call(handler, eventData);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex);
                }
            }
        }
    }
}
