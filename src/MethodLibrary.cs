using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Text.Json;

/// <summary>
/// Shared helpers: paths, platform, vector parsing, time text and saved data.
/// </summary>
public class MethodLibrary
{
    // 可写数据目录
    public static string ApplicationPath()
    {
        return Application.persistentDataPath;
    }

    public static RuntimePlatform GetPlaform()
    {
        return Application.platform;
    }

    // "x,y,z" 转 Vector3
    public static Vector3 StrToVec3(string str)
    {
        string[] values = str.Split(',');
        return new Vector3(float.Parse(values[0]), float.Parse(values[1]), float.Parse(values[2]));
    }

    public static string ArrayToString(string[] strs)
    {
        return string.Join(",", strs);
    }

    // 秒 转 hh:mm:ss
    public static string ConTime(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>
    /// The type's name is saved on the first line, so LoadData gives back the same type.
    /// </summary>
    public static void SaveData(object obj, string folder, string name)
    {
        Directory.CreateDirectory(folder);
        JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        File.WriteAllText(folder + name, obj.GetType().AssemblyQualifiedName + "\n" + JsonSerializer.Serialize(obj, obj.GetType(), options), Encoding.UTF8);
    }

    public static object LoadData(string folder, string name)
    {
        if (!File.Exists(folder + name))
        {
            return null;
        }
        string[] lines = File.ReadAllText(folder + name, Encoding.UTF8).Split(new char[] { '\n' }, 2);
        Type type = Type.GetType(lines[0]);
        if (type == null || lines.Length < 2)
        {
            return null;
        }
        return JsonSerializer.Deserialize(lines[1], type, new JsonSerializerOptions { IncludeFields = true });
    }
}
