// Stand-in for the game's servers: the game-command TCP side. One request per connection, framed as
// 'N' 'A' + 4-byte big-endian length + gzip of UTF-8 JSON {"payload","token","cmd_list":[{"cmd",...}]};
// the answer {"payload","err_cd","res_list":[{"cmd","err_cd","message",...}]} keeps the request's order.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Text;
using LitJson;

namespace GameServer
{
    /// <summary>Error codes of the client's NetManager.ErrorCode that this server gives.</summary>
    public static class Err
    {
        public const int FIELD_MISSING = -10, TOKEN_MISSING = -20, COMMAND_MISSING = -97, PARSING = -98, SERVER = -96;
        public const int ACCOUNT_DUPLICATE = 10101, NICKNAME_DUPLICATE = 10102, ACCOUNT_MISSING = 10201, ACCOUNT_BANNED = 10202;
        public const int NICKNAME_SPACE = 11503, RECOMMENDER_NOT_FOUND = 12901, RECOMMENDER_NOT_FOUND1 = 12902;
    }

    /// <summary>Thrown by a handler to answer its block with an error code.</summary>
    public sealed class Fail : Exception
    {
        public readonly int Code;
        public Fail(int code) : base("error " + code) { Code = code; }
    }

    /// <summary>One command block of a request.</summary>
    public sealed class Call
    {
        public string Cmd;
        public JsonData Req;
        /// <summary>The signed-in account (by token); a sign-in handler sets it for the blocks after it.</summary>
        public Account Acc;
        public DateTime Now;
        /// <summary>Set by a handler that changes the balance where the client's request does not ask it: the
        /// answer then ends with a get_user_monetary block too (after the blocks the client reads by place),
        /// which the client applies from any answer.</summary>
        public bool Balance;
        /// <summary>The request came to the world server's port (the world tournament's pages).</summary>
        public bool World;

        public string Str(string key)
        {
            return Req != null && Req.IsObject && Req.ContainsKey(key) && Req[key] != null ? Req[key].ToString() : null;
        }

        public long Long(string key)
        {
            long v;
            return long.TryParse(Str(key), out v) ? v : 0;
        }

        public int Int(string key) { return (int)Long(key); }

        public string Need(string key)
        {
            string v = Str(key);
            if (string.IsNullOrEmpty(v)) throw new Fail(Err.FIELD_MISSING);
            return v;
        }
    }

    public sealed partial class Server
    {
        void ServeTcp(TcpClient client, bool world = false)
        {
            NetworkStream stream = client.GetStream();
            byte[] head = ReadExactly(stream, 6);
            if (head == null || head[0] != 'N' || head[1] != 'A') return;
            int length = head[2] << 24 | head[3] << 16 | head[4] << 8 | head[5];
            if (length <= 0 || length > 1 << 20) return;
            byte[] packet = ReadExactly(stream, length);
            if (packet == null) return;
            string answer = Handle(Gunzip(packet), world);
            byte[] zipped = Gzip(answer);
            var frame = new byte[6 + zipped.Length];
            frame[0] = (byte)'N';
            frame[1] = (byte)'A';
            for (int i = 0; i < 4; i++) frame[2 + i] = (byte)(zipped.Length >> (24 - 8 * i));
            Buffer.BlockCopy(zipped, 0, frame, 6, zipped.Length);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>Answers one request (JSON text in, JSON text out).</summary>
        public string Handle(string json, bool world = false)
        {
            JsonData req;
            try { req = JsonMapper.ToObject(json); }
            catch (Exception) { Log("tcp: unreadable request"); return Json.Write(new Obj { ["payload"] = 0, ["err_cd"] = Err.PARSING }); }
            var call = new Call { Req = req, Now = Now, World = world };
            int payload = (int)call.Long("payload");
            var results = new List<Obj>();
            int topError = 0;
            bool balance = false;
            lock (Sync)
            {
                call.Acc = FindByToken(call.Str("token"));
                JsonData list = req.ContainsKey("cmd_list") ? req["cmd_list"] : null;
                for (int i = 0; list != null && list.IsArray && i < list.Count; i++)
                {
                    call.Req = list[i];
                    call.Cmd = call.Str("cmd") ?? "";
                    Obj block = Run(call);
                    int code = (int)block["err_cd"];
                    if (code != 0) topError = code;
                    Log("tcp {0} -> {1}", call.Cmd, code);
                    results.Add(block);
                    balance |= call.Balance && code == 0;
                    call.Balance = false;
                }
                if (balance) { call.Cmd = "get_user_monetary"; results.Add(Run(call)); }
                SaveState();
            }
            return Json.Write(new Obj { ["payload"] = payload, ["err_cd"] = topError, ["res_list"] = results });
        }

        Obj Run(Call call)
        {
            Func<Call, Obj> handler;
            Obj block;
            int code = 0;
            if (!TcpCommands.TryGetValue(call.Cmd, out handler))
            {
                Log("tcp: unknown command '{0}'", call.Cmd);
                block = new Obj();
                code = Err.COMMAND_MISSING;
            }
            else if (call.Acc == null && !NoTokenCommands.Contains(call.Cmd))
            {
                block = new Obj();
                code = Err.TOKEN_MISSING;
            }
            else
            {
                try { block = handler(call) ?? new Obj(); }
                catch (Fail f) { block = new Obj(); code = f.Code; if (f.Data["message"] is string m) block["message"] = m; }
                catch (Exception e) { Log("tcp {0} failed: {1}", call.Cmd, e); block = new Obj(); code = Err.SERVER; }
            }
            block["cmd"] = call.Cmd;
            block["err_cd"] = code;
            if (!block.ContainsKey("message")) block["message"] = "";
            return block;
        }

        static byte[] ReadExactly(Stream s, int count)
        {
            var buffer = new byte[count];
            for (int got = 0; got < count;)
            {
                int n = s.Read(buffer, got, count - got);
                if (n <= 0) return null;
                got += n;
            }
            return buffer;
        }

        static string Gunzip(byte[] data)
        {
            using (var gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (var reader = new StreamReader(gz, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        static byte[] Gzip(string text)
        {
            var mem = new MemoryStream();
            using (var gz = new GZipStream(mem, CompressionMode.Compress, true))
            {
                byte[] b = new UTF8Encoding(false).GetBytes(text);
                gz.Write(b, 0, b.Length);
            }
            return mem.ToArray();
        }
    }
}
