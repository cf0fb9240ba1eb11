/*
 * Runs DataMan from DataManMoxa against an in-process IoBox on loopback whose slots follow SLOTS.
 * xUnit makes a new instance for each test, so each test gets a fresh box, DataMan and pair of
 * queues. The constructor points MoxaDevice.webPort at the box and feeds responses and events into
 * the queues; Dispose disconnects device 1 and stops the box. Tests connect through Open, drive
 * the box and read what DataMan reports through Next and Count.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using Xunit;

using DataManMoxa;
using DataManMoxa.DataStructure;
using DataManMoxa.Enumerations;
using DataManMoxa.EventArgs;
using MoxaMxio;

// One class: the tests share the static MoxaDevice.webPort, so they run one at a time.
public class DataManMoxaTests : IDisposable
{
    // Head unit, DI (module IN 0), an unknown module, DO (module OUT 0), DI (module IN 1).
    static readonly ushort[] SLOTS = { 0x4010, 0x1601, 0x3810, 0x2601, 0x1601 };
    /// <summary>
    /// Created with port 0; the port in use is read back from m_box.Port.
    /// </summary>
    IoBox m_box = new IoBox("127.0.0.1", 0, SLOTS);
    DataMan m_dm = new DataMan();
    BlockingCollection<DeviceEventArgs> m_responses = new BlockingCollection<DeviceEventArgs>();
    BlockingCollection<DeviceEventArgs> m_events = new BlockingCollection<DeviceEventArgs>();

    public DataManMoxaTests()
    {
        m_box.Subnet = "255.255.255.0";
        m_box.Gateway = "127.0.0.254";
        m_box.MacAddress = "02:00:00:00:00:01";
        MoxaDevice.webPort = m_box.Port;
        m_dm.Response += (id, e) => m_responses.Add(e);
        m_dm.Event += (id, e) => m_events.Add(e);
    }

    public void Dispose()
    {
        m_dm.Disconnect(1);
        m_box.Stop();
    }

    /// <summary>
    /// Takes entries until one has the command and returns it, discarding the others on the way, or
    /// returns null when the time is up. The time left is worked out again on each pass and kept at
    /// zero or above.
    /// </summary>
    static DeviceEventArgs Next(BlockingCollection<DeviceEventArgs> q, MOXA_COMMAND cmd, int ms = 3000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        DeviceEventArgs e;
        while (q.TryTake(out e, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
            if (e.Command == (uint)cmd)
                return e;
        return null;
    }

    /// <summary>
    /// Sleeps first, then drains the whole queue and counts the command. Other entries are lost,
    /// and ms = 0 just flushes the queue.
    /// </summary>
    static int Count(BlockingCollection<DeviceEventArgs> q, MOXA_COMMAND cmd, int ms)
    {
        Thread.Sleep(ms);
        int n = 0;
        DeviceEventArgs e;
        while (q.TryTake(out e))
            if (e.Command == (uint)cmd)
                n++;
        return n;
    }

    MoxaInfo Open()
    {
        // Connects as device 1 with 0 as the last argument. GetMoxaDevice then answers with
        // OBJECT_LIST.
        m_dm.Connect(1, "NA-4010", "127.0.0.1", m_box.Port, "admin", "", 0);
        Assert.Equal(MOXA_RES_CODE.NOERR, Next(m_responses, MOXA_COMMAND.DEVICE_CONNECT).Data);
        m_dm.GetMoxaDevice(1);
        return (MoxaInfo)Next(m_responses, MOXA_COMMAND.OBJECT_LIST).Data;
    }

    AlarmOutControl SetOutput(int channel, bool action)
    {
        // Always module 0, the one DO module.
        m_dm.AlarmOutControl(1, new AlarmOutControl { Module = 0, Channel = channel, Action = action });
        return (AlarmOutControl)Next(m_responses, MOXA_COMMAND.ALARMOUT_CONTROL).Data;
    }

    [Fact]
    public void Connect_AsAdmin_ListsTheModules()
    {
        MoxaInfo info = Open();

        Assert.Equal("NA-4010", info.ModelName);
        // The head unit is not listed, and the unknown slot shows as NONE. moduleNumber counts
        // within each type, which gives IN 0, 0, OUT 0, IN 1.
        Assert.Equal(new[] { MODULE_TYPE.ALARM_IN, MODULE_TYPE.NONE, MODULE_TYPE.ALARM_OUT, MODULE_TYPE.ALARM_IN },
            info.moduleList.ConvertAll(m => m.moduleType).ToArray());
        Assert.Equal(new uint[] { 0, 0, 0, 1 }, info.moduleList.ConvertAll(m => m.moduleNumber).ToArray());
    }

    [Fact]
    public void Connect_WrongIdWhenRefused_IsLoginError()
    {
        // The box is stopped, so the connection is refused; with "guest" the result is
        // ERR_LOGIN_ID.
        m_box.Stop();
        m_dm.Connect(1, "NA-4010", "127.0.0.1", m_box.Port, "guest", "", 0);
        Assert.Equal(MOXA_RES_CODE.ERR_LOGIN_ID, Next(m_responses, MOXA_COMMAND.DEVICE_CONNECT).Data);
    }

    [Fact]
    public void AlarmInput_TriggersWhileOn_StopsWhenOff()
    {
        Open();
        // Slot 4 is module IN 1, so the event reports module 1, channel 5.
        m_box.SetInput(4, 5, true);
        AlarmStatus status = (AlarmStatus)Next(m_events, MOXA_COMMAND.ALARM_TRIGGER).Data;
        Assert.Equal(1, status.Module);
        Assert.Equal(5, status.Channel);
        // Triggers repeat while the input stays on: at least two more within 500 ms.
        Assert.True(Count(m_events, MOXA_COMMAND.ALARM_TRIGGER, 500) >= 2);

        m_box.SetInput(4, 5, false);
        // Drains triggers already on their way before the quiet period is checked.
        Count(m_events, MOXA_COMMAND.ALARM_TRIGGER, 300);
        Assert.Equal(0, Count(m_events, MOXA_COMMAND.ALARM_TRIGGER, 400));
    }

    [Fact]
    public void AlarmOutControl_SetsTheOutput_AndTheEventReportsIt()
    {
        Open();
        Assert.Equal(MOXA_RES_CODE.NOERR, SetOutput(2, true).ResCode);
        // Slot 3 is module OUT 0.
        Assert.True(m_box.GetOutput(3, 2));

        AlarmOutControl changed = (AlarmOutControl)Next(m_events, MOXA_COMMAND.ALARMOUT_CONTROL).Data;
        Assert.Equal(2, changed.Channel);
        Assert.True(changed.Action);
    }

    [Fact]
    public void NetworkInfo_IsReadFromTheBoxPage()
    {
        MoxaInfo info = Open();

        Assert.Equal("255.255.255.0", info.Subnet);
        Assert.Equal("127.0.0.254", info.Gateway);
        Assert.Equal("02:00:00:00:00:01", info.MacAddress);
    }

    [Fact]
    public void LinkLoss_RaisesDeviceDisconnect_AndPollingStops()
    {
        Open();
        m_box.SetInput(1, 0, true);
        Assert.NotNull(Next(m_events, MOXA_COMMAND.ALARM_TRIGGER));

        m_box.DropLinks();
        Assert.NotNull(Next(m_events, MOXA_COMMAND.DEVICE_DISCONNECT));
        // After the disconnect event, no trigger arrives even though input 0 of IN 0 is still on.
        Assert.Equal(0, Count(m_events, MOXA_COMMAND.ALARM_TRIGGER, 400));
    }

    [Fact]
    public void Disconnect_WhileAnInputIsOn_StopsPolling()
    {
        Open();
        m_box.SetInput(1, 0, true);
        Assert.NotNull(Next(m_events, MOXA_COMMAND.ALARM_TRIGGER));

        m_dm.Disconnect(1);
        // Flushes triggers queued before the disconnect.
        Count(m_events, MOXA_COMMAND.ALARM_TRIGGER, 0);
        Assert.Equal(0, Count(m_events, MOXA_COMMAND.ALARM_TRIGGER, 300));
    }

    [Fact]
    public void AlarmOutControl_KeepsTheOtherOutputs()
    {
        Open();
        SetOutput(2, true);
        Assert.NotNull(Next(m_events, MOXA_COMMAND.ALARMOUT_CONTROL));
        SetOutput(4, true);

        Assert.True(m_box.GetOutput(3, 2));
        // Setting channel 4 leaves channel 2 on.
        Assert.True(m_box.GetOutput(3, 4));
    }

    [Fact]
    public void AlarmOutControl_AfterLinkLoss_IsNetworkError()
    {
        Open();
        m_box.DropLinks();
        Assert.NotNull(Next(m_events, MOXA_COMMAND.DEVICE_DISCONNECT));

        Assert.Equal(MOXA_RES_CODE.ERR_NETWORK, SetOutput(2, true).ResCode);
    }

    [Fact]
    public void Connect_AdminWhenRefused_IsNetworkError_ThenTheTimerReconnects()
    {
        m_box.Stop();
        // Passes 1 as the last argument, where Open passes 0. An admin login refused at the
        // network level gives ERR_NETWORK, not a login error.
        m_dm.Connect(1, "NA-4010", "127.0.0.1", m_box.Port, "admin", "", 1);
        Assert.Equal(MOXA_RES_CODE.ERR_NETWORK, Next(m_responses, MOXA_COMMAND.DEVICE_CONNECT).Data);

        // A new box on the same port; Dispose stops this one, since the field now refers to it.
        m_box = new IoBox("127.0.0.1", m_box.Port, SLOTS);
        Assert.NotNull(Next(m_events, MOXA_COMMAND.DEVICE_CONNECT, 8000));
    }
}
