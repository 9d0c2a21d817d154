// Stand-in for the game's server (not a rebuilt one): `dotnet run --project stubs/Server [-- --port N]`
// listens on 127.0.0.1 only, port from --port, else the SERVER_PORT environment variable, else 8080
// (0 picks a free port); --tutorial N starts new accounts at tutorial step N (default 99: finished).
// It answers the client's API calls (POST to /exec, /login, /sp_start, /sp_link, /dmm_link) from the data
// files and serves the asset bundle lists and blank bundles (GET).
// Data (data/, copied to the output): <api_id>.json is the object answered as index_N for that api id
// (<api_id>.<param><value>.json for a call sending that "type"/"id"); account.json is a new account's
// starting state; assets/*.csv are the bundle lists (line 1 a title, then "bundle name,hex hash");
// files/chapter.tsv is a placeholder scenario chapter (the Utage stand-in's sheet format). All data is small
// and made up; screen numbers in it (missions, banners) are BL.ScreenName values.
using System;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8080;
            string env = Environment.GetEnvironmentVariable("SERVER_PORT");
            if (!string.IsNullOrEmpty(env)) port = int.Parse(env);
            string data = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--data") data = args[i + 1];
            }
            var server = new GameServer(data);
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--tutorial") server.Api.NewAccountTutorial = int.Parse(args[i + 1]);
            int bound = server.Start(port);
            Console.WriteLine("server stand-in listening on http://127.0.0.1:" + bound + "/ (data: " + server.DataDir + ")");
            var done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            server.Stop();
            return 0;
        }
    }
}
