// The stand-in servers' shared part: a TCP listener on 127.0.0.1 that serves each client on its own thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public abstract class LoopbackServer
{
    readonly TcpListener listener;

    protected LoopbackServer(int port)
    {
        listener = new TcpListener(IPAddress.Loopback, port);
    }

    public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

    public void Start()
    {
        listener.Start();
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception e) when (e is SocketException || e is InvalidOperationException)
            {
            }
        }) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Stop();
    }

    protected abstract void Serve(TcpClient client);
}
