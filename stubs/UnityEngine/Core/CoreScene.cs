// Stand-in for the engine's scene runtime: the live objects, script messages by reflection, activation, coroutines, invokes, destruction and Instantiate's cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class CoreScene
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static double s_FixedTime;

        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double next;
            internal float rate;
        }

        // ---- messages ----

        // The most derived instance method of that name with at most one parameter, public or not.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Methods)
            {
                Dictionary<string, MethodInfo> byName;
                if (!s_Methods.TryGetValue(type, out byName))
                {
                    byName = new Dictionary<string, MethodInfo>();
                    s_Methods[type] = byName;
                }
                MethodInfo found;
                if (byName.TryGetValue(name, out found))
                {
                    return found;
                }
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                byName[name] = found;
                return found;
            }
        }

        // Calls a script method; an exception it throws is logged and the caller carries on.
        internal static object Call(Component target, MethodInfo method, object arg, bool hasArg)
        {
            ParameterInfo[] ps = method.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new object[] { hasArg ? arg : (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogError("Failed to call " + target.GetType().Name + "." + method.Name + ": " + e.Message);
            }
            return null;
        }

        internal static object Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            return m == null ? null : Call(mb, m, null, false);
        }

        internal static void SendMessage(GameObject go, string name, object value, bool hasArg)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || !mb.IsAlive)
                {
                    continue;
                }
                MethodInfo m = FindMethod(mb.GetType(), name);
                if (m != null)
                {
                    received = true;
                    Call(mb, m, value, hasArg);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        static bool Live(MonoBehaviour mb)
        {
            return mb.IsAlive && mb.m_Awoken && mb.m_GameObject.activeInHierarchy;
        }

        static void Broadcast(string name)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.m_Enabled && Live(mb))
                {
                    MethodInfo m = FindMethod(mb.GetType(), name);
                    if (m != null)
                    {
                        Call(mb, m, null, false);
                    }
                }
            }
        }

        internal static void SendToAll(string name, object arg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (Live(mb))
                {
                    MethodInfo m = FindMethod(mb.GetType(), name);
                    if (m != null)
                    {
                        Call(mb, m, arg, arg != null);
                    }
                }
            }
        }

        // ---- components and activation ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.Name));
                return null;
            }
            if (go.m_Destroyed)
            {
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null)
                {
                    AddComponent(go, req.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform))
                {
                    ReplaceTransform(go, new RectTransform());
                }
                return type.IsInstanceOfType(go.m_Transform) ? go.m_Transform : null;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !go.m_IsAsset)
            {
                s_Behaviours.Add(mb);
                if (go.activeInHierarchy)
                {
                    Wake(mb);
                }
            }
            return c;
        }

        static void ReplaceTransform(GameObject go, Transform replacement)
        {
            Transform old = go.m_Transform;
            replacement.CopyFrom(old);
            replacement.m_GameObject = go;
            replacement.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                List<Transform> siblings = old.m_Parent.m_Children;
                siblings[siblings.IndexOf(old)] = replacement;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = replacement;
                replacement.m_Children.Add(child);
            }
            go.m_Components[go.m_Components.IndexOf(old)] = replacement;
            go.m_Transform = replacement;
            old.m_Destroyed = true;
        }

        // Awake once, then OnEnable if enabled, while the object stays active.
        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_EnableSent && mb.IsAlive && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableSent = true;
                Send(mb, "OnEnable");
            }
        }

        // go and its descendants, pre-order; activeOnly skips inactive children and their subtrees.
        static void CollectTree(GameObject go, List<GameObject> list, bool activeOnly)
        {
            list.Add(go);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (!activeOnly || child.m_GameObject.m_ActiveSelf)
                {
                    CollectTree(child.m_GameObject, list, activeOnly);
                }
            }
        }

        // go's activeInHierarchy changed to active: wake (or disable and stop) its active subtree.
        internal static void ActiveChanged(GameObject go, bool active)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, true);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || !mb.IsAlive)
                    {
                        continue;
                    }
                    if (active)
                    {
                        if (g.activeInHierarchy)
                        {
                            Wake(mb);
                        }
                    }
                    else
                    {
                        if (mb.m_EnableSent)
                        {
                            mb.m_EnableSent = false;
                            Send(mb, "OnDisable");
                        }
                        StopCoroutines(mb, co => true);
                    }
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.IsAlive || !mb.m_Awoken || !mb.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.m_Enabled && !mb.m_EnableSent)
            {
                mb.m_EnableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.m_Enabled && mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        // A scene object put under an asset becomes part of the asset.
        internal static void MakeAsset(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, false);
            foreach (GameObject g in tree)
            {
                g.m_IsAsset = true;
                s_Objects.Remove(g);
                foreach (Component c in g.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        s_Behaviours.Remove(mb);
                    }
                }
            }
        }

        // ---- lookup ----

        internal static GameObject Find(string name)
        {
            string path = name.Trim('/');
            if (path.Length == 0)
            {
                return null;
            }
            string[] parts = path.Split('/');
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (parts.Length == 1)
                {
                    if (go.name == path && go.activeInHierarchy)
                    {
                        return go;
                    }
                }
                else if (go.m_Transform.m_Parent == null && go.name == parts[0] && go.m_ActiveSelf)
                {
                    Transform found = Transform.FindPath(go.m_Transform, parts, 1, true);
                    if (found != null)
                    {
                        return found.m_GameObject;
                    }
                }
            }
            return null;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.activeInHierarchy || go.m_Destroyed)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                Component c = go.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName, object value, bool hasArg)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = Call(mb, m, value, hasArg) as IEnumerator;
            return routine == null ? null : StartCoroutine(mb, routine, methodName);
        }

        // Runs the routine to its first yield at once; it goes on in the frame loop.
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            if (!mb.IsAlive || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.m_Owner = mb;
            co.m_Routine = routine;
            co.m_MethodName = methodName;
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Stopped)
            {
                bool more;
                try
                {
                    more = co.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (co.m_Stopped)
                {
                    return;
                }
                if (!more)
                {
                    co.m_Done = true;
                    s_Coroutines.Remove(co);
                    return;
                }
                object y = co.m_Routine.Current;
                Coroutine child = y as Coroutine;
                IEnumerator nested = y as IEnumerator;
                if (nested != null && !(y is CustomYieldInstruction))
                {
                    child = StartCoroutine(co.m_Owner, nested, null);
                    if (child == null)
                    {
                        continue;
                    }
                }
                if (child != null)
                {
                    if (child.m_Done)
                    {
                        continue;
                    }
                    co.m_Wait = child;
                    return;
                }
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                WaitForSeconds seconds = y as WaitForSeconds;
                co.m_WaitUntil = seconds == null ? 0.0 : StandIn.s_Time + seconds.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.m_Wait;
            Coroutine child = w as Coroutine;
            if (child != null)
            {
                return child.m_Done;
            }
            if (Time.frameCount <= co.m_WaitFrame)
            {
                return false;
            }
            if (w is WaitForSeconds)
            {
                return StandIn.s_Time >= co.m_WaitUntil;
            }
            CustomYieldInstruction custom = w as CustomYieldInstruction;
            if (custom != null)
            {
                return !custom.keepWaiting;
            }
            // Any other yielded value, including WaitForEndOfFrame and WaitForFixedUpdate, resumes
            // in the coroutine pass of the next frame; Unity resumes those at the end of the
            // current frame or after the next FixedUpdate.
            AsyncOperation op = w as AsyncOperation;
            return op == null || op.isDone;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Stopped || co.m_Done)
                {
                    continue;
                }
                if (!co.m_Owner.IsAlive)
                {
                    Stop(co);
                    continue;
                }
                bool ready;
                try
                {
                    ready = Ready(co);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop(co);
                    continue;
                }
                if (ready)
                {
                    co.m_Wait = null;
                    Advance(co);
                }
            }
        }

        static void Stop(Coroutine co)
        {
            co.m_Stopped = true;
            s_Coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == (object)mb && match(co))
                {
                    Stop(co);
                }
            }
        }

        internal static void InvokeRepeating(MonoBehaviour mb, string methodName, float time, float repeatRate)
        {
            Invocation inv = new Invocation();
            inv.owner = mb;
            inv.method = methodName;
            inv.next = StandIn.s_Time + time;
            inv.rate = repeatRate;
            s_Invokes.Add(inv);
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (!inv.owner.IsAlive)
                {
                    s_Invokes.Remove(inv);
                    continue;
                }
                if (StandIn.s_Time < inv.next)
                {
                    continue;
                }
                MethodInfo m = FindMethod(inv.owner.GetType(), inv.method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                    s_Invokes.Remove(inv);
                    continue;
                }
                if (inv.rate > 0f)
                {
                    inv.next += inv.rate;
                }
                else
                {
                    s_Invokes.Remove(inv);
                }
                Call(inv.owner, m, null, false);
            }
        }

        // ---- the frame ----

        internal static void RunFrame()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started && mb.m_Enabled && Live(mb))
                {
                    mb.m_Started = true;
                    IEnumerator routine = Send(mb, "Start") as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(mb, routine, null);
                    }
                }
            }
            float dt = Time.deltaTime;
            s_FixedTime += dt;
            // There is no cap like Unity's Time.maximumDeltaTime, so a long frame runs every
            // FixedUpdate step it owes. For example, dt 0.5 with a fixedDeltaTime of 0.02 gives 25
            // steps.
            while (Time.fixedDeltaTime > 0f && s_FixedTime >= Time.fixedDeltaTime)
            {
                s_FixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
            }
            Time.deltaTime = dt;
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            Broadcast("LateUpdate");
            // OnGUI is sent once per frame with no GUI event set up; Unity calls OnGUI several
            // times per frame, once for each event such as Layout and Repaint.
            Broadcast("OnGUI");
            RunDestroys();
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, t > 0f ? StandIn.s_Time + t : double.MinValue));
        }

        static void RunDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                List<Object> due = new List<Object>();
                for (int i = s_PendingDestroy.Count - 1; i >= 0; i--)
                {
                    if (s_PendingDestroy[i].Value <= StandIn.s_Time)
                    {
                        due.Insert(0, s_PendingDestroy[i].Key);
                        s_PendingDestroy.RemoveAt(i);
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object obj in due)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            // An asset object is destroyed like a scene object, with only OnDestroy skipped; Unity
            // refuses Destroy on assets and logs an error.
            if (go != null)
            {
                DestroyGameObject(go);
            }
            else if (component is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + component.name + "'. Destroy the game object instead.");
            }
            else if (component != null)
            {
                DestroyComponent(component);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                ActiveChanged(go, false);
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree, false);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.m_Awoken && !g.m_IsAsset)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null)
                    {
                        StopCoroutines(mb, co => true);
                        s_Behaviours.Remove(mb);
                    }
                    c.m_Destroyed = true;
                }
                g.m_Destroyed = true;
                s_Objects.Remove(g);
            }
            Transform parent = go.m_Transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
            }
        }

        /// <summary>
        /// The component is removed even when another component on the object names its type in
        /// RequireComponent; Unity logs an error and keeps a component that others depend on.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !c.m_GameObject.m_IsAsset)
            {
                if (mb.m_EnableSent)
                {
                    mb.m_EnableSent = false;
                    Send(mb, "OnDisable");
                }
                if (mb.m_Awoken)
                {
                    Send(mb, "OnDestroy");
                }
                StopCoroutines(mb, co => true);
                s_Behaviours.Remove(mb);
            }
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        // ---- Instantiate ----

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            if (source == null && original is Component)
            {
                source = ((Component)original).m_GameObject;
            }
            if (source == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<Component> sources = new List<Component>();
            GameObject root = CloneTree(source, map, sources);
            foreach (Component c in sources)
            {
                if (!(c is Transform))
                {
                    CopyFields(c, map[c], c.GetType(), map, 0);
                }
            }
            root.name = source.name + "(Clone)";
            Transform rt = root.m_Transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
            }
            else
            {
                rt.m_LocalPosition = source.m_Transform.position;
                rt.m_LocalRotation = source.m_Transform.rotation;
            }
            bool asset = parent != null && parent.m_GameObject.m_IsAsset;
            List<GameObject> tree = new List<GameObject>();
            CollectTree(root, tree, false);
            foreach (GameObject g in tree)
            {
                g.m_IsAsset = asset;
                if (!asset)
                {
                    s_Objects.Add(g);
                    foreach (Component c in g.m_Components)
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null)
                        {
                            s_Behaviours.Add(mb);
                        }
                    }
                }
            }
            if (root.activeInHierarchy)
            {
                ActiveChanged(root, true);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject go = GameObject.CreateBare(source.name);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.isStatic = source.isStatic;
            map[source] = go;
            foreach (Component c in source.m_Components)
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                Transform t = copy as Transform;
                if (t != null)
                {
                    t.CopyFrom((Transform)c);
                    go.m_Transform = t;
                }
                Behaviour b = copy as Behaviour;
                if (b != null)
                {
                    b.m_Enabled = ((Behaviour)c).m_Enabled;
                }
                go.m_Components.Add(copy);
                map[c] = copy;
                sources.Add(c);
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.m_GameObject, map, sources);
                childCopy.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        static readonly Assembly s_Engine = typeof(Object).Assembly;

        // Copies the serialised fields: public or [SerializeField] ones of scripts, every field of
        // the stand-in's own types; the base classes' bookkeeping is not copied.
        static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == s_Engine;
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !Serializable(f.FieldType))
                    {
                        continue;
                    }
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Element(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Element(t.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || t.ContainsGenericParameters)
            {
                return false;
            }
            if (t.Assembly == s_Engine)
            {
                return true;
            }
            if (t.Assembly == typeof(object).Assembly || t.IsGenericType)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool Element(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(t);
        }

        // Object references into the copied hierarchy point at the copies; other values are copied
        // by value, as serialisation does (null strings, arrays and lists come out empty).
        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object copy;
                Object o = value as Object;
                return o != null && map.TryGetValue(o, out copy) ? copy : value;
            }
            if (type == typeof(string))
            {
                return value ?? "";
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (type.IsArray)
            {
                Type e = type.GetElementType();
                Array source = value as Array;
                Array result = Array.CreateInstance(e, source == null ? 0 : source.Length);
                for (int i = 0; i < result.Length; i++)
                {
                    result.SetValue(CopyValue(source.GetValue(i), e, map, depth + 1), i);
                }
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type e = type.GetGenericArguments()[0];
                IList result = (IList)Activator.CreateInstance(type);
                if (value != null)
                {
                    foreach (object item in (IList)value)
                    {
                        result.Add(CopyValue(item, e, map, depth + 1));
                    }
                }
                return result;
            }
            if (type.IsValueType)
            {
                if (type.Assembly == s_Engine)
                {
                    return value;
                }
                object box = Activator.CreateInstance(type);
                CopyFields(value, box, type, map, depth + 1);
                return box;
            }
            // A null field of a Serializable class stays null in the clone. Unity's serializer
            // gives such a field a fresh default instance.
            if (value == null || depth > 7)
            {
                return null;
            }
            // The copy is made from the value's runtime type, so subclass data survives; Unity's
            // serializer, without SerializeReference, copies only the field's declared type.
            Type actual = value.GetType();
            object instance;
            try
            {
                instance = Activator.CreateInstance(actual, true);
            }
            catch (MissingMethodException)
            {
                instance = RuntimeHelpers.GetUninitializedObject(actual);
            }
            CopyFields(value, instance, actual, map, depth + 1);
            return instance;
        }
    }
}
