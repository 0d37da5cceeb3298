// Stand-in for the cloud services: command-line host of CloudServer.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace CloudService
{
    internal static class Program
    {
        /// <summary>Usage: CloudService.exe [dataFile] [prefix] [pageSize]. Runs until Enter or the end of
        /// a terminal's input; with redirected input it runs until killed.</summary>
        private static int Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            string prefix = args.Length > 1 ? args[1] : "http://127.0.0.1:5360/";
            int pageSize = args.Length > 2 ? int.Parse(args[2], CultureInfo.InvariantCulture) : 50;
            using (CloudServer server = CloudServer.Start(dataFile, prefix, pageSize))
            {
                Console.WriteLine("CloudService: serving {0} on {1} (page size {2})", dataFile, server.Prefix, pageSize);
                if (Console.IsInputRedirected)
                    Thread.Sleep(Timeout.Infinite);
                else
                    Console.ReadLine();
            }
            return 0;
        }
    }
}
