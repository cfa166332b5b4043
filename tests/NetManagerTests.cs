/*
 * Drives the client's network layer against real loopback sockets, with a small server on a worker
 * thread that speaks the framed wire format. The format is a two-byte tag, a four-byte big-endian
 * body length and a gzip-compressed JSON body. Frame writes that format and ReadExactly reads it.
 * The first test points the client at a listener on a free port, answers one monetary refresh and
 * polls until the callback fires. The other tests check how result blocks are parsed and that each
 * server error constant has a system text row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GameLib;
using ICSharpCode.SharpZipLib.GZip;
using LitJson;
using Xunit;

public class NetManagerTests
{
    /// <summary>
    /// Builds one reply frame. Bytes 0–1 are the tag and bytes 2–5 the body length, high byte
    /// first, so a 300-byte body gives 0, 0, 1, 44.
    /// </summary>
    static byte[] Frame(string json)
    {
        var zipped = new MemoryStream();
        // Disposing the gzip stream writes out the remaining compressed data and trailer before
        // ToArray copies the buffer; ToArray still works on the closed MemoryStream.
        using (var gz = new GZipOutputStream(zipped)) { var b = Encoding.UTF8.GetBytes(json); gz.Write(b, 0, b.Length); }
        byte[] body = zipped.ToArray();
        var frame = new byte[6 + body.Length];
        frame[0] = (byte)'N'; frame[1] = (byte)'A';
        frame[2] = (byte)(body.Length >> 24); frame[3] = (byte)(body.Length >> 16); frame[4] = (byte)(body.Length >> 8); frame[5] = (byte)body.Length;
        Buffer.BlockCopy(body, 0, frame, 6, body.Length);
        return frame;
    }

    /// <summary>
    /// A network read may return fewer bytes than asked, so this keeps reading until the buffer is
    /// full and throws EndOfStreamException if the peer closes first.
    /// </summary>
    static void ReadExactly(Stream s, byte[] buf)
    {
        for (int got = 0, n; got < buf.Length; got += n)
            if ((n = s.Read(buf, got, buf.Length - got)) <= 0) throw new EndOfStreamException();
    }

    [Fact]
    public void MonetaryRefreshSendsOneFrameAndStoresTheAnswer()
    {
        // Port 0 lets the OS pick a free port; the chosen port is read back from LocalEndpoint and
        // handed to the client as the server's character port string.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // A fresh temporary folder for each run serves as the engine data path and is deleted in
        // the finally block.
        string dataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "nmtest-" + Guid.NewGuid())).FullName;
        try
        {
            UnityEngine.EngineHost.DataPath = dataPath;
            DynamicEnvironment.RemotServer = new Connecter.GameServer { server = new Connecter.GameServer.GameServerInformation {
                host = "127.0.0.1", character = ((IPEndPoint)listener.LocalEndpoint).Port.ToString() } };
            NetManager.user = new NetData.User { token = "tok-1" };
            // Cleared so the final dn and rb assertions can only pass if this request stored the
            // reply.
            NetManager.monetary = null;

            byte[] header = new byte[6];
            string sentJson = null;
            // Reads exactly one framed request and decodes it. Answers with a reply that echoes
            // the request's payload number and carries one get_user_monetary block with dn 1234
            // and rb 56.
            Task server = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    ReadExactly(stream, header);
                    // Rebuilds the big-endian length from header bytes 2–5, the inverse of what
                    // Frame writes.
                    int len = (header[2] << 24) | (header[3] << 16) | (header[4] << 8) | header[5];
                    byte[] body = new byte[len];
                    ReadExactly(stream, body);
                    using (var reader = new StreamReader(new GZipInputStream(new MemoryStream(body)), Encoding.UTF8))
                        sentJson = reader.ReadToEnd();
                    int payload = (int)JsonMapper.ToObject(sentJson)["payload"];
                    byte[] reply = Frame("{\"payload\":" + payload + ",\"err_cd\":0,\"res_list\":[{\"cmd\":\"get_user_monetary\",\"err_cd\":0,\"dn\":1234,\"rb\":56}]}");
                    stream.Write(reply, 0, reply.Length);
                    // Half-closes the socket after the reply, so the client reads end of stream
                    // instead of waiting for more data.
                    client.Client.Shutdown(SocketShutdown.Send);
                }
            });

            NetManager.ErrorCode? code = null;
            NetManager.MonetaryRefresh(e => code = e);
            var clock = Stopwatch.StartNew();
            // Polls with a 10-second cap; if the callback never fires, code stays null and the
            // CLEAR assertion fails.
            while (code == null && clock.Elapsed < TimeSpan.FromSeconds(10))
            {   // frames paced near real time, so the path's 5 s timeout (counted in frame time) means 5 s
                UnityEngine.EngineHost.Step(1 / 60f);
                System.Threading.Thread.Sleep(16);
            }

            // The server task must finish within a second, showing it read a whole frame and wrote
            // its reply.
            Assert.True(server.Wait(1000));
            Assert.Equal(NetManager.ErrorCode.CLEAR, code);
            Assert.Equal(new byte[] { (byte)'N', (byte)'A' }, new[] { header[0], header[1] });
            JsonData sent = JsonMapper.ToObject(sentJson);
            Assert.Equal("tok-1", (string)sent["token"]);
            // Only a positive payload is required; the exact number is whatever the client chose,
            // and it was echoed back.
            Assert.True((int)sent["payload"] > 0);
            Assert.Equal(1, sent["cmd_list"].Count);
            Assert.Equal("get_user_monetary", (string)sent["cmd_list"][0]["cmd"]);
            Assert.Equal(1234, NetManager.monetary.dn);
            Assert.Equal(56, NetManager.monetary.rb);

            // A server that closes the connection without answering ends the request with no data.
            var ended = new System.Threading.ManualResetEventSlim();
            // Sends straight through NetTCPClient; the callback treats only a null result as the
            // ending.
            NetTCPClient.Send("{}", d => { if (d == null) ended.Set(); });
            // The listener accepts this second connection and closes its sending side at once,
            // without a reply frame.
            using (TcpClient client = listener.AcceptTcpClient()) { client.Client.Shutdown(SocketShutdown.Send); Assert.True(ended.Wait(5000)); }
        }
        finally { listener.Stop(); Directory.Delete(dataPath, true); }
    }

    [Fact]
    public void CheckValidMsgBlockReportsTheFailingCodeOrMissingList()
    {
        var result = new NetManager.NetResult { resultCode = 0, data =
            "{\"payload\":7,\"err_cd\":0,\"res_list\":[{\"cmd\":\"get_user_energy\",\"err_cd\":0},{\"cmd\":\"get_user_monetary\",\"err_cd\":-1234}]}" };
        List<NetMsg.NetMsgRes.NetMsgResBlock> blocks;
        // The first block passes and the second carries -1234. The call therefore returns that
        // code, copies it into resultCode and still hands back both blocks.
        Assert.Equal(-1234, NetManager.CheckValidMsgBlock(out blocks, result));
        Assert.Equal(-1234, result.resultCode);
        Assert.Equal(2, blocks.Count);

        var empty = new NetManager.NetResult { resultCode = 0, data = "{\"payload\":7,\"err_cd\":0}" };
        // Without res_list the call returns -99999 and an empty, non-null list.
        Assert.Equal(-99999, NetManager.CheckValidMsgBlock(out blocks, empty));
        Assert.Empty(blocks);

        // Passing blocks without their record lists are applied as nothing (no friends), not thrown on.
        var bare = new NetManager.NetResult { resultCode = 0, data = "{\"payload\":7,\"err_cd\":0,\"res_list\":[{\"cmd\":\"get_story_record_list\",\"err_cd\":0}," +
            "{\"cmd\":\"set_costume_purchase\",\"err_cd\":0},{\"cmd\":\"set_garden_put_acc\",\"err_cd\":0},{\"cmd\":\"get_friend_list\",\"err_cd\":0}]}" };
        // ApplyReciveState is private and static, so it is reached through reflection, with the
        // result and a null second argument.
        typeof(NetManager).GetMethod("ApplyReciveState", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { bare, null });
        Assert.Empty(NetManager.invenFriends);
    }

    // The alerts show NetTable.GetSystemTxt(code.ToString()): each code the server stand-in answers has its row,
    // else the player reads "Error: ERROR_...".
    [Fact]
    public void EveryErrorCodeTheServerSendsHasASystemText()
    {
        // Points the engine at the repository's Resources folder, so LoadSystemTable reads the
        // real system table.
        UnityEngine.EngineHost.ResourcesPath = Path.Combine(Session.Repo, "Resources");
        NetTable.LoadSystemTable();
        var missing = new List<string>();
        // Scans every type in the server assembly for const int fields. A nonzero value that is
        // also a defined ErrorCode is turned into its enum name, the key the alert looks up.
        foreach (Type type in typeof(GameServer.Server).Assembly.GetTypes())
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.IsLiteral && f.FieldType == typeof(int) && (int)f.GetValue(null) != 0 && Enum.IsDefined(typeof(NetManager.ErrorCode), f.GetValue(null)))
                {
                    string key = ((NetManager.ErrorCode)(int)f.GetValue(null)).ToString();
                    if (!NetTable.IsExistSystemText(key)) missing.Add(key);
                }
        // Missing keys are gathered first, so one failure lists every absent row.
        Assert.Empty(missing);
    }
}
