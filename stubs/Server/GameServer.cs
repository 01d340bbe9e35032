// Stand-in for the game's own server, which can't be had here: a plain HTTP server on loopback that
// answers the calls the game's code makes, computing each answer from
// the request and its in-memory state (users, tokens, captchas, uploaded files). Its rules (start
// balance, coins per task, prize draws...) are the stand-in's own, kept simple. Usable in-process:
//     using (GameServer server = GameServer.Start(0)) { ... server.Url ... }
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Server
{
    public sealed partial class GameServer : IDisposable
    {
        public const int DefaultAvatar = 21001;

        private readonly HttpListener listener = new HttpListener();
        private readonly object gate = new object();
        private readonly Catalog catalog;
        private readonly List<User> users = new List<User>();
        private readonly Dictionary<string, User> tokens = new Dictionary<string, User>();
        private readonly Dictionary<string, string> captchas = new Dictionary<string, string>();
        private readonly Dictionary<string, string> uploadTokens = new Dictionary<string, string>();
        private readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        private readonly Random random = new Random();
        private int nextUserId = 10001;

        public string Url { get; private set; }
        public int Port { get; private set; }
        public string ConfigDir { get; private set; }

        /// <summary>The version answer: mustUpdate below MinimumVersion, newVersion below CurrentVersion.</summary>
        public string CurrentVersion { get; set; } = "1.0.0";
        public string MinimumVersion { get; set; } = "1.0.0";

        /// <summary>What a new user starts with.</summary>
        public int StartCoins { get; set; } = 500;
        public int StartDiamonds { get; set; } = 0;

        /// <summary>Coins paid for each task of a level finished for the first time.</summary>
        public int CoinsPerTask { get; set; } = 10;

        /// <summary>Prizes drawn by one capsule (gashapon).</summary>
        public int PrizesPerCapsule { get; set; } = 3;

        /// <summary>Where requests and captchas are written; null for none.</summary>
        public TextWriter Log { get; set; }

        private GameServer(string configDir)
        {
            ConfigDir = configDir ?? DefaultConfigDir();
            catalog = new Catalog(ConfigDir);
        }

        public static GameServer Start(int port = 0, string configDir = null)
        {
            GameServer server = new GameServer(configDir);
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                try
                {
                    server.listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                    server.listener.Start();
                    server.Port = p;
                    server.Url = "http://127.0.0.1:" + p + "/";
                    break;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    server.listener.Prefixes.Clear();
                }
            }
            Task.Run(server.Loop);
            return server;
        }

        /// <summary>A loopback port that is free now.</summary>
        public static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            try
            {
                listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        /// <summary>The captcha last sent to a phone number (what the player would read on it), or null.</summary>
        public string LastCaptcha(string phoneNumber)
        {
            lock (gate)
            {
                return captchas.TryGetValue(phoneNumber ?? "", out string code) ? code : null;
            }
        }

        /// <summary>For tests: adds coins and diamonds to the token's user (nothing is ever paid here).</summary>
        public void AddFunds(string token, int coins, int diamonds)
        {
            lock (gate)
            {
                User user = tokens[token];
                user.Coin += coins;
                user.Diamond += diamonds;
            }
        }

        private static string DefaultConfigDir()
        {
            string copied = Path.Combine(AppContext.BaseDirectory, "Config");
            if (Directory.Exists(copied) && Directory.GetFiles(copied, "*.json").Length > 0)
            {
                return copied;
            }
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string shipped = Path.Combine(dir.FullName, "src", "StreamingAssets", "Config");
                if (Directory.Exists(shipped))
                {
                    return shipped;
                }
            }
            return copied;
        }

        // ---------------------------------------------------------------- HTTP

        private sealed class Reply
        {
            public int Status = 200;
            public byte[] Body;
            public string Type = "application/json; charset=utf-8";
        }

        private sealed class Failure : Exception
        {
            public readonly int Status, Code;
            public readonly string MessageEn;

            public Failure(int status, string message, string messageEn, int code) : base(message)
            {
                Status = status;
                MessageEn = messageEn;
                Code = code == 0 ? status : code;
            }
        }

        private static Failure Fail(int status, string message, string messageEn, int code = 0)
        {
            return new Failure(status, message, messageEn, code);
        }

        private static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private static Reply Json(JsonNode node)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(node.ToJsonString(JsonOut)) };
        }

        private static Reply Bytes(byte[] body, string name)
        {
            string ext = Path.GetExtension(name).ToLowerInvariant();
            string type = ext == ".json" ? "application/json; charset=utf-8" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : ext == ".png" ? "image/png" : "application/octet-stream";
            return new Reply { Body = body, Type = type };
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    break;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            Reply reply;
            try
            {
                byte[] body;
                using (MemoryStream buffer = new MemoryStream())
                {
                    request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                lock (gate)
                {
                    reply = Route(request, body);
                }
            }
            catch (Failure f)
            {
                reply = Json(new JsonObject { ["message"] = f.Message, ["message_en"] = f.MessageEn, ["error_code"] = f.Code });
                reply.Status = f.Status;
            }
            catch (Exception e)
            {
                reply = Json(new JsonObject { ["message"] = "服务器错误", ["message_en"] = "Server error: " + e.Message, ["error_code"] = 500 });
                reply.Status = 500;
            }
            Log?.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + reply.Status);
            try
            {
                context.Response.StatusCode = reply.Status;
                context.Response.ContentType = reply.Type;
                context.Response.ContentLength64 = reply.Body.Length;
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private Reply Route(HttpListenerRequest request, byte[] rawBody)
        {
            string method = request.HttpMethod;
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            path = Regex.Replace(path, "/{2,}", "/").TrimEnd('/');
            JsonObject body = null;
            if (method == "POST" && rawBody.Length > 0 && !path.StartsWith("/qiniu/"))
            {
                try
                {
                    body = JsonNode.Parse(rawBody) as JsonObject;
                }
                catch (JsonException)
                {
                    throw Fail(400, "请求格式错误", "The body is not JSON");
                }
            }
            body = body ?? new JsonObject();

            // Routes the game reaches without a token: the first version check runs before any
            // login, WWW downloads and the Qiniu SDK send no bearer, and the CDN token service is
            // the zendenix one, for which the game's GET is written to leave the token out.
            if (method == "GET" && path == "/client_config.json")
            {
                return ClientConfig();
            }
            if (method == "GET" && path.StartsWith("/config/"))
            {
                return ConfigFile(path.Substring("/config/".Length));
            }
            if ((method == "PUT" || method == "POST") && path.StartsWith("/qiniu/upload/"))
            {
                return Upload(path.Substring("/qiniu/upload/".Length), request.Headers["Authorization"], rawBody);
            }
            if (method == "GET" && path.StartsWith("/tiger/cdn/token/"))
            {
                return CdnToken(path.Substring("/tiger/cdn/token/".Length), request.QueryString["prefix"], request.QueryString["type"]);
            }
            if (method == "GET" && path.StartsWith("/api/teltenia/version/"))
            {
                return Version(path.Substring("/api/teltenia/version/".Length));
            }
            if (method == "POST" && path == "/api/teltenia/users")
            {
                return Json(new JsonObject { ["token"] = IssueToken(NewUser()) });
            }
            if (method == "POST" && path == "/api/teltenia/users/login")
            {
                return Login(body);
            }
            if (path.StartsWith("/api/teltenia/"))
            {
                User user = Authorize(request.Headers["Authorization"]);
                string call = path.Substring("/api/teltenia/".Length);
                string[] p = call.Split('/');
                if (method == "GET" && call == "user")
                {
                    return Json(UserInfo(user));
                }
                if (method == "POST" && p.Length == 3 && p[0] == "avatars" && p[2] == "use")
                {
                    return UseAvatar(user, p[1]);
                }
                if (method == "POST" && p.Length == 2 && p[0] == "purchase")
                {
                    return Purchase(user, p[1], body);
                }
                switch (method == "POST" ? call : "")
                {
                    case "captchas": return Captcha(body);
                    case "users/bind/phone": return Bind(user, body);
                    case "level": return Level(user, body);
                    case "skins/buy": return BuySkin(user, body);
                    case "skins/use": return UseSkin(user, body);
                    case "gashapon": return Gashapon(user, body);
                    case "alipay/orders": return AlipayOrder(user, body);
                    case "item/receipt/ios": throw Fail(400, "支付凭证无效", "The receipt is not valid: nothing is ever paid here", 21002);
                }
            }
            else if (method == "GET" && files.ContainsKey(path.TrimStart('/')))
            {
                // A stored file asked for by its key at this server's root (the editor's reload
                // of a storage URL arrives here with the host replaced).
                return StoredFile(path);
            }
            throw Fail(404, "没有这个接口", "No such call: " + method + " " + path);
        }

        // ---------------------------------------------------------------- version, files, storage

        private Reply Version(string rest)
        {
            string[] parts = rest.Split('/');
            string asked = parts.Length > 1 ? parts[1] : parts[0];
            return Json(new JsonObject
            {
                ["mustUpdate"] = CompareVersions(asked, MinimumVersion) < 0,
                ["newVersion"] = CompareVersions(asked, CurrentVersion) < 0
            });
        }

        private static int CompareVersions(string a, string b)
        {
            int[] x = a.Split('.').Select(s => int.TryParse(s, out int n) ? n : 0).ToArray();
            int[] y = b.Split('.').Select(s => int.TryParse(s, out int n) ? n : 0).ToArray();
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int c = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
                if (c != 0)
                {
                    return c;
                }
            }
            return 0;
        }

        private Reply ClientConfig()
        {
            JsonArray list = new JsonArray();
            string[] names = Directory.Exists(ConfigDir) ? Directory.GetFiles(ConfigDir, "*.json") : new string[0];
            foreach (string file in names.OrderBy(f => f, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(file);
                list.Add(new JsonObject
                {
                    ["file"] = name,
                    ["MD5"] = Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant(),
                    ["url"] = Url + "config/" + Uri.EscapeDataString(name)
                });
            }
            return Json(new JsonObject { ["files"] = list });
        }

        private Reply ConfigFile(string name)
        {
            string file = Path.Combine(ConfigDir, name);
            if (name != Path.GetFileName(name) || !File.Exists(file))
            {
                throw Fail(404, "没有这个文件", "No such file: " + name);
            }
            return Bytes(File.ReadAllBytes(file), name);
        }

        private Reply CdnToken(string count, string prefix, string type)
        {
            if (!int.TryParse(count, out int n) || n < 1 || n > 100)
            {
                throw Fail(400, "数量错误", "Bad token count");
            }
            prefix = (prefix ?? "upload").Replace("..", "").Trim('/');
            JsonArray data = new JsonArray();
            for (int i = 0; i < n; i++)
            {
                string filename = prefix + "-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant()
                    + (string.IsNullOrEmpty(type) ? "" : "." + type);
                string token = "stand-in:" + Convert.ToHexString(RandomNumberGenerator.GetBytes(12)).ToLowerInvariant();
                uploadTokens[token] = filename;
                data.Add(new JsonObject { ["token"] = token, ["filename"] = filename });
            }
            // The game joins bucket_url + "/" + filename for the file's public address: the storage
            // address the game is written for, which reaches this server through GAME_SERVER_URL.
            return Json(new JsonObject { ["bucket_url"] = "https://static.zendenix.cn", ["data"] = data });
        }

        /// <summary>An upload token is good for the one key it was issued with.</summary>
        private Reply Upload(string key, string authorization, byte[] bytes)
        {
            string token = authorization != null && authorization.StartsWith("UpToken ") ? authorization.Substring(8).Trim() : null;
            if (token == null || !uploadTokens.TryGetValue(token, out string allowed) || allowed != key)
            {
                throw Fail(401, "上传凭证无效", "Bad upload token for " + key, 401);
            }
            files[key] = bytes;
            return Json(new JsonObject { ["key"] = key, ["hash"] = Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant() });
        }

        private Reply StoredFile(string key)
        {
            key = key.TrimStart('/');
            if (!files.TryGetValue(key, out byte[] bytes))
            {
                throw Fail(404, "没有这个文件", "No such file: " + key);
            }
            return Bytes(bytes, key);
        }
    }
}
