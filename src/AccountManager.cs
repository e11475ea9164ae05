/*
 * Keeps account values as strings in a dictionary. AddAccountData inserts or overwrites a key,
 * GetAccountData returns an empty string for a missing key, and Record asks Lua to run
 * RecordAccountData.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccountManager
{
    public static AccountManager AManager;
    public Dictionary<string, string> m_AccountData = new Dictionary<string, string>();
    public AccountManager()
    { }

    public void AddAccountData(string key, string value)
    {
        if (m_AccountData.ContainsKey(key))
        {
            m_AccountData[key] = value;
        }
        else
        {
            m_AccountData.Add(key, value);
        }
    }
    public string GetAccountData(string key)
    {
        if (m_AccountData.ContainsKey(key))
        {
            return m_AccountData[key];
        }
        return string.Empty;
    }
    public void Record()
    {
        UnityToLua.CallLua("RecordAccountData");
    }
}
