// Stand-in for the version server: answers a ReqFullVersion with the big version it was started with
// and the highest AssetsList_<n>.ini served for the asked game.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;

public class VersionServer : LoopbackServer
{
    const int RecordSize = 32;
    readonly string root;
    readonly int bigVersion;

    public VersionServer(int port, string updateServerRoot, int bigVersion) : base(port)
    {
        root = updateServerRoot;
        this.bigVersion = bigVersion;
    }

    protected override void Serve(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                int length = BitConverter.ToInt16(ReadExactly(stream, 2), 0);
                byte[] request = ReadExactly(stream, length);
                int gameId = BitConverter.ToInt32(request, 4);
                int version = LatestVersion(gameId);
                byte[] reply = new byte[RecordSize];
                Array.Copy(request, reply, Math.Min(request.Length, RecordSize));
                BitConverter.GetBytes(version).CopyTo(reply, 8);
                BitConverter.GetBytes(version < 0 ? -1 : bigVersion).CopyTo(reply, 20);
                stream.Write(BitConverter.GetBytes((short)RecordSize), 0, 2);
                stream.Write(reply, 0, reply.Length);
                Console.WriteLine("version server: game " + gameId + " -> big " + (version < 0 ? -1 : bigVersion) + ", version " + version);
                // The client closes the link once it has the answer.
                stream.ReadByte();
            }
            catch (Exception e)
            {
                Console.WriteLine("version server: " + e.Message);
            }
        }
    }

    // 1 is the hall (folder 1); 1000 + g is game g.
    int LatestVersion(int gameId)
    {
        string folder = Path.Combine(root, (gameId > 1000 ? gameId - 1000 : gameId).ToString(), "Android");
        int latest = -1;
        if (Directory.Exists(folder))
        {
            foreach (string file in Directory.GetFiles(folder, "AssetsList_*.ini"))
            {
                Match m = Regex.Match(Path.GetFileName(file), @"^AssetsList_(\d+)\.ini$");
                if (m.Success)
                {
                    latest = Math.Max(latest, int.Parse(m.Groups[1].Value));
                }
            }
        }
        return latest;
    }

    static byte[] ReadExactly(Stream stream, int count)
    {
        byte[] data = new byte[count];
        stream.ReadExactly(data, 0, count);
        return data;
    }
}
