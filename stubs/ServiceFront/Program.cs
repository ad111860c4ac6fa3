// Stand-in for the library's WCF service: hosts IServiceFront on http://127.0.0.1:PORT/ELibrary/ServiceFront.
namespace Allavik.ELibrary.Service.StandIn
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using System.Threading;

    internal static class Program
    {
        /// <summary>
        /// <c>mono ServiceFront.exe [PORT] [DATA FOLDER]</c>: port 8731 and the Data folder beside the program by
        /// default; runs until Ctrl+C or until it is killed.
        /// </summary>
        private static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            var folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            var address = new Uri("http://127.0.0.1:" + port + "/ELibrary/ServiceFront");

            var binding = new BasicHttpBinding
            {
                TransferMode = TransferMode.Streamed,
                MaxReceivedMessageSize = 64 * 1024 * 1024,
                HostNameComparisonMode = HostNameComparisonMode.Exact,
            };

            var host = new ServiceHost(new LibraryServiceFront(new Library(folder)), address);
            host.AddServiceEndpoint(typeof(IServiceFront), binding, string.Empty);
            host.Description.Behaviors.Add(new UntypedFaults());
            host.Open();
            Console.WriteLine("ServiceFront stand-in listening on " + address + " (data: " + Path.GetFullPath(folder) + ")");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            stop.WaitOne();
            host.Close();
            return 0;
        }
    }
}
