// Stand-in for the parade web service and news feed (cannot be had here): runs ParadeService on 127.0.0.1.
using System;
using System.Threading;

namespace ParadeServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: ParadeServer [port]");
                return 2;
            }

            using (var service = ParadeService.Start(port))
            {
                Console.WriteLine($"ParadeServer listening on {service.Url} (data: {service.DataDir})");
                Console.WriteLine("Press Enter to stop.");
                // Enter stops it; with no console input (started in the background) it runs until killed.
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
