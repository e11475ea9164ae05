// Stand-in for UnityEngine's Ping: a real ICMP echo sent asynchronously; time is the round trip in ms (-1 until done or on failure).
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private readonly System.Net.NetworkInformation.Ping m_Ping = new System.Net.NetworkInformation.Ping();
        private volatile bool m_Done;
        private int m_Time = -1;

        /// <summary>
        /// Unlike Unity, which accepts only IP addresses, System.Net also resolves host names here,
        /// and a reply is awaited for at most five seconds.
        /// </summary>
        public Ping(string address)
        {
            Task.Run(async () =>
            {
                try
                {
                    PingReply reply = await m_Ping.SendPingAsync(address, 5000);
                    if (reply.Status == IPStatus.Success)
                    {
                        m_Time = (int)reply.RoundtripTime;
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log("Ping " + address + " failed: " + e.Message);
                }
                finally
                {
                    m_Done = true;
                }
            });
        }

        public bool isDone
        {
            get { return m_Done; }
        }

        public int time
        {
            get { return m_Done ? m_Time : -1; }
        }

        public void DestroyPing()
        {
            m_Ping.Dispose();
        }
    }
}
