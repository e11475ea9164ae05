// Stand-in for UnityEngine's MonoBehaviour: script base class with coroutines and InvokeRepeating; messages come from the frame loop.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableSent;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return CoreScene.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return CoreScene.StartCoroutine(this, methodName, null, false);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return CoreScene.StartCoroutine(this, methodName, value, true);
        }

        // Stops the coroutines started on this behaviour by StartCoroutine(methodName).
        public void StopCoroutine(string methodName)
        {
            CoreScene.StopCoroutines(this, co => co.m_MethodName == methodName);
        }


        public void StopCoroutine(Coroutine routine)
        {
            CoreScene.StopCoroutines(this, co => co == routine);
        }

        public void StopAllCoroutines()
        {
            CoreScene.StopCoroutines(this, co => true);
        }

        // Calls methodName after time seconds, then every repeatRate seconds (scaled time).
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            CoreScene.InvokeRepeating(this, methodName, time, repeatRate);
        }
    }
}
