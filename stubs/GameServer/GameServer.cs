// Stand-in for the game's server, which is not rebuilt: a loopback HTTP server that answers any request
// to /<path> with the file <folder>/<path>.json (query dropped, slashes collapsed), 404 when there is none,
// and keeps the list of requests it got (path and form) for whoever started it.
// Usage: GameServer FOLDER PORT   (the game then takes --api-host http://127.0.0.1:PORT/sp/v1/)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class GameServer : IDisposable
{
    public sealed class Request
    {
        public string path;
        public Dictionary<string, string> form;
    }

    readonly string folder;
    readonly HttpListener listener = new HttpListener();
    readonly List<Request> requests = new List<Request>();

    public int port { get; private set; }
    /// <summary>What the game's API-host setting takes to reach this server.</summary>
    public string apiHost { get { return "http://127.0.0.1:" + port + "/sp/v1/"; } }

    public GameServer(string folder, int port)
    {
        this.folder = folder;
        this.port = port;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(serve) { IsBackground = true }.Start();
    }

    /// <summary>A copy of the requests got so far, in order.</summary>
    public List<Request> Requests
    {
        get { lock (requests) return new List<Request>(requests); }
    }

    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    void serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            try { answer(context); }
            catch (Exception) { }   // the client left or the server was disposed mid-request: that request ends
        }
    }

    void answer(HttpListenerContext context)
    {
        string path = string.Join("/", context.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries));
        Dictionary<string, string> form = new Dictionary<string, string>();
        using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
        {
            foreach (string pair in reader.ReadToEnd().Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
            }
        }
        lock (requests) requests.Add(new Request { path = path, form = form });
        Console.WriteLine("[GameServer] " + context.Request.HttpMethod + " /" + path);

        string file = Path.Combine(folder, path + ".json");
        byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : Encoding.UTF8.GetBytes("Not Found");
        context.Response.StatusCode = File.Exists(file) ? 200 : 404;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    public void Dispose()
    {
        listener.Stop();
        listener.Close();
    }

    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.WriteLine("usage: GameServer FOLDER PORT");
            return 2;
        }
        using (GameServer server = new GameServer(Path.GetFullPath(args[0]), int.Parse(args[1])))
        {
            Console.WriteLine("[GameServer] answering from " + Path.GetFullPath(args[0]) + " at " + server.apiHost);
            Thread.Sleep(Timeout.Infinite);
        }
        return 0;
    }
}
