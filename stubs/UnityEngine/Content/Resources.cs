// Stand-in for UnityEngine's Resources: Load(path) reads the prefab Application.dataPath + "/Resources/" + path + ".prefab".
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, GameObject> s_Loaded = new Dictionary<string, GameObject>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        // Null for an unknown path or another type; the same asset object on every call.
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (!systemTypeInstance.IsAssignableFrom(typeof(GameObject)))
            {
                return null;
            }
            string file = Application.dataPath + "/Resources/" + path + ".prefab";
            GameObject asset;
            if (s_Loaded.TryGetValue(file, out asset) && asset != null)
            {
                return asset;
            }
            if (!File.Exists(file))
            {
                return null;
            }
            asset = PrefabReader.Read(File.ReadAllText(file), Path.GetFileName(path));
            s_Loaded[file] = asset;
            return asset;
        }
    }
}
