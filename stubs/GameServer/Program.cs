// Stand-in for the game's servers: command-line entry. Options are ServerOptions' fields, e.g.
//   mono GameServer.exe --https-port 8443 --tcp-port 9001 --udp-port 9002 --data-dir Resources --cert-path server.cer
// It prints "[server] ready https=.. tcp=.. udp=.. wg=.. cert=.." and runs until killed.
using System;
using System.Reflection;
using System.Threading;

namespace GameServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            var options = new ServerOptions();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string name = args[i].TrimStart('-').Replace("-", "");
                FieldInfo f = typeof(ServerOptions).GetField(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (f == null || f.FieldType == typeof(System.IO.TextWriter)) { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
                f.SetValue(options, Convert.ChangeType(args[i + 1], f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
            }
            var server = new Server();
            server.Start(options);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
