// Stand-in for UnityEngine.Events' UnityEvent, UnityEvent<T0> and their base: lists of runtime listeners and Inspector-wired (persistent) ones.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    // A listener wired in the Inspector: a public method of an object, with one fixed argument if it takes one.
    [Serializable]
    internal class PersistentCall
    {
        public Object target;
        public string methodName;
        public bool takesArgument;
        public Object objectArgument;
        public string argument;
    }

    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Calls = new List<Delegate>();
        // Serialized data, so Instantiate copies them (onto the clone's objects); runtime listeners are not copied.
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentListener(Object target, string methodName, object argument, bool takesArgument)
        {
            PersistentCall call = new PersistentCall();
            call.target = target;
            call.methodName = methodName;
            call.takesArgument = takesArgument;
            call.objectArgument = argument as Object;
            call.argument = argument is Object ? null : System.Convert.ToString(argument, CultureInfo.InvariantCulture);
            m_PersistentCalls.Add(call);
        }

        // As Unity: the persistent listeners run first; one whose target is destroyed is skipped.
        protected void InvokePersistent()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (call.target == null)
                {
                    continue;
                }
                MethodInfo method = call.target.GetType().GetMethods().First(m => m.Name == call.methodName && m.GetParameters().Length == (call.takesArgument ? 1 : 0));
                object[] args = null;
                if (call.takesArgument)
                {
                    Type type = method.GetParameters()[0].ParameterType;
                    args = new object[] { typeof(Object).IsAssignableFrom(type) ? call.objectArgument : System.Convert.ChangeType(call.argument, type, CultureInfo.InvariantCulture) };
                }
                method.Invoke(call.target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
        }

        protected void AddCall(Delegate call)
        {
            m_Calls.Add(call);
        }


        // Listeners added while the event runs take effect from the next Invoke.
        protected Delegate[] Calls()
        {
            return m_Calls.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }


        public void Invoke()
        {
            InvokePersistent();
            foreach (Delegate call in Calls())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }


        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (Delegate call in Calls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
