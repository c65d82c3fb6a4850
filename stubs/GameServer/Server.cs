// Stand-in for the game server: an HTTP server on 127.0.0.1 that answers the client's protos and api commands from per-user state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public sealed partial class Server
    {
        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        readonly HttpListener m_Listener = new HttpListener();
        readonly object m_Lock = new object();
        readonly Random m_Rand = new Random();
        readonly Dictionary<string, User> m_BySess = new Dictionary<string, User>();
        readonly Dictionary<string, User> m_ById = new Dictionary<string, User>();
        long m_NextUserId = 100001, m_LastTs;

        public string Url { get; private set; }

        public static Server Start(int port = 0)
        {
            var server = new Server();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            server.Url = "http://127.0.0.1:" + port + "/";
            server.m_Listener.Prefixes.Add(server.Url);
            server.m_Listener.Start();
            new Thread(server.Loop) { IsBackground = true, Name = "GameServer" }.Start();
            return server;
        }

        public void Stop()
        {
            try { m_Listener.Stop(); m_Listener.Close(); } catch (Exception) { }
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = m_Listener.GetContext(); } catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
            }
        }

        // A refusal: the answer carries this status and {"error": message}.
        sealed class Refused : Exception
        {
            public readonly int status;
            public Refused(string msg, int status) : base(msg) { this.status = status; }
        }

        static Exception No(string msg, int status = 403) { return new Refused(msg, status); }

        // Image addresses (CDN) get a blank 1x1 picture: the art is blank.
        static readonly byte[] s_BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=");

        void Handle(HttpListenerContext ctx)
        {
            int status = 200;
            string answer;
            string path = ctx.Request.Url.AbsolutePath;
            try
            {
                if (ctx.Request.HttpMethod == "GET")
                {
                    string ext = Path.GetExtension(path).ToLowerInvariant();
                    bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
                    // An asset bundle the client ships (Resources/AssetBundles/<name>/) is served as a body naming it.
                    string bundle = Path.GetFileNameWithoutExtension(path);
                    if (ext == ".unity3d" && Directory.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", "AssetBundles", bundle)))
                    {
                        Console.WriteLine("[server] <- GET " + path);
                        Write(ctx, 200, Encoding.UTF8.GetBytes(bundle), "application/octet-stream");
                        return;
                    }
                    Console.WriteLine("[server] <- GET " + path + (image ? "" : " (not found)"));
                    Write(ctx, image ? 200 : 404, image ? s_BlankPng : new byte[0], image ? "image/png" : "text/plain");
                    return;
                }
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JsonObject req = ParseBody(body);
                string proto = S(req, "proto");
                if (proto == "") proto = Path.GetFileNameWithoutExtension(path);
                Console.WriteLine(Cut("[server] <- " + proto + " " + req.ToJsonString(s_Json)));
                JsonObject res;
                lock (m_Lock) res = Dispatch(proto, req);
                answer = res.ToJsonString(s_Json);
            }
            catch (Refused e)
            {
                status = e.status;
                answer = new JsonObject { ["error"] = e.Message }.ToJsonString(s_Json);
            }
            catch (Exception e)
            {
                status = 400;
                answer = new JsonObject { ["error"] = e.GetType().Name + ": " + e.Message }.ToJsonString(s_Json);
            }
            Console.WriteLine(Cut("[server] -> " + (status == 200 ? "" : status + " ") + answer));
            Write(ctx, status, Encoding.UTF8.GetBytes(answer), "application/json");
        }

        static void Write(HttpListenerContext ctx, int status, byte[] bytes, string type)
        {
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = type;
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        static string Cut(string s) { return s.Length > 300 ? s.Substring(0, 300) + "..." : s; }

        // The body is the request's param table as JSON; a form body is read field by field.
        static JsonObject ParseBody(string body)
        {
            body = body.Trim();
            if (body.StartsWith("{")) return JsonNode.Parse(body).AsObject();
            var form = System.Web.HttpUtility.ParseQueryString(body);
            if (form.Count == 1 && (form[0] ?? "").TrimStart().StartsWith("{")) return JsonNode.Parse(form[0]).AsObject();
            var obj = new JsonObject();
            foreach (string key in form.AllKeys)
                if (key != null) obj[key] = form[key];
            return obj;
        }

        JsonObject Dispatch(string proto, JsonObject q)
        {
            if (proto == "initstub") return InitStub(q);
            if (proto == "login") return Login(q);
            User u = FindUser(q);
            if (u == null) throw No("no session: log in first", 401);
            switch (proto)
            {
                case "log_write": return LogWrite(u, q);
                case "api": return Api(u, q);
                case "time_bonus": return TimeBonus(u, q);
                case "daily_bonus": return DailyBonusClaim(u, q);
                case "payment_check": return PaymentCheck(u, q);
                case "gacha": return Gacha(u, q);
                case "enter": return Enter(u, q);
                case "bet": return Bet(u, q);
                case "spin": return Spin(u, q, false);
                case "next": return Spin(u, q, true);
                case "choice": return Choice(u, q);
                case "leave": return Leave(u, q, false);
                case "giveup": return Leave(u, q, true);
            }
            throw No("unknown proto " + proto, 400);
        }

        User FindUser(JsonObject q)
        {
            User u;
            if (m_BySess.TryGetValue(S(q, "sessid"), out u)) return u;
            return null;
        }

        // ---- reading and writing JSON ----

        static string S(JsonNode o, string key, string def = "")
        {
            var v = o?[key] as JsonValue;
            if (v == null) return def;
            string s;
            if (v.TryGetValue(out s)) return s;
            return v.ToJsonString();
        }

        static long L(JsonNode o, string key, long def = 0)
        {
            return N(o?[key], def);
        }

        static long N(JsonNode node, long def = 0)
        {
            var v = node as JsonValue;
            if (v == null) return def;
            long x; int i; double d; string s;
            if (v.TryGetValue(out x)) return x;
            if (v.TryGetValue(out i)) return i;   // a value the server set itself as int (not parsed) answers only to int
            if (v.TryGetValue(out d)) return (long)d;
            if (v.TryGetValue(out s) && long.TryParse(s, out x)) return x;
            return def;
        }

        // A field that may come as an object or as JSON text.
        static JsonObject Obj(JsonNode o, string key)
        {
            var n = o?[key];
            if (n is JsonObject jo) return jo;
            string s = S(o, key);
            return s.StartsWith("{") ? JsonNode.Parse(s).AsObject() : new JsonObject();
        }

        // A fractional number written with its decimals, so that it is read as a real number.
        static JsonNode D(double x) { return JsonValue.Create(Math.Round((decimal)x, 2) + 0.00m); }

        static JsonArray Arr<T>(IEnumerable<T> items)
        {
            var a = new JsonArray();
            foreach (var i in items) a.Add(JsonValue.Create(i));
            return a;
        }

        static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }
        static long Today { get { return Now / 86400; } }
        static long SecondsToMidnight { get { return 86400 - Now % 86400; } }

        // A new non-zero value each time (milliseconds, kept increasing).
        long NextTs()
        {
            m_LastTs = Math.Max(m_LastTs + 1, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            return m_LastTs;
        }
    }
}
