// Stand-in for UnityEngine's Object: names, destroyed objects comparing equal to null, Instantiate, Destroy and FindObjectOfType.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value ?? "";
        }

        // A destroyed object, or a component that was never attached to a GameObject, counts as null.
        internal virtual bool IsAlive
        {
            get { return !m_Destroyed; }
        }

        internal static bool IsNull(Object o)
        {
            return (object)o == null || !o.IsAlive;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return IsAlive ? name + " (" + GetType().FullName + ")" : "null";
        }

        internal Object ShallowCopy()
        {
            return (Object)MemberwiseClone();
        }

        public static Object Instantiate(Object original)
        {
            return CoreScene.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return CoreScene.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)CoreScene.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)CoreScene.Instantiate(original, parent);
        }

        // Destruction happens at the end of the frame, or t seconds (scaled time) later.
        public static void Destroy(Object obj)
        {
            CoreScene.ScheduleDestroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            CoreScene.ScheduleDestroy(obj, t);
        }

        public static void DestroyObject(Object obj)
        {
            CoreScene.ScheduleDestroy(obj, 0f);
        }

        public static void DestroyObject(Object obj, float t)
        {
            CoreScene.ScheduleDestroy(obj, t);
        }

        // Destroys at once, with the same messages as Destroy.
        public static void DestroyImmediate(Object obj)
        {
            CoreScene.DestroyNow(obj);
        }

        // The stand-in has one scene and never loads another, so every object already survives.
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            return CoreScene.FindObjectOfType(type);
        }
    }
}
