// Stand-in (not the product): console host of the VNP master + storage server stand-in (VnpServer.cs).
// Usage: VnpServer [address (127.0.0.1)] [user (admin)] [password (4321)] [--discovery] [--metadata]
// Prints its ports; stdin commands: "update <camera uid> <name>", "status <uid> <sub> <detail> <status>"
// (object event, as ObjectStatus), "event <event id>" (server event), "drop", "quit".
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
                server.Metadata = Array.IndexOf(args, "--metadata") >= 0;
                server.Start(address);
                if (Array.IndexOf(args, "--discovery") >= 0)
                    server.StartDiscovery(address, 9046, 9045);
                Console.WriteLine("VNP stand-in on {0}: master port {1}, storage port {2}, media port {3}", address, server.MasterPort, server.StoragePort, server.MediaPort);
                string line;
                while ((line = Console.ReadLine()) != null && line != "quit")
                {
                    string[] words = line.Split(new[] { ' ' }, line.StartsWith("status ") ? 5 : 3);
                    if (words[0] == "update" && words.Length == 3) server.UpdateCamera(uint.Parse(words[1]), words[2]);
                    else if (words[0] == "status" && words.Length == 5) server.ObjectStatus(uint.Parse(words[1]), byte.Parse(words[2]), byte.Parse(words[3]), int.Parse(words[4]));
                    else if (words[0] == "event" && words.Length == 2) server.ServerEvent(byte.Parse(words[1]));
                    else if (words[0] == "drop") server.DropMasterClients();
                }
            }
            return 0;
        }
    }
}
