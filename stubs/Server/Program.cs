// Stands in for the game's server. Usage: dotnet run --project stubs/Server -- 8080 [DATASET]
// DATASET (optional): a second data set whose files take the place of data/'s, e.g. "newplayer" (data/newplayer/: a player without a name).
// It listens on 127.0.0.1:PORT, prints the login URL (give it to the client as GAME_LOGIN_URL),
// and runs until standard input closes or Ctrl-C (a background job, whose input is /dev/null, runs until stopped).
using System;
using System.IO;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            var server = new StandInServer(null, args.Length > 1 ? args[1] : null);
            server.start(port);
            Console.WriteLine(server.loginUrl);

            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            var reader = new Thread(() =>
            {
                try { while (Console.In.ReadLine() != null) { } } catch (Exception) { }
                done.Set();
            });
            reader.IsBackground = true;
            if (!inputIsDevNull()) reader.Start();
            done.Wait();
            server.stop();
            return 0;
        }

        static bool inputIsDevNull()
        {
            try { return new FileInfo("/proc/self/fd/0").LinkTarget == "/dev/null"; }
            catch (Exception) { return false; }
        }
    }
}
