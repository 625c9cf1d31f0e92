// Stand-in for the partner game service: start command.
// dotnet run --project stubs/GameServer -- [--port 5080] [--min-version 1.0] [--token-hours 24]
// Port also from env GAMESERVER_PORT.
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("GAMESERVER_PORT");
            var service = new GameService();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = args[i + 1]; break;
                    case "--min-version": service.MinVersion = new Version(args[i + 1]); break;
                    case "--token-hours": service.TokenLifetime = TimeSpan.FromHours(double.Parse(args[i + 1])); break;
                }
            }
            service.Start(string.IsNullOrEmpty(port) ? 5080 : int.Parse(port));
            Console.WriteLine("game service stand-in on http://127.0.0.1:" + service.Port + "/");
            var quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            quit.WaitOne();
            service.Stop();
        }
    }
}
