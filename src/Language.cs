using UnityEngine;

using System.Collections.Generic;


/// <summary>
/// Holds the shared instance La. Loading is done by a DownLoadLanguage component, which must exist
/// in the scene.
/// </summary>
public class Language
{
    public delegate void RefreshLanguage();

    public event RefreshLanguage listenHand;

    public static Language La;
    public Font fonts;
    public AssetBundle assets;
    public int Index = 1;

    private Dictionary<string, string> languageDic = new Dictionary<string, string>();

    public static void Init()
    {
        La = new Language();
        // This only queues the name. GetLanguage returns empty strings until that bundle has
        // loaded.
        La.ChangeLanguage("chinese");
    }

    public void RefreshNow()
    {
        if (listenHand != null)
            listenHand();
    }

    public string GetLanguage(string key)
    {
        if (languageDic.ContainsKey(key))
        {
            return languageDic[key];
        }
        else
        {
            return string.Empty;
        }
    }


    public void SetLanguage(AssetBundle Asset)
    {
        assets = Asset;
        fonts = Asset.LoadAsset("font", typeof(Font)) as Font;
        languageDic.Clear();
        TextAsset keyAsset = Asset.LoadAsset("Language", typeof(TextAsset)) as TextAsset;

        // The first line is a header and is skipped. Each line is key,value; a line without a comma
        // is skipped. Text after a second comma is dropped, and a duplicate key throws from Add.
        string[] strs = keyAsset.text.Trim().Split('\n');
        for (int i = 1; i < strs.Length; i++)
        {
            string[] colums = strs[i].Split(',');
            if (colums.Length > 1)
                languageDic.Add(colums[0], colums[1]);

        }
        // Listeners are notified only after the font and the dictionary have been replaced.
        RefreshNow();

    }

    public void ChangeLanguage(string assetName)
    {
        DownLoadLanguage.downAsset = assetName;
    }


}
