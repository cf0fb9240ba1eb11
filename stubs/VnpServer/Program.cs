// Stand-in (not the product): console host of the VNP master + storage server stand-in (VnpServer.cs).
// Usage: VnpServer [address (127.0.0.1)] [user (admin)] [password (4321)] [--discovery]
// Prints its ports; stdin commands: "update <camera uid> <name>", "drop", "quit".
using System;
using System.Net;

namespace VnpServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            IPAddress address = IPAddress.Parse(args.Length > 0 && !args[0].StartsWith("--") ? args[0] : "127.0.0.1");
            using (VnpStandIn server = new VnpStandIn())
            {
                if (args.Length > 2 && !args[1].StartsWith("--")) { server.User = args[1]; server.Password = args[2]; }
                server.Start(address);
                if (Array.IndexOf(args, "--discovery") >= 0)
                    server.StartDiscovery(address, 9046, 9045);
                Console.WriteLine("VNP stand-in on {0}: master port {1}, storage port {2}, media port {3}", address, server.MasterPort, server.StoragePort, server.MediaPort);
                string line;
                while ((line = Console.ReadLine()) != null && line != "quit")
                {
                    string[] words = line.Split(new[] { ' ' }, 3);
                    if (words[0] == "update" && words.Length == 3) server.UpdateCamera(uint.Parse(words[1]), words[2]);
                    else if (words[0] == "drop") server.DropMasterClients();
                }
            }
            return 0;
        }
    }
}
