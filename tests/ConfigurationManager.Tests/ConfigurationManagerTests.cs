using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CommonLib;
using CommonLib.Channels;
using ConfigurationManager.Infrastructure;
using ConfigurationManager.Interface;
using ConfigurationManager.Model;
using ConfigurationManager.Services;
using ConfigurationManager.ViewModel;
using Xunit;

// The tool's pages that hold WPF windows (device page, user-group tree, message boxes) cannot be
// loaded under Mono; these tests run the logic they rest on that needs no WPF. One class: the
// tool's DataCenter is a process singleton.
public class ConfigurationManagerTests
{
    private static readonly List<Type> Types = new List<Type> { typeof(MediaGateway), typeof(TransactionServer), typeof(Recorder),
        typeof(Camera), typeof(Sensor), typeof(Relay), typeof(Epos) };

    [Fact]
    public void DeviceTree_BuiltFromServerList_UnitsAddedAndDeletedLive()
    {
        var server = new ConfigServer.ConfigServer();
        var messenger = new MessengerService();
        var configMan = new ConfigurationMan(server, messenger);
        Guid gw = Guid.NewGuid(), rec = Guid.NewGuid(), cam1 = Guid.NewGuid(), cam2 = Guid.NewGuid();
        server.AddObjects(new List<BaseObj> { new MediaGateway(gw, Guid.Empty), new Recorder(rec, gw, RECORDER_TYPE.NVR), new Camera(cam1, rec) });

        ObservableCollection<EnhancedTreeViewItem> devices = null;
        var linear = new ConcurrentDictionary<Guid, List<UnitModel>>();
        // The calls DeviceRegistrationViewModel's OnGetUnitList / OnAddUnitList (camera) make.
        messenger.Messenger.Register<Message>("GetUnitList", m =>
        {
            devices = CMCommUtil.SortUnitListAsUnitModels((IEnumerable<BaseObj>)m.Payload, new EnhancedTreeViewItem(), Types,
                f => f.UnitType == typeof(MediaGateway) && ((BaseComponent)f.BaseUnit).SystemUuid == DEF_VALUE.LOCAL_SYSTEM_GUID);
            CMCommUtil.GetLinearUnitModelsFromRootUnitModels(devices, ref linear);
        });
        messenger.Messenger.Register<Message>("AddUnitList", m =>
        {
            var added = ((IEnumerable<BaseObj>)m.Payload).ToList();
            if (!(added[0] is Camera))
                return;
            UnitModel recorder = linear[((Camera)added[0]).ParentUuid][0];
            CMCommUtil.SortUnitListAsUnitModels(added, recorder, Types, s => s.UID == recorder.UID, null, p => p.UID, false);
        });
        List<BaseObj> deleted = null;
        messenger.Messenger.Register<Message>("DeleteUnitList", m => deleted = ((IEnumerable<BaseObj>)m.Payload).ToList());

        configMan.Start();
        Assert.True(SpinWait.SpinUntil(() => devices != null, 5000));
        UnitModel root = Assert.IsType<MediaGatewayModel>(Assert.Single(devices));
        UnitModel recNode = (UnitModel)Assert.Single(root.Children);
        Assert.Equal(rec, recNode.UID);
        Assert.Equal(cam1, Assert.Single(recNode.Children).UID);

        server.AddObjects(new List<BaseObj> { new Camera(cam2, rec) });
        Assert.True(SpinWait.SpinUntil(() => recNode.Children.Count == 2, 5000));
        Assert.Equal(new[] { cam1, cam2 }, recNode.Children.Select(c => c.UID));
        Assert.Equal(rec, configMan.GetUnitWithUID(cam2).ParentUuid);

        server.DeleteUnits(new List<Guid> { rec });
        Assert.True(SpinWait.SpinUntil(() => deleted != null, 5000));
        Assert.Equal(new[] { cam2, cam1, rec }.OrderBy(g => g), deleted.Select(d => d.Uuid).OrderBy(g => g));
        Assert.Null(configMan.GetUnitWithUID(cam1));
    }

    [Fact]
    public void SiteTree_ChannelsGroupedByDeviceUnderTheirSites()
    {
        DataCenter dc = DataCenter.GetInstance();
        Guid rec = Guid.NewGuid(), cam1 = Guid.NewGuid(), cam2 = Guid.NewGuid(), sub = Guid.NewGuid();
        var units = new List<BaseObj> { new Site(DEF_VALUE.DEFAULT_SITE_UID, Guid.Empty), new Site(sub, DEF_VALUE.DEFAULT_SITE_UID) { Name = "Lobby" },
            new Camera(cam1, rec), new Camera(cam2, rec) };
        BaseUnit recorder = new Recorder(rec, Guid.Empty, RECORDER_TYPE.NVR);
        dc.AddChannel(ref recorder);
        var table = new SiteTable(DEF_VALUE.DEFAULT_SITE_UID);
        table.AddNode(DEF_VALUE.DEFAULT_SITE_UID, Guid.Empty, CHANNEL_TYPE.SITE);
        table.AddNode(sub, DEF_VALUE.DEFAULT_SITE_UID, CHANNEL_TYPE.SITE);
        table.AddNode(cam1, DEF_VALUE.DEFAULT_SITE_UID, CHANNEL_TYPE.CAMERA);
        table.AddNode(cam2, sub, CHANNEL_TYPE.CAMERA);
        lock (dc.m_lstConfig)
            dc.m_lstConfig[table.Uuid] = table;

        var tree = new AssignmentSiteViewModel();
        tree.SetUnits(units);

        UnitModel root = (UnitModel)Assert.Single(tree.RootUnits);
        Assert.Equal(DEF_VALUE.DEFAULT_SITE_UID, root.UID);
        Assert.Equal(new[] { sub, rec }, root.Children.Select(c => c.UID));
        Assert.Equal(cam1, Assert.Single(root.Children[1].Children).UID);
        Assert.Equal(cam2, Assert.Single(Assert.Single(root.Children[0].Children).Children).UID);
        Assert.Equal(new[] { rec }, tree.GetDeviceIDList().Distinct());

        // With federation shown but no federation entry of this system, the default site is the root.
        var fedTree = new AssignmentSiteViewModel { ShowfederationInfo = true };
        fedTree.SetUnits(units);
        Assert.Equal(new[] { sub, rec }, Assert.Single(fedTree.RootUnits).Children.Select(c => c.UID));
    }

    [Fact]
    public void Find_SelectsEachMatchInTurnOnItsOwner()
    {
        var recorder = new UnitModel(new Recorder(Guid.NewGuid(), Guid.Empty, RECORDER_TYPE.NVR) { Name = "NVR" });
        var cam1 = new UnitModel(new Camera(Guid.NewGuid(), recorder.UID) { Name = "Gate cam" });
        var cam2 = new UnitModel(new Camera(Guid.NewGuid(), recorder.UID) { Name = "Yard cam" });
        recorder.AddChild(cam1);
        recorder.AddChild(cam2);
        var owner = new Owner();
        var find = new FindObjectViewModel(new ObservableCollection<EnhancedTreeViewItem> { recorder }, owner, null) { SearchText = "cam" };

        find.Find();
        Assert.Same(cam1, owner.SelectedUnit);
        find.Find();
        Assert.Same(cam2, owner.SelectedUnit);
        find.Find();
        Assert.Same(cam1, owner.SelectedUnit);
    }

    public class Owner
    {
        public UnitModel SelectedUnit { get; set; }
    }
}
