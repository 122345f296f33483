// Stands in for the game's three servers on loopback (127.0.0.1): the version server
// (MainController.GET_VERSION_URL), the asset server (MainController.HTTP_ASSET_URL, which serves
// Game.zip and version.json under ChatGame/<version>/android/), and the stats server
// (EgretGameStateDetection, POST /stat?...).
//
//   GET  /                                        -> the version text, e.g. 1.0.0 (no newline)
//   GET  /ChatGame/<version>/android/Game.zip     -> zip of assetsGameDir's contents (made at Start)
//   GET  /ChatGame/<version>/android/version.json -> {"Game.zip":"<lower-case hex MD5 of the zip>"}
//   POST /stat?chanId=..&uId=..&level=..          -> 200 "ok"; the query is recorded in Stats
//   anything else                                 -> 404
//
// Usage: Server <port> [assetsGameDir] [version]   (port 0 picks a free port; runs until killed)

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public class AssetServer
{
    private readonly string assetsGameDir;
    private readonly string version;
    private readonly object sync = new object();
    private readonly List<string> paths = new List<string>();
    private readonly List<string> stats = new List<string>();
    private HttpListener listener;
    private Thread loop;
    private byte[] zip;
    private string zipMd5;

    /// <summary>Where each request line and stat query is written; null (the default) keeps quiet.</summary>
    public TextWriter Log;

    public AssetServer(string assetsGameDir, string version)
    {
        this.assetsGameDir = Path.GetFullPath(assetsGameDir);
        this.version = version;
    }

    public int Port { get; private set; }

    /// <summary>Lower-case hex MD5 of the served Game.zip (null before Start), as version.json
    /// gives it; set after Start, version.json gives that value instead.</summary>
    public string ZipMd5 { get { return zipMd5; } set { zipMd5 = value; } }

    /// <summary>Copy of the stat query strings received, oldest first (without the leading '?').</summary>
    public List<string> Stats
    {
        get { lock (sync) { return new List<string>(stats); } }
    }

    /// <summary>How many requests so far had a path starting with pathPrefix (e.g. "/ChatGame/").</summary>
    public int Requests(string pathPrefix)
    {
        lock (sync)
        {
            int n = 0;
            foreach (string p in paths)
            {
                if (p.StartsWith(pathPrefix, StringComparison.Ordinal))
                {
                    n++;
                }
            }
            return n;
        }
    }

    /// <summary>Builds the zip and listens on 127.0.0.1:port (0 = any free port). Returns the port.</summary>
    public int Start(int port)
    {
        using (MemoryStream ms = new MemoryStream())
        {
            ZipFile.CreateFromDirectory(assetsGameDir, ms, CompressionLevel.Optimal, false);
            zip = ms.ToArray();
        }
        zipMd5 = Convert.ToHexStringLower(MD5.HashData(zip));

        Port = port != 0 ? port : FreePort();
        listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
        listener.Start();

        HttpListener current = listener;
        loop = new Thread(() => Serve(current));
        loop.IsBackground = true;
        loop.Name = "AssetServer";
        loop.Start();
        return Port;
    }

    public void Stop()
    {
        HttpListener l = listener;
        if (l == null)
        {
            return;
        }
        listener = null;
        try
        {
            l.Stop();
            l.Close();
        }
        catch (ObjectDisposedException)
        {
        }
        if (loop != null && loop != Thread.CurrentThread)
        {
            loop.Join(2000);
        }
        loop = null;
    }

    private static int FreePort()
    {
        TcpListener t = new TcpListener(IPAddress.Loopback, 0);
        t.Start();
        int p = ((IPEndPoint) t.LocalEndpoint).Port;
        t.Stop();
        return p;
    }

    private void Serve(HttpListener l)
    {
        while (l.IsListening)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = l.GetContext();
            }
            catch (Exception)
            {
                // Stop() closes the listener, which ends GetContext with an exception.
                break;
            }
            ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
        }
    }

    private void Handle(HttpListenerContext ctx)
    {
        HttpListenerRequest req = ctx.Request;
        HttpListenerResponse res = ctx.Response;
        string path = req.Url.AbsolutePath;
        string query = req.Url.Query.StartsWith("?") ? req.Url.Query.Substring(1) : req.Url.Query;
        string assetRoot = "/ChatGame/" + version + "/android/";

        lock (sync)
        {
            paths.Add(path);
        }

        int status = 200;
        string contentType = "text/plain; charset=utf-8";
        byte[] body;
        if (req.HttpMethod == "GET" && path == "/")
        {
            body = Encoding.UTF8.GetBytes(version);
        }
        else if (req.HttpMethod == "GET" && path == assetRoot + "Game.zip")
        {
            contentType = "application/zip";
            body = zip;
        }
        else if (req.HttpMethod == "GET" && path == assetRoot + "version.json")
        {
            contentType = "application/json";
            body = Encoding.UTF8.GetBytes("{\"Game.zip\":\"" + zipMd5 + "\"}");
        }
        else if (req.HttpMethod == "POST" && path == "/stat")
        {
            lock (sync)
            {
                stats.Add(query);
            }
            NameValueCollection q = req.QueryString;
            Write("stat chanId=" + q["chanId"] + " uId=" + q["uId"] + " level=" + q["level"]);
            body = Encoding.UTF8.GetBytes("ok");
        }
        else
        {
            status = 404;
            body = Encoding.UTF8.GetBytes("not found");
        }

        Write(req.HttpMethod + " " + req.Url.PathAndQuery + " " + status + " " + body.Length);
        try
        {
            res.StatusCode = status;
            res.ContentType = contentType;
            res.ContentLength64 = body.Length;
            res.OutputStream.Write(body, 0, body.Length);
            res.Close();
        }
        catch (Exception e)
        {
            // The client went away; nothing to do.
            Write("response failed: " + e.Message);
        }
    }

    private void Write(string line)
    {
        TextWriter w = Log;
        if (w == null)
        {
            return;
        }
        lock (w)
        {
            w.WriteLine(line);
            w.Flush();
        }
    }
}

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1 || !int.TryParse(args[0], out int port))
        {
            Console.Error.WriteLine("usage: Server <port> [assetsGameDir] [version]");
            return 2;
        }
        string dir = args.Length > 1 ? args[1] : FindAssetsGame();
        string version = args.Length > 2 ? args[2] : "1.0.0";
        if (dir == null)
        {
            Console.Error.WriteLine("Assets/Game not found; pass assetsGameDir");
            return 2;
        }

        AssetServer server = new AssetServer(dir, version);
        server.Log = Console.Out;
        int p = server.Start(port);
        Console.WriteLine("serving " + Path.GetFullPath(dir) + " version " + version + " on http://127.0.0.1:" + p + "/");
        Console.WriteLine("Game.zip md5 " + server.ZipMd5);

        ManualResetEvent done = new ManualResetEvent(false);
        // Ctrl+C and kill (SIGTERM) both end the wait, so the listener is closed before exit.
        using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; done.Set(); }))
        using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; done.Set(); }))
        {
            done.WaitOne();
        }
        server.Stop();
        return 0;
    }

    /// <summary>Looks for Assets/Game (holding ResDescribe.json) above the program, then above the current directory.</summary>
    private static string FindAssetsGame()
    {
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
        {
            DirectoryInfo d = new DirectoryInfo(start);
            while (d != null)
            {
                string candidate = Path.Combine(d.FullName, "Assets", "Game");
                if (File.Exists(Path.Combine(candidate, "ResDescribe.json")))
                {
                    return candidate;
                }
                d = d.Parent;
            }
        }
        return null;
    }
}
