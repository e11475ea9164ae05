/// <summary>
/// A tick that Lua registered: its id, its time, whether it fires once, and whether it is waiting now.
/// </summary>
public class stTickInfo
{
    public int nId;
    public float fTime;
    public bool bOnce;
    public bool bExcuted;
}
