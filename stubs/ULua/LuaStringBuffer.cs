// Stand-in for ULua's LuaStringBuffer: the raw bytes of a Lua string, passed both ways unchanged.
public class LuaStringBuffer
{
    public byte[] buffer;

    public LuaStringBuffer(byte[] buffer)
    {
        this.buffer = buffer;
    }
}
