using UnityEngine;

/// <summary>
/// A download that Lua asked for: where from, who to call back, the RawImage to fill and where to save it.
/// </summary>
public class stURLInfo
{
    public string URL;
    public string backFuncName;
    public GameObject TextureObj;
    public string DownloadPath;
}
