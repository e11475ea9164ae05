// Starts the stand-in servers on 127.0.0.1 until stdin closes or the process is stopped.
// Options: --root <UpdateServer folder> --version-port <n> --big-version <n> --game-port <n>
using System;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        string root = "UpdateServer";
        int versionPort = 8688, bigVersion = 1, gamePort = 9000;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--root": root = args[i + 1]; break;
                case "--version-port": versionPort = int.Parse(args[i + 1]); break;
                case "--big-version": bigVersion = int.Parse(args[i + 1]); break;
                case "--game-port": gamePort = int.Parse(args[i + 1]); break;
            }
        }
        VersionServer version = new VersionServer(versionPort, root, bigVersion);
        version.Start();
        GameServer game = new GameServer(gamePort);
        game.Start();
        Console.WriteLine("version server on 127.0.0.1:" + versionPort + ", game server on 127.0.0.1:" + gamePort);
        Thread.Sleep(Timeout.Infinite);
    }
}
