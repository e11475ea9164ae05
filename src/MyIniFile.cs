/*
 * Reads INI-style text passed in as a string, splitting lines on '\r' only and trimming them,
 * which also drops the '\n' of "\r\n" endings. Any line holding both '[' and ']' counts as a
 * header. A section starts at the line whose trimmed text equals "[name]" and ends at the next
 * header. Each static method rescans the whole text and keeps no state between calls.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MyIniFile
{
    public MyIniFile()
    {

    }
    /// <summary>
    /// Clears the list, then adds each header line trimmed, brackets included, such as "[Option]".
    /// </summary>
    public static void GetAllSections(string fileStrs, ref System.Collections.Generic.List<string> strs)
    {
        strs.Clear();
        string[] strArray = fileStrs.Split('\r');
        for (int i = 0; i < strArray.Length; ++i)
        {
            if ((strArray[i].Contains("[") && strArray[i].Contains("]")))
            {
                strs.Add(strArray[i].Trim());
            }
        }
    }
    public static void GetAllSectionsItems(string fileStrs, string sections, ref System.Collections.Generic.Dictionary<string, string> dic)
    {
        dic.Clear();
        string[] strArray = fileStrs.Split('\r');
        bool bBegin = false;
        for (int i = 0; i < strArray.Length; ++i)
        {
            if (bBegin)
            {
                if (strArray[i].Contains("[") && strArray[i].Contains("]"))
                {
                    bBegin = false;
                }
                else
                {
                    if (strArray[i].Contains("="))
                    {
                        // "Url=a=b" splits into key "Url" and value "a"; a repeated key keeps the
                        // later value.
                        string[] values = strArray[i].Trim().Split('=');
                        if (dic.ContainsKey(values[0]))
                        {
                            dic[values[0]] = values[1];
                        }
                        else
                        {
                            dic.Add(values[0], values[1]);
                        }
                    }
                }
            }
            if (strArray[i].Trim().Equals("[" + sections + "]"))
            {
                bBegin = true;
            }
        }
    }
    public static void GetSectionsValue(string fileStrs, string sections, string key, ref string value)
    {
        value = string.Empty;
        string[] strArray = fileStrs.Split('\r');
        bool bBegin = false;

        for (int i = 0; i < strArray.Length; ++i)
        {
            if (bBegin)
            {
                if (strArray[i].Contains("[") && strArray[i].Contains("]"))
                {
                    bBegin = false;
                }
                else
                {
                    // Needs "key=" with no space before the equals sign, and the first match wins.
                    // "VersionUrl=pkg/game.apk" gives "pkg/game.apk"; the value stays empty if
                    // nothing matches.
                    if ((strArray[i].Trim().Length > 0)
                        && (strArray[i].Trim().StartsWith(key + "=")))
                    {
                        value = (strArray[i].Trim().Replace(key + "=", string.Empty));
                        break;
                    }
                }
            }
            if (strArray[i].Trim().Equals("[" + sections + "]"))
            {
                bBegin = true;
            }
        }
    }
}
