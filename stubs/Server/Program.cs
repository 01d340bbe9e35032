// Stand-in for the game's own server, which can't be had here: the console entry point.
// Usage: dotnet run --project stubs/Server -- PORT [CONFIG_DIR]   (PORT 0 picks a free port)
using System;
using System.Threading;

namespace Server
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            int port = 0;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: Server PORT [CONFIG_DIR]");
                return 2;
            }
            string configDir = args.Length > 1 ? args[1] : null;

            using (ManualResetEvent stop = new ManualResetEvent(false))
            using (GameServer server = GameServer.Start(port, configDir))
            {
                server.Log = Console.Out;
                Console.CancelKeyPress += (sender, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                Console.WriteLine("Game server stand-in listening on " + server.Url);
                Console.WriteLine("Config: " + server.ConfigDir);
                stop.WaitOne();
            }
            return 0;
        }
    }
}
