// Stand-in for UnityEngine's WWW: fetches http(s):// URLs with HttpClient and file:// URLs (any letter case) or plain paths from disk, on a worker thread.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient s_Http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile byte[] m_Bytes = new byte[0];
        private volatile string m_Error;
        private volatile bool m_Done;
        private long m_Received;
        private long m_Length = -1;
        private AssetBundle m_Bundle;
        private bool m_BundleMade;

        public WWW(string url)
        {
            m_Url = url;
            Task.Run(Fetch);
        }

        public override bool keepWaiting
        {
            get { return !m_Done; }
        }

        public string url
        {
            get { return m_Url; }
        }

        public bool isDone
        {
            get { return m_Done; }
        }

        // For http, the share of the content length received so far; 1 when done.
        public float progress
        {
            get
            {
                if (m_Done)
                {
                    return 1f;
                }
                long length = Interlocked.Read(ref m_Length);
                return length > 0 ? (float)Interlocked.Read(ref m_Received) / length : 0f;
            }
        }

        // Null when the request succeeded.
        public string error
        {
            get { return m_Error; }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.StartsWith('\uFEFF') ? s.Substring(1) : s;
            }
        }

        // A new texture each call, sized from the downloaded PNG or JPEG (8x8 when the data is no image).
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(8, 8);
                t.LoadImage(m_Bytes);
                return t;
            }
        }

        // The downloaded bytes as a bundle, made once; null when they are not one.
        public AssetBundle assetBundle
        {
            get
            {
                if (!m_BundleMade && m_Done)
                {
                    m_BundleMade = true;
                    string file = m_Url;
                    int query = file.IndexOf('?');
                    if (query >= 0)
                    {
                        file = file.Substring(0, query);
                    }
                    m_Bundle = AssetBundle.FromBytes(m_Bytes, file.Substring(file.LastIndexOfAny(new[] { '/', '\\' }) + 1));
                }
                return m_Bundle;
            }
        }

        // Stops a running download; it then counts as done with an error.
        public void Dispose()
        {
            if (!m_Done)
            {
                m_Error = "Request aborted";
                m_Cancel.Cancel();
                m_Done = true;
            }
        }

        private async Task Fetch()
        {
            string path = m_Url;
            try
            {
                if (m_Url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || m_Url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    await Download();
                    return;
                }
                if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring("file://".Length);
                }
                m_Bytes = await File.ReadAllBytesAsync(path, m_Cancel.Token);
            }
            catch (OperationCanceledException)
            {
                m_Error = "Request aborted";
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException || e is UnauthorizedAccessException)
            {
                m_Error = "Couldn't open file " + path;
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            finally
            {
                m_Done = true;
            }
        }

        private async Task Download()
        {
            using (HttpResponseMessage response = await s_Http.GetAsync(m_Url, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token))
            {
                Interlocked.Exchange(ref m_Length, response.Content.Headers.ContentLength ?? -1);
                using (Stream stream = await response.Content.ReadAsStreamAsync(m_Cancel.Token))
                {
                    MemoryStream received = new MemoryStream();
                    byte[] buffer = new byte[81920];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0)
                    {
                        received.Write(buffer, 0, n);
                        Interlocked.Add(ref m_Received, n);
                    }
                    m_Bytes = received.ToArray();
                }
                if (!response.IsSuccessStatusCode)
                {
                    m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
        }
    }
}
