// Runs the stand-in for the school's game server, which can't be had here:
// `dotnet run --project stubs/Server -- --port 8080` serves until Ctrl+C or until stdin closes.
namespace StickmenServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8080;
            int at = Array.IndexOf(args, "--port");
            if (at >= 0 && at + 1 < args.Length)
            {
                port = int.Parse(args[at + 1]);
            }
            using var server = GameServer.Start(port);
            Console.WriteLine("serving on " + server.BaseUrl);

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            Task.Run(() =>
            {
                while (Console.In.ReadLine() != null)
                {
                }
                stop.Set();
            });
            stop.Wait();
        }
    }
}
