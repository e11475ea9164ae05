/*
 * Broadcasts UI button events through a static event: MessageHashDistribute passes a UIButtonType
 * and any extra arguments to every subscribed ButtonHandler. It does nothing when there are no
 * subscribers.
 */
using UnityEngine;
using UnityEngine.UI;


namespace FENVEVEX
{
    /// <summary>
    /// UI管理
    /// </summary>
    public class UIManager : MonoBehaviour {

        public delegate void ButtonHandler(UIButtonType e, object[] h);

        public static event ButtonHandler HashListener;

        public static void MessageHashDistribute(UIButtonType type, params object[] h)
        {
            if (HashListener != null)
            {
                HashListener(type, h);
            }
        }
    }
}
