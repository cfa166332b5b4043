// Stand-in for the game's servers: one process for the gate/world/account/asset HTTPS server, the
// game-command TCP server and the chat UDP server. It answers from its own state and the shipped data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace GameServer
{
    public sealed class ServerOptions
    {
        public string Bind = "127.0.0.1";
        public int HttpsPort, TcpPort, UdpPort;             // 0: any free port
        public int WgTcpPort;                               // the world server's commands (0: any free port)
        public string DataDir = "Resources";                // shipped data: Bundles/<name>/... and GameTable/
        public string CertPath = "server.cer";              // the server certificate (DER) is written here
        public string StatePath;                            // optional file keeping the account store between runs
        public string PackageHash = new string('0', 32);    // package hash (32 hex) the qImFine answer is checked with
        public int AppVersion;                              // newest app version: older clients are sent to the store
        public int BundleVersion = 10;                       // raised with the shipped data, so a client fetches its tables again
        public string ServerName = "Server 1";
        public int ServerMax = 1000;
        public int SdkSandbox = 1;                          // 1: test platform (the guest sign-in is offered)
        public string CloseFrom = "", CloseTo = "";         // maintenance window (both set: closed inside it)
        public string StoreUrl = "", VideoUrl = "";
        public string UiOff = "n,n,n,,n,n,n,n,n,n,n,n,n,n,n,n";  // per-feature switches, comma list
        public string EventKeys = "";                       // web-portal event keys, '|' separated
        public string Notice = "";                          // web-portal notice text
        public string Coupons = "";                         // coupon codes: CODE=type:id:qty, ';' separated
        public string NewTutorial = "nnnnnnnnnnnn";         // tutorial steps (y/n) a new character starts with
        public int MaxEnergy = 10, EnergySeconds = 120;
        public int Channels = 10, ChannelSize = 100;
        public string TournTeam = "s";                      // the official tournament's team kind (TournamentHelper.TeamType: s, t, c, f)
        public TextWriter Log = Console.Out;
    }

    /// <summary>A TCP command handler; `NoToken` commands are taken before sign-in.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class TcpAttribute : Attribute { public bool NoToken; }

    /// <summary>A UDP command handler.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class UdpAttribute : Attribute { }

    public sealed partial class Server : IDisposable
    {
        public ServerOptions Options { get; private set; }
        public int HttpsPort { get; private set; }
        public int TcpPort { get; private set; }
        public int UdpPort { get; private set; }
        public int WgTcpPort { get; private set; }
        public string CertPath { get; private set; }
        public string BaseUrl { get { return "https://" + Options.Bind + ":" + HttpsPort + "/"; } }

        /// <summary>TCP commands by name (filled from the [Tcp] methods; more can be added).</summary>
        public readonly Dictionary<string, Func<Call, Obj>> TcpCommands = new Dictionary<string, Func<Call, Obj>>();
        public readonly HashSet<string> NoTokenCommands = new HashSet<string>();
        /// <summary>UDP commands by name (filled from the [Udp] methods; more can be added).</summary>
        public readonly Dictionary<string, Action<UdpMsg>> UdpCommands = new Dictionary<string, Action<UdpMsg>>();

        /// <summary>Guards all state; every handler runs under it.</summary>
        public readonly object Sync = new object();
        volatile bool running;
        TcpListener httpsListener, tcpListener, wgListener;
        UdpClient udp;
        X509Certificate2 cert;
        readonly List<Thread> threads = new List<Thread>();

        public Server()
        {
            foreach (MethodInfo m in typeof(Server).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var tcp = m.GetCustomAttribute<TcpAttribute>();
                if (tcp != null)
                {
                    TcpCommands[m.Name] = (Func<Call, Obj>)Delegate.CreateDelegate(typeof(Func<Call, Obj>), this, m);
                    if (tcp.NoToken) NoTokenCommands.Add(m.Name);
                }
                if (m.GetCustomAttribute<UdpAttribute>() != null)
                    UdpCommands[m.Name] = (Action<UdpMsg>)Delegate.CreateDelegate(typeof(Action<UdpMsg>), this, m);
            }
        }

        public void Start(ServerOptions options)
        {
            Options = options;
            LoadState();
            LoadData();
            MakeCertificate();
            IPAddress bind = IPAddress.Parse(options.Bind);
            httpsListener = new TcpListener(bind, options.HttpsPort);
            httpsListener.Start();
            tcpListener = new TcpListener(bind, options.TcpPort);
            tcpListener.Start();
            wgListener = new TcpListener(bind, options.WgTcpPort);
            wgListener.Start();
            udp = new UdpClient(new IPEndPoint(bind, options.UdpPort));
            HttpsPort = ((IPEndPoint)httpsListener.LocalEndpoint).Port;
            TcpPort = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            WgTcpPort = ((IPEndPoint)wgListener.LocalEndpoint).Port;
            UdpPort = ((IPEndPoint)udp.Client.LocalEndPoint).Port;
            running = true;
            Spawn(() => AcceptLoop(httpsListener, ServeHttps));
            Spawn(() => AcceptLoop(tcpListener, client => ServeTcp(client)));
            Spawn(() => AcceptLoop(wgListener, client => ServeTcp(client, true)));
            Spawn(UdpLoop);
            Log("ready https={0} tcp={1} udp={2} wg={3} cert={4}", HttpsPort, TcpPort, UdpPort, WgTcpPort, CertPath);
        }

        public void Stop()
        {
            if (!running) return;
            running = false;
            httpsListener.Stop();
            tcpListener.Stop();
            wgListener.Stop();
            udp.Close();
            foreach (Thread t in threads) t.Join(2000);
            threads.Clear();
        }

        public void Dispose() { Stop(); }

        void Spawn(ThreadStart body)
        {
            var t = new Thread(body) { IsBackground = true };
            threads.Add(t);
            t.Start();
        }

        void AcceptLoop(TcpListener listener, Action<TcpClient> serve)
        {
            while (running)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { if (running) continue; return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    using (client)
                    {
                        try { client.ReceiveTimeout = client.SendTimeout = 30000; serve(client); }
                        catch (Exception e) { if (running) Log("connection error: {0}", e.Message); }
                    }
                });
            }
        }

        public void Log(string format, params object[] args)
        {
            TextWriter log = Options != null ? Options.Log : null;
            if (log == null) return;
            lock (log) log.WriteLine("[server] " + string.Format(format, args));
        }

        /// <summary>A self-signed certificate for the bind address, made at each start; the DER form goes to CertPath.</summary>
        void MakeCertificate()
        {
            // Mono's PKCS#8 writer keeps a leading zero byte of a key number, which the TLS library refuses as
            // not minimal DER: the handshake then has no private key. Such a key is made again.
            RSACryptoServiceProvider rsa;
            RSAParameters k;
            do { rsa = new RSACryptoServiceProvider(2048); k = rsa.ExportParameters(true); }
            while (k.D[0] == 0 || k.DP[0] == 0 || k.DQ[0] == 0 || k.InverseQ[0] == 0);
            var builder = new Mono.Security.X509.X509CertificateBuilder(3)
            {
                SerialNumber = Guid.NewGuid().ToByteArray(),
                IssuerName = "CN=" + Options.Bind,
                SubjectName = "CN=" + Options.Bind,
                NotBefore = DateTime.UtcNow.AddDays(-1),
                NotAfter = DateTime.UtcNow.AddYears(5),
                SubjectPublicKey = rsa,
                Hash = "SHA256",
            };
            byte[] der = builder.Sign(rsa);
            var p12 = new Mono.Security.X509.PKCS12 { Password = "stand-in" };
            p12.AddCertificate(new Mono.Security.X509.X509Certificate(der));
            p12.AddPkcs8ShroudedKeyBag(rsa);
            cert = new X509Certificate2(p12.GetBytes(), "stand-in");
            CertPath = Path.GetFullPath(Options.CertPath);
            Directory.CreateDirectory(Path.GetDirectoryName(CertPath));
            File.WriteAllBytes(CertPath, der);
        }
    }
}
