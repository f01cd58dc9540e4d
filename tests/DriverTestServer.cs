/*
 * Runs a local HTTP file server for the driver tests. The constructor finds a free port, then
 * starts the listener and a background loop that answers one request at a time. Each path is
 * unescaped and logged in Requests before the Broken check, so refused requests are counted too.
 * Tests change files, Broken and Requests while the loop runs. Dispose closes the listener, which
 * ends the loop, and then removes Root.
 */
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;

// A static file server on a free port of 127.0.0.1, serving Root; it keeps the paths asked for, and answers 404 for Broken paths.
public sealed class DriverTestServer : IDisposable
{
    public readonly string Root = Directory.CreateTempSubdirectory("driver-server").FullName;
    public readonly string Url;
    public readonly ConcurrentQueue<string> Requests = new();
    public readonly ConcurrentDictionary<string, bool> Broken = new();
    readonly HttpListener listener = new();

    public DriverTestServer()
    {
        // Port 0 lets the system choose a free port; the probe is stopped so that the HttpListener
        // can bind to it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        System.Threading.Tasks.Task.Run(Serve);
    }

    async System.Threading.Tasks.Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
            string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath);
            Requests.Enqueue(path);
            string file = Path.Combine(Root, path.TrimStart('/'));
            if (!Broken.ContainsKey(path) && File.Exists(file))
            {
                byte[] data = File.ReadAllBytes(file);
                ctx.Response.ContentLength64 = data.Length;
                ctx.Response.OutputStream.Write(data);
            }
            else ctx.Response.StatusCode = 404;
            ctx.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
        try { Directory.Delete(Root, true); } catch (IOException) { }
    }
}
