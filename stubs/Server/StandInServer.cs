// Stands in for the game's server: the HTTP side (login probe, model/List, model/Detail, the actions).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Server
{
    /// <summary>
    /// The stand-in game server, usable in-process: new StandInServer(), start(0), loginUrl, ..., stop().
    /// It listens on 127.0.0.1 only and answers every request from `state` (one player, in memory).
    /// </summary>
    public partial class StandInServer
    {
        public readonly State state;
        /// <summary>When &gt; 0, every request is answered with this HTTP status and an empty body.</summary>
        public int failStatus;
        public int port { get; private set; }
        public string loginUrl { get { return "http://127.0.0.1:" + port + "/game/login/Login"; } }
        public string baseUrl { get { return "http://127.0.0.1:" + port + "/game/"; } }
        /// <summary>The actions requested so far ("auth/Login", "model/Detail", ...), in order.</summary>
        public readonly List<string> requests = new List<string>();

        readonly object gate = new object();
        HttpListener listener;

        /// <summary>dataDir: the folder with player.xml, world.xml and models/; default AppContext.BaseDirectory/server-data.
        /// dataSet: a second data set whose files take the place of dataDir's, a folder or a folder's name in dataDir (e.g. "newplayer").</summary>
        public StandInServer(string dataDir = null, string dataSet = null)
        {
            dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "server-data");
            state = new State(dataDir, dataSet == null || Directory.Exists(dataSet) ? dataSet : Path.Combine(dataDir, dataSet));
            initActions();
        }

        /// <summary>Starts listening; port 0 picks a free loopback port. Returns the port.</summary>
        public int start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port > 0 ? port : freePort();
                var l = new HttpListener();
                l.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try { l.Start(); }
                catch (HttpListenerException)
                {
                    l.Close();
                    if (port > 0 || attempt >= 5) throw;
                    continue;
                }
                listener = l;
                this.port = p;
                Task.Run(() => loop(l));
                return p;
            }
        }

        public void stop()
        {
            HttpListener l = listener;
            listener = null;
            if (l != null) { try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { } }
        }

        static int freePort()
        {
            var t = new TcpListener(IPAddress.Loopback, 0);
            t.Start();
            int p = ((IPEndPoint)t.LocalEndpoint).Port;
            t.Stop();
            return p;
        }

        async Task loop(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await l.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => serve(ctx));
            }
        }

        void serve(HttpListenerContext ctx)
        {
            try
            {
                int status = 200;
                string type = "text/xml; charset=utf-8";
                string body;
                lock (gate)
                {
                    if (failStatus > 0) { status = failStatus; body = ""; }
                    else body = answer(ctx.Request, ref type);
                }
                byte[] bytes = new UTF8Encoding(false).GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.OutputStream.Close();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[server] " + e);
                try { ctx.Response.Abort(); } catch (Exception) { }
            }
        }

        string answer(HttpListenerRequest request, ref string type)
        {
            string raw = request.RawUrl ?? "/";
            int q = raw.IndexOf('?');
            string path = q < 0 ? raw : raw.Substring(0, q);
            string query = q < 0 ? null : raw.Substring(q + 1);
            string post = null;
            if (request.HasEntityBody)
                using (var rd = new StreamReader(request.InputStream, Encoding.UTF8)) post = rd.ReadToEnd();

            if (path.EndsWith("login/Login"))
            {
                requests.Add("login/Login");
                type = "text/plain; charset=utf-8";
                return "1" + baseUrl;
            }
            string action = path.StartsWith("/game/") ? path.Substring(6) : path.TrimStart('/');
            requests.Add(action);
            var req = new Req(action, query, post);
            if (action == "model/Detail") return modelDetail(req.S("key"));
            return handle(req).ToString();
        }

        /// <summary>Answers one action in-process (the HTTP side calls this under its lock).</summary>
        public Reply handle(Req req)
        {
            if (req.action == "model/List") return modelList();
            Func<Req, Reply> h;
            if (!actions.TryGetValue(req.action, out h)) return Reply.error(2, "unknown action");
            Reply r = h(req);
            if (r.rewards.Count > 0 && !r.isError)
            {
                if (!r.has("player")) r.add(state.player);
                XElement p = r.root.Element("player");
                foreach (var kv in r.rewards) p.Set(kv.Key, kv.Value);
            }
            return r;
        }

        // ---- models ---------------------------------------------------------------------------

        Reply modelList()
        {
            var vs = new List<XElement>();
            foreach (string k in State.MODEL_KEYS)
                vs.Add(Beans.create("v", "key", k, "value", checksum(k)));
            return new Reply().list("v", vs);
        }

        /// <summary>The checksum of model file K (a changed file gets a new one, so the client refetches it).</summary>
        public string checksum(string key)
        {
            using (var sha = SHA1.Create())
                return Convert.ToHexString(sha.ComputeHash(File.ReadAllBytes(state.modelPath(key)))).ToLowerInvariant();
        }

        /// <summary>The reply of model/Detail?key=K: the model file as it is (without a BOM).</summary>
        public string modelDetail(string key)
        {
            if (Array.IndexOf(State.MODEL_KEYS, key) < 0) return Reply.error(2, "unknown model").ToString();
            return File.ReadAllText(state.modelPath(key), Encoding.UTF8);
        }
    }
}
