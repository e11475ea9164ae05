// Stand-in for the game server: frames are a 4-byte length then the body, and each frame it
// receives is sent back as it came.
using System;
using System.IO;
using System.Net.Sockets;

public class GameServer : LoopbackServer
{
    public GameServer(int port) : base(port)
    {
    }

    protected override void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                while (true)
                {
                    byte[] head = new byte[4];
                    stream.ReadExactly(head, 0, 4);
                    byte[] body = new byte[BitConverter.ToInt32(head, 0)];
                    stream.ReadExactly(body, 0, body.Length);
                    stream.Write(head, 0, 4);
                    stream.Write(body, 0, body.Length);
                }
            }
            catch (Exception e) when (e is IOException || e is EndOfStreamException)
            {
            }
        }
    }
}
