// Stand-in for the project's asset-bundle server: serves a folder of files over HTTP on 127.0.0.1 (the
// launcher's assetBundleBaseURL points here). `dotnet run --project stubs/BundleServer -- [FOLDER] [--port N]`
// serves FOLDER (default: files/ beside this file) until stopped; tests start one on a free port.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace BundleServer
{
    public sealed class Server : IDisposable
    {
        public const int DefaultPort = 8711;
        readonly HttpListener listener = new HttpListener();
        readonly string folder;

        /// <summary>The server's address, e.g. http://127.0.0.1:8711 (no trailing slash).</summary>
        public string Url { get; }
        public int Port { get; }
        /// <summary>Each request and its status, when set.</summary>
        public Action<string> Log;

        /// <summary>Serves <paramref name="folder"/> on 127.0.0.1:<paramref name="port"/> (a free port when 0).</summary>
        public Server(string folder, int port = 0)
        {
            this.folder = Path.GetFullPath(folder);
            Port = port != 0 ? port : FreePort();
            Url = "http://127.0.0.1:" + Port;
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The shipped folder: files/ beside this project, found from the checkout.</summary>
        public static string Files
        {
            get
            {
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                    if (File.Exists(Path.Combine(d.FullName, "Program.csproj"))) return Path.Combine(d.FullName, "stubs", "BundleServer", "files");
                return Path.Combine(Directory.GetCurrentDirectory(), "stubs", "BundleServer", "files");
            }
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                try
                {
                    string path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(c.Request.Url.AbsolutePath).TrimStart('/')));
                    if (path.StartsWith(folder) && File.Exists(path))
                    {
                        byte[] body = File.ReadAllBytes(path);
                        c.Response.ContentLength64 = body.Length;
                        c.Response.OutputStream.Write(body, 0, body.Length);
                    }
                    else c.Response.StatusCode = 404;
                }
                catch (Exception) { c.Response.StatusCode = 500; }
                Log?.Invoke(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath + " " + c.Response.StatusCode);
                c.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
            listener.Close();
        }

        public static void Main(string[] args)
        {
            string dir = Files; int port = DefaultPort;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
                else dir = args[i];
            using (var server = new Server(dir, port) { Log = Console.WriteLine })
            {
                Console.WriteLine("serving " + dir + " on " + server.Url + " (Ctrl+C stops)");
                var stop = new TaskCompletionSource<bool>();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.TrySetResult(true); };
                stop.Task.Wait();
            }
        }
    }
}
