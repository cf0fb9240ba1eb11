// DataManMS against the VNP stand-in: a media server that drops its master links again and again.
using System;
using System.Linq;
using System.Threading;
using DataManMS.Enumerations;
using VnpServer;
using Xunit;

public partial class DataManMSTests
{
    [Fact]
    public void DroppedServerComesBackAtTheNextRetryEachTime()
    {
        VnpStandIn s = Ready(10);
        Func<int> back = () => Seen.Count(t => t.Item1 == 10 && t.Item2.EventCode == EventCode.MasterServerReconnectSuccess);
        for (int i = back() + 1, last = i + 3; i < last; i++)
        {
            s.DropMasterClients();
            for (DateTime end = DateTime.Now.AddSeconds(15); back() < i; Thread.Sleep(100))
                Assert.True(DateTime.Now < end, "drop " + i + " not back within one 10 s retry");
        }
        Close(10, s);
    }
}
