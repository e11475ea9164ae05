// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass: calls into the device's Java side, which here is
// only UnityPlayer and its current activity (StandInActivity).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        private readonly string m_ClassName;

        internal AndroidJavaObject(string className)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Invoke(methodName, args);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            return (FieldType)GetStaticField(fieldName);
        }

        // A Java method or field that does not exist fails as JNI reports it.
        internal virtual object Invoke(string methodName, object[] args)
        {
            throw new InvalidOperationException("java.lang.NoSuchMethodError: no method " + methodName + " in " + m_ClassName);
        }

        internal virtual object GetStaticField(string fieldName)
        {
            throw new InvalidOperationException("java.lang.NoSuchFieldError: no static field " + fieldName + " in " + m_ClassName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        private const string UnityPlayer = "com.unity3d.player.UnityPlayer";

        public AndroidJavaClass(string className) : base(className)
        {
            // Only UnityPlayer resolves here, where Unity finds any class on the device and throws
            // AndroidJavaException, not InvalidOperationException, for a missing one.
            if (className != UnityPlayer)
            {
                throw new InvalidOperationException("java.lang.ClassNotFoundException: " + className);
            }
        }

        internal override object GetStaticField(string fieldName)
        {
            if (fieldName == "currentActivity")
            {
                return StandInActivity.Current;
            }
            return base.GetStaticField(fieldName);
        }
    }
}
