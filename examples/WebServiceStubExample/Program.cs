// Example of WebServiceStubDll: log in to the management server's web API, list servers, components and channels,
// rename one channel, keep the session alive, and show a call refused for want of a session.
// WebServiceStubExample.exe [address=127.0.0.1] [port=11080] [id=admin] [password=admin]
using System;
using System.Collections.Generic;
using WebServiceStubDll;

namespace WebServiceStubExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string strAddress = args.Length > 0 ? args[0] : "127.0.0.1";
            string strPort = args.Length > 1 ? args[1] : "11080";
            string strID = args.Length > 2 ? args[2] : "admin";
            string strPassword = args.Length > 3 ? args[3] : "admin";

            // Mono's HttpWebRequest waits on thread-pool work: GET_PARALLEL's blocked callers starve a pool that grows slowly
            System.Threading.ThreadPool.SetMinThreads(100, 100);

            WebServiceStub stub = new WebServiceStub(strAddress, strPort, true);

            // 1. no session yet : the call is refused before it is sent
            List<ComponentStubModel> serverList = new List<ComponentStubModel>();
            Console.WriteLine("GET_SERVER_LIST without a session : " + stub.GET_SERVER_LIST(ref serverList));

            // 2. log in
            uint nMissCount = 0, nLockTime = 0;
            string strResponse = "";
            HTTP_STATUS_CODE eRet = stub.POST_SESSION(false, strID, strPassword + "x", "127.0.0.1", 3, "v1.3.0", ref nMissCount, ref nLockTime, ref strResponse);
            Console.WriteLine("login with a wrong password : " + eRet + " MissCount " + nMissCount + " LockTime " + nLockTime);
            eRet = stub.POST_SESSION(false, strID, strPassword, "127.0.0.1", 3, "v1.3.0", ref nMissCount, ref nLockTime, ref strResponse);
            Console.WriteLine("login : " + eRet + " session " + stub.SESSION);
            if (eRet != HTTP_STATUS_CODE.HTTP_OK)
            {
                return 1;
            }

            // 3. servers, their components, and the channels of each component
            eRet = stub.GET_SERVER_LIST(ref serverList);
            Console.WriteLine("GET_SERVER_LIST : " + eRet + ", " + serverList.Count + " servers");
            ChannelStubModel firstChannel = null;
            foreach (ComponentStubModel server in serverList)
            {
                Console.WriteLine("  server " + server.name + " type " + server.type + " " + server.guid);
                List<ComponentStubModel> componentList = new List<ComponentStubModel>();
                stub.GET_COMPONENTV2_LIST(server.guid, ref componentList);
                foreach (ComponentStubModel component in componentList)
                {
                    List<ChannelStubModel> channelList = new List<ChannelStubModel>();
                    stub.GET_CHANNELV2_LIST(component.guid, ref channelList);
                    Console.WriteLine("    component " + component.name + " : " + channelList.Count + " channels");
                    foreach (ChannelStubModel channel in channelList)
                    {
                        Console.WriteLine("      channel " + channel.name + " " + channel.guid);
                        firstChannel = firstChannel ?? channel;
                    }
                }
            }

            // the servers of type 1 by the v3 call, which asks port 9999 whatever port is set
            List<ComponentStubModel> v3List = new List<ComponentStubModel>();
            Console.WriteLine("GET_COMPONENTV3_LIST (port 9999) : " + stub.GET_COMPONENTV3_LIST(1, "servers", null, ref v3List) + ", " + v3List.Count + " servers of type 1");

            // 4. rename one channel and read it back
            if (firstChannel != null)
            {
                Guid channelGuid = new Guid(firstChannel.guid);
                eRet = stub.PATCH_CHANNEL(Guid.Empty, channelGuid, new ChannelStubModel { name = "Entrance" });
                ChannelStubModel changed = null;
                stub.GET_CHANNEL(channelGuid, ref changed);
                Console.WriteLine("PATCH_CHANNEL : " + eRet + ", now named " + changed.name);
            }

            // 5. every channel at once (parallel pages)
            List<ChannelStubModel> allChannels = new List<ChannelStubModel>();
            Console.WriteLine("GET_ALL_CHANNELS : " + stub.GET_ALL_CHANNELS(ref allChannels) + ", " + allChannels.Count + " channels");

            // 6. keep the session alive
            Console.WriteLine("PUT_SESSION : " + stub.PUT_SESSION());
            return 0;
        }
    }
}
