// Stand-in for Unity's prefab deserialisation: builds asset GameObjects from text, a line "<path>: <Component> <Component(field=value; ...)>" an object;
// a line "!<path>: ..." is an object saved inactive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unity's prefab files are YAML, linking objects by file ID and scripts by GUID; this text
    /// instead finds objects by path and component types by name, so renaming a type or an object
    /// breaks a prefab that names it.
    /// </summary>
    internal static class PrefabReader
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        // The root is named assetName; null (logged) when the text is malformed.
        internal static GameObject Read(string text, string assetName)
        {
            Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
            try
            {
                return Build(text, assetName, objects);
            }
            catch (Exception e)
            {
                Debug.LogError("Prefab " + assetName + " is malformed: " + e.Message);
                if (objects.ContainsKey(""))
                {
                    Object.DestroyImmediate(objects[""]);
                }
                return null;
            }
        }

        private static GameObject Build(string text, string assetName, Dictionary<string, GameObject> objects)
        {
            string rootName = null;
            List<KeyValuePair<Component, string>> settings = new List<KeyValuePair<Component, string>>();
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                int colon = line.IndexOf(':');
                if (colon <= 0)
                {
                    throw new FormatException("no \"path:\" in line \"" + line + "\"");
                }
                bool inactive = line[0] == '!';
                string path = line.Substring(0, colon).TrimStart('!').Trim();
                List<KeyValuePair<string, string>> listed = SplitComponents(line.Substring(colon + 1));
                Type[] transform = listed.Any(c => c.Key == "RectTransform") ? new[] { typeof(RectTransform) } : new Type[0];
                string relative;
                GameObject go;
                if (rootName == null)
                {
                    rootName = path;
                    relative = "";
                    go = GameObject.CreateAsset(assetName ?? path, transform);
                }
                else
                {
                    relative = path.StartsWith(rootName + "/", StringComparison.Ordinal) ? path.Substring(rootName.Length + 1) : path;
                    int slash = relative.LastIndexOf('/');
                    GameObject parent;
                    if (!objects.TryGetValue(slash < 0 ? "" : relative.Substring(0, slash), out parent))
                    {
                        throw new FormatException("the parent of \"" + path + "\" comes later or not at all");
                    }
                    go = GameObject.CreateAsset(relative.Substring(slash + 1), transform);
                    go.transform.SetParent(parent.transform, false);
                }
                objects[relative] = go;
                go.SetActive(!inactive);
                // A listed type already on the object (its Transform, or one added by [RequireComponent]) is used as it is.
                List<Component> claimed = new List<Component>();
                foreach (KeyValuePair<string, string> entry in listed)
                {
                    Type type = FindType(entry.Key);
                    Component component = typeof(Transform).IsAssignableFrom(type) ? go.transform : go.GetComponent(type);
                    if (component == null || (component.GetType() != type && component != go.transform) || claimed.Contains(component))
                    {
                        component = go.AddComponent(type);
                    }
                    claimed.Add(component);
                    if (entry.Value != null)
                    {
                        settings.Add(new KeyValuePair<Component, string>(component, entry.Value));
                    }
                }
            }
            if (rootName == null)
            {
                throw new FormatException("no objects");
            }
            foreach (KeyValuePair<Component, string> setting in settings)
            {
                foreach (string assignment in setting.Value.Split(';'))
                {
                    if (assignment.Trim().Length == 0)
                    {
                        continue;
                    }
                    int equals = assignment.IndexOf('=');
                    if (equals <= 0)
                    {
                        throw new FormatException("no \"field=value\" in \"" + assignment.Trim() + "\"");
                    }
                    Set(setting.Key, assignment.Substring(0, equals).Trim(), assignment.Substring(equals + 1).Trim(), objects, rootName);
                }
            }
            foreach (GameObject go in objects.Values)
            {
                foreach (Component component in go.GetComponents<Component>())
                {
                    FillEmpty(component);
                }
            }
            return objects[""];
        }

        // "A B(x=1; y=2) C" gives (A, null), (B, "x=1; y=2"), (C, null).
        private static List<KeyValuePair<string, string>> SplitComponents(string s)
        {
            List<KeyValuePair<string, string>> result = new List<KeyValuePair<string, string>>();
            int i = 0;
            while (i < s.Length)
            {
                if (char.IsWhiteSpace(s[i]))
                {
                    i++;
                    continue;
                }
                int start = i;
                while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '(')
                {
                    i++;
                }
                string name = s.Substring(start, i - start);
                string fields = null;
                if (i < s.Length && s[i] == '(')
                {
                    int depth = 0;
                    int open = i;
                    for (; i < s.Length; i++)
                    {
                        if (s[i] == '(')
                        {
                            depth++;
                        }
                        else if (s[i] == ')' && --depth == 0)
                        {
                            break;
                        }
                    }
                    if (i >= s.Length)
                    {
                        throw new FormatException("unclosed \"(\" after " + name);
                    }
                    fields = s.Substring(open + 1, i - open - 1);
                    i++;
                }
                if (name.Length == 0)
                {
                    throw new FormatException("a field list without a component");
                }
                result.Add(new KeyValuePair<string, string>(name, fields));
            }
            return result;
        }

        // Component types by full or short name in every loaded assembly that builds on the engine.
        private static Type FindType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found))
            {
                return found;
            }
            Assembly engine = typeof(Component).Assembly;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != engine && !assembly.GetReferencedAssemblies().Any(a => a.Name == engine.GetName().Name))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    if (type.FullName == name)
                    {
                        found = type;
                        break;
                    }
                    if (found == null && type.Name == name)
                    {
                        found = type;
                    }
                }
            }
            if (found == null)
            {
                throw new FormatException("unknown component " + name);
            }
            s_Types[name] = found;
            return found;
        }

        // Sets a field (public or private, in the type or a base) or else a settable property.
        private static void Set(Component component, string member, string value, Dictionary<string, GameObject> objects, string rootName)
        {
            // Unity would skip properties, private fields without SerializeField and fields marked
            // NonSerialized; any of these is set here.
            for (Type t = component.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(member, Members);
                if (field != null)
                {
                    field.SetValue(component, Convert(value, field.FieldType, objects, rootName));
                    return;
                }
                PropertyInfo property = t.GetProperty(member, Members);
                if (property != null && property.CanWrite)
                {
                    property.SetValue(component, Convert(value, property.PropertyType, objects, rootName));
                    return;
                }
            }
            throw new FormatException(component.GetType().Name + " has no field " + member);
        }

        private static GameObject Find(string path, Dictionary<string, GameObject> objects, string rootName)
        {
            GameObject go;
            if (path == rootName)
            {
                return objects[""];
            }
            if (objects.TryGetValue(path, out go) || (path.StartsWith(rootName + "/", StringComparison.Ordinal) && objects.TryGetValue(path.Substring(rootName.Length + 1), out go)))
            {
                return go;
            }
            throw new FormatException("no object " + path + " in the prefab");
        }

        private static float[] Floats(string value, int min, int max)
        {
            float[] parts = value.Split(',').Select(p => float.Parse(p.Trim(), CultureInfo.InvariantCulture)).ToArray();
            if (parts.Length < min || parts.Length > max)
            {
                throw new FormatException("\"" + value + "\" needs " + min + " to " + max + " numbers");
            }
            return parts.Concat(new float[max - parts.Length]).ToArray();
        }

        private static object Convert(string value, Type type, Dictionary<string, GameObject> objects, string rootName)
        {
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                // Elements are split on commas with no escaping, so a string element cannot hold a
                // comma, which Unity's YAML allows.
                string[] parts = value.Length == 0 ? new string[0] : value.Split(',');
                IList list = type.IsArray ? Array.CreateInstance(element, parts.Length) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < parts.Length; i++)
                {
                    object item = Convert(parts[i].Trim(), element, objects, rootName);
                    if (type.IsArray)
                    {
                        list[i] = item;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }
                return list;
            }
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
            {
                // "<path>:<Component>.<Method>" or "...<Method>(<argument>)": an Inspector-wired (persistent) listener, which clones keep.
                Events.UnityEventBase e = (Events.UnityEventBase)Activator.CreateInstance(type, true);
                int colon = value.IndexOf(':');
                int open = value.IndexOf('(');
                if (colon <= 0)
                {
                    throw new FormatException("no \"path:\" in listener " + value);
                }
                string call = open < 0 ? value.Substring(colon + 1) : value.Substring(colon + 1, open - colon - 1);
                Type componentType = FindType(call.Substring(0, call.LastIndexOf('.')));
                string methodName = call.Substring(call.LastIndexOf('.') + 1);
                // Unity can also wire a listener to a GameObject or another asset, and takes only
                // an int, float, string, bool or Object argument; here the target must be a
                // component in this prefab, and the one argument may be of any type Convert reads.
                MethodInfo method = componentType.GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (open < 0 ? 0 : 1));
                Component target = Find(value.Substring(0, colon), objects, rootName).GetComponent(componentType);
                if (method == null || target == null)
                {
                    throw new FormatException("no listener " + value);
                }
                e.AddPersistentListener(target, methodName, open < 0 ? null : Convert(value.Substring(open + 1, value.Length - open - 2), method.GetParameters()[0].ParameterType, objects, rootName), open >= 0);
                return e;
            }
            if (typeof(Object).IsAssignableFrom(type) && value.Length == 0)
            {
                return null;
            }
            if (type == typeof(GameObject))
            {
                return Find(value, objects, rootName);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                Component component = Find(value, objects, rootName).GetComponent(type);
                if (component == null)
                {
                    throw new FormatException(value + " has no " + type.Name);
                }
                return component;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                // Other assets (clips, sprites, fonts...) are blank ones with the given name.
                Object asset = (Object)Activator.CreateInstance(type, true);
                asset.name = value;
                return asset;
            }
            if (type == typeof(string))
            {
                return value;
            }
            if (type.IsEnum)
            {
                // Unity stores enums as integers; this accepts a member name in any letter case or
                // a number.
                return Enum.Parse(type, value, true);
            }
            if (type == typeof(Vector2))
            {
                float[] v = Floats(value, 2, 2);
                return new Vector2(v[0], v[1]);
            }
            if (type == typeof(Vector3))
            {
                float[] v = Floats(value, 2, 3);
                return new Vector3(v[0], v[1], v[2]);
            }
            if (type == typeof(Vector4))
            {
                float[] v = Floats(value, 2, 4);
                return new Vector4(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(Color))
            {
                float[] v = Floats(value + (value.Split(',').Length == 3 ? ",1" : ""), 4, 4);
                return new Color(v[0], v[1], v[2], v[3]);
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        // As Unity deserialises them, serialized strings, arrays and lists are never null.
        private static void FillEmpty(Component component)
        {
            for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(Members))
                {
                    bool serialized = (field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false)) || field.IsDefined(typeof(SerializeField), false);
                    // Unity also creates instances for null fields of serializable classes,
                    // UnityEvents among them; here those stay null unless the constructor or a
                    // listed setting filled them.
                    if (!serialized || field.IsInitOnly || field.IsLiteral || field.GetValue(component) != null)
                    {
                        continue;
                    }
                    Type type = field.FieldType;
                    if (type == typeof(string))
                    {
                        field.SetValue(component, "");
                    }
                    else if (type.IsArray)
                    {
                        field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                    }
                    else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        field.SetValue(component, Activator.CreateInstance(type));
                    }
                }
            }
        }
    }
}
