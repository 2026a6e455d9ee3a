// Command-line start of the content server stand-in (see ContentServer.cs for what it stands in
// for): mono ContentServer.exe [port] [dataFile]. It serves until Ctrl+C or SIGTERM.
using System;
using System.Threading;

namespace MediaAssistant.Stubs.ContentServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = ContentServer.DefaultPort;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: ContentServer.exe [port] [dataFile]");
                return 2;
            }
            var server = new ContentServer(args.Length > 1 ? args[1] : null) { Log = Console.Out };
            server.Start(port);
            Console.WriteLine($"Content server on {server.BaseUri} ({server.Records.Count} records from {server.DataFile}); Ctrl+C stops it.");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
