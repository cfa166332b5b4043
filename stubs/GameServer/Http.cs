// Stand-in for the game's servers: the HTTPS side (gate, world list, account, game-server address,
// asset server with bundles built from the shipped data, and the web portal's event keys/pages).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using LitJson;

namespace GameServer
{
    public sealed partial class Server
    {
        public const string BundleCodeFile = "bundle_code.json", BundleListFile = "bundle_list.json";
        const int GuestType = 1;

        sealed class Bundle { public string path, hash; public int size; public byte[] Bytes { get; set; } }
        List<Bundle> bundles = new List<Bundle>();

        /// <summary>Each folder Bundles/NAME of the data dir becomes bundle NAME.ad: a zip whose entries are
        /// the folder's files by relative path (e.g. Assets/Prefabs/GameTable/gamedatatable.asset).</summary>
        void LoadData()
        {
            bundles.Clear();
            string root = Path.Combine(Options.DataDir, "Bundles");
            if (!Directory.Exists(root)) { Log("no bundle folder at {0}", Path.GetFullPath(root)); return; }
            foreach (string dir in Directory.GetDirectories(root).OrderBy(d => d, StringComparer.Ordinal))
            {
                var mem = new MemoryStream();
                using (var zip = new ZipArchive(mem, ZipArchiveMode.Create, true))
                {
                    foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                    {
                        string name = file.Substring(dir.Length + 1).Replace('\\', '/');
                        ZipArchiveEntry entry = zip.CreateEntry(name);
                        entry.LastWriteTime = new DateTimeOffset(File.GetLastWriteTimeUtc(file));
                        using (Stream s = entry.Open()) { byte[] b = File.ReadAllBytes(file); s.Write(b, 0, b.Length); }
                        if (name.EndsWith("/gamedatatable.asset", StringComparison.Ordinal))
                            table = JsonMapper.ToObject(File.ReadAllText(file));
                    }
                }
                byte[] bytes = mem.ToArray();
                string hash;
                using (var sha = SHA256.Create()) hash = BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
                bundles.Add(new Bundle { path = Path.GetFileName(dir) + ".ad", hash = hash, size = bytes.Length, Bytes = bytes });
            }
        }

        void ServeHttps(TcpClient client)
        {
            using (var ssl = new SslStream(client.GetStream()))
            {
                ssl.AuthenticateAsServer(cert, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                string head = ReadHead(ssl);
                if (head == null) return;
                string[] request = head.Split('\n')[0].Trim().Split(' ');
                if (request.Length < 2) return;
                string target = request[1];
                int q = target.IndexOf('?');
                string path = q < 0 ? target : target.Substring(0, q);
                var query = new Dictionary<string, string>();
                if (q >= 0)
                    foreach (string pair in target.Substring(q + 1).Split('&'))
                    {
                        int eq = pair.IndexOf('=');
                        if (eq > 0) query[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                    }
                int status = 200;
                string type = "application/json; charset=utf-8";
                byte[] body;
                lock (Sync) body = Route(path, query, ref status, ref type);
                Log("GET {0} -> {1} ({2} bytes)", target, status, body.Length);
                byte[] header = Encoding.ASCII.GetBytes(string.Format(
                    "HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                    status, status == 200 ? "OK" : "Not Found", type, body.Length));
                ssl.Write(header, 0, header.Length);
                ssl.Write(body, 0, body.Length);
                ssl.Flush();
            }
        }

        static string ReadHead(Stream s)
        {
            var sb = new StringBuilder();
            while (!sb.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
            {
                int b = s.ReadByte();
                if (b < 0 || sb.Length > 16384) return null;
                sb.Append((char)b);
            }
            return sb.ToString();
        }

        byte[] Route(string path, Dictionary<string, string> q, ref int status, ref string type)
        {
            string last = path.Substring(path.LastIndexOf('/') + 1);
            string assetBase = "/asset/" + Options.BundleVersion + "/";
            switch (last)
            {
                case "check.php": return Text(Json.Write(Gate(q)));
                case "world.php": return Text(Json.Write(World(q)));
                case "account.php": return Text(Json.Write(AccountAuth(q)));
                case "server.php": return Text(Json.Write(GameServerAddress(q)));
                case "AppMainEventGetPar.aspx":
                    type = "text/plain; charset=utf-8";
                    return Text(Options.EventKeys);
                case "AppMainEvent.aspx": case "AppMainNotice.aspx": case "AppAgreement.aspx":
                    type = "text/html; charset=utf-8";
                    string text = last == "AppMainNotice.aspx" ? Options.Notice : last == "AppMainEvent.aspx" ? Get(q, "eventPostKey") : "";
                    return Text("<html><body>" + System.Security.SecurityElement.Escape(text) + "</body></html>");
            }
            if (path == "/asset/" + BundleCodeFile)
                return Text(Json.Write(new Obj { ["aos"] = Options.BundleVersion, ["ios"] = Options.BundleVersion }));
            if (path == assetBase + BundleListFile)
                return Text(Json.Write(bundles));
            byte[] photo = path.StartsWith("/photo/") ? DatePhoto(path) ?? PhotoFile(path) : null;
            if (photo != null) { type = "image/jpeg"; return photo; }
            Bundle bundle = bundles.FirstOrDefault(b => path == assetBase + "file/Android/" + b.path);
            if (bundle != null) { type = "application/octet-stream"; return bundle.Bytes; }
            status = 404;
            type = "text/plain";
            return Text("not found");
        }

        static byte[] Text(string s) { return Encoding.UTF8.GetBytes(s ?? ""); }

        static string Get(Dictionary<string, string> q, string key)
        {
            string v;
            return q.TryGetValue(key, out v) ? v : null;
        }

        static int GetInt(Dictionary<string, string> q, string key)
        {
            int v;
            return int.TryParse(Get(q, key), out v) ? v : -1;
        }

        bool InMaintenance()
        {
            DateTime fr, to;
            return DateTime.TryParse(Options.CloseFrom, CultureInfo.InvariantCulture, DateTimeStyles.None, out fr)
                && DateTime.TryParse(Options.CloseTo, CultureInfo.InvariantCulture, DateTimeStyles.None, out to)
                && Now >= fr && Now < to;
        }

        /// <summary>check.php: 0 ok, 1 missing parameter, 2 maintenance, 3 app too old (go to the store).</summary>
        Obj Gate(Dictionary<string, string> q)
        {
            int version = GetInt(q, "version");
            int code = version < 0 || Get(q, "os") == null ? 1 : InMaintenance() ? 2 : version < Options.AppVersion ? 3 : 0;
            return new Obj
            {
                ["code"] = code, ["sdk_sandbox"] = Options.SdkSandbox, ["loading_game"] = 0,
                ["asset_url"] = BaseUrl + "asset/", ["asset_version"] = BundleCodeFile, ["asset_list"] = BundleListFile,
                ["store"] = Options.StoreUrl, ["video"] = Options.VideoUrl, ["timeZone"] = TimeZoneInfo.Local.Id,
                ["close_fr"] = Options.CloseFrom, ["close_to"] = Options.CloseTo,
            };
        }

        /// <summary>world.php: the one server, with whether this account already has a character on it.</summary>
        Obj World(Dictionary<string, string> q)
        {
            if (GetInt(q, "version") < 0) return new Obj { ["code"] = 1 };
            Account a = FindAccount(GetInt(q, "account_type"), Get(q, "account_id"));
            return new Obj
            {
                ["code"] = 0,
                ["server_list"] = new[] { new Obj {
                    ["id"] = "1", ["name"] = Options.ServerName,
                    ["closed"] = InMaintenance() ? Options.CloseFrom + "|" + Options.CloseTo : "",
                    ["ccu"] = ConnectedCount(), ["max"] = Options.ServerMax,
                    ["exists"] = a != null && a.HasCharacter ? 1 : 0 } },
            };
        }

        /// <summary>account.php: a guest without id gets a new id and auth; a known id must bring its auth
        /// (res_cd 11 otherwise); other platforms' ids are taken with the token they bring.</summary>
        Obj AccountAuth(Dictionary<string, string> q)
        {
            int type = GetInt(q, "account_type");
            string id = Get(q, "account_id"), auth = Get(q, "auth") ?? "";
            if (type < 0 || Get(q, "server_id") != "1") return new Obj { ["code"] = 1 };
            Account a = FindAccount(type, id);
            int res = 0;
            if (a == null)
                a = type == GuestType ? NewAccount(type, null, null) : NewAccount(type, id, auth);
            else if (a.auth != auth)
            {
                if (type == GuestType) res = 11;
                else a.auth = auth;
            }
            SaveState();
            return new Obj
            {
                ["code"] = 0, ["res_cd"] = res, ["account_type"] = a.type, ["account_id"] = a.id,
                ["auth"] = res == 0 ? a.auth : "", ["mp_id"] = a.id, ["mp_token"] = "",
            };
        }

        /// <summary>server.php: where the game server's command (TCP) and play (UDP) ports are.</summary>
        Obj GameServerAddress(Dictionary<string, string> q)
        {
            if (Get(q, "server_id") != "1") return new Obj { ["code"] = 1 };
            var address = new Obj { ["host"] = Options.Bind, ["character"] = TcpPort.ToString(), ["play"] = UdpPort.ToString() };
            return new Obj
            {
                ["code"] = InMaintenance() ? 2 : 0, ["close_fr"] = Options.CloseFrom, ["close_to"] = Options.CloseTo,
                ["server"] = address, ["wgServer"] = new Obj { ["host"] = Options.Bind, ["character"] = WgTcpPort.ToString(), ["play"] = UdpPort.ToString() },
            };
        }
    }
}
