// Stand-in for the Unity engine (UnityEngine): WWW. Real transfer: HttpClient for http(s), the disk for file:// URLs and paths.
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        float loaded;
        string failure;
        byte[] data = Array.Empty<byte>();
        AssetBundle bundle;
        bool bundleRead;

        /// <summary>
        /// This stub has only the URL constructor, so every HTTP request is a GET, while Unity's
        /// WWW also has constructors that take form data, or post bytes with headers, and send a
        /// POST.
        /// </summary>
        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        public string url { get; private set; }
        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : loaded; } }
        public string error { get { return done ? failure : null; } }
        public byte[] bytes { get { return done ? data : Array.Empty<byte>(); } }
        public override bool keepWaiting { get { return !done; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        // Null when the bytes are not a zip archive (the stand-in's bundle format).
        public AssetBundle assetBundle
        {
            get
            {
                if (done && !bundleRead)
                {
                    bundleRead = true;
                    bundle = AssetBundle.FromBytes(data);
                }
                return bundle;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        async Task Fetch()
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    failure = "Empty URL";
                }
                else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    await FetchHttp();
                }
                else
                {
                    string path = url;
                    if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        path = url.Substring(7);
                        int query = path.IndexOf('?');
                        path = Uri.UnescapeDataString(query >= 0 ? path.Substring(0, query) : path);
                    }
                    if (File.Exists(path))
                        data = await File.ReadAllBytesAsync(path, cancel.Token);
                    else
                        failure = "Couldn't open file " + path;
                }
            }
            catch (Exception e)
            {
                failure = string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message;
                data = Array.Empty<byte>();
            }
            done = true;
        }

        async Task FetchHttp()
        {
            using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return;
                }
                long? total = response.Content.Headers.ContentLength;
                using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                {
                    MemoryStream memory = new MemoryStream();
                    byte[] buffer = new byte[81920];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                    {
                        memory.Write(buffer, 0, n);
                        if (total > 0)
                            loaded = Math.Min(0.99f, (float)memory.Length / total.Value);
                    }
                    data = memory.ToArray();
                }
            }
        }
    }
}
