// Stand-in of the management server's web API (not the real server): runs ManagementWebApiServer on 127.0.0.1.
// ManagementWebApi.exe [port=11080] [id=admin] [password=admin] [servers=3] [components per server=2] [channels per component=4]
using System;
using System.Threading;

namespace ManagementWebApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int nPort = args.Length > 0 ? int.Parse(args[0]) : 11080;
            string strID = args.Length > 1 ? args[1] : "admin";
            string strPassword = args.Length > 2 ? args[2] : "admin";

            using (ManagementWebApiServer server = new ManagementWebApiServer(nPort))
            {
                server.AddUser(strID, strPassword);
                server.AddData(args.Length > 3 ? int.Parse(args[3]) : 3, args.Length > 4 ? int.Parse(args[4]) : 2, args.Length > 5 ? int.Parse(args[5]) : 4);
                server.Start();
                Console.WriteLine("Management web API stand-in on http://127.0.0.1:" + nPort + "/ (user " + strID + "); Enter stops it");
                if (Console.ReadLine() == null)
                {
                    Thread.Sleep(Timeout.Infinite);     // no console : runs until killed
                }
            }
        }
    }
}
