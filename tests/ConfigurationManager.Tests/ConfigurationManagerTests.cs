/*
 * Runs ConfigurationMan against the server App.CreateServer builds and checks what reaches the
 * handlers registered on a MessengerService: the device tree built from "GetUnitList", cameras
 * added and recorders deleted live, an edit and its answer, the DeviceToSiteViewModel site tree
 * and the device-name option. FindObjectViewModel's search is checked on a small tree built in
 * memory. Each test makes its own messenger and ConfigurationMan and registers its handlers before
 * calling Start, so the messages Start brings about reach them. Answers arrive on other threads,
 * so the tests poll with SpinWait.SpinUntil for up to five seconds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using CommonLib;
using CommonLib.Channels;
using ConfigurationManager;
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
    /// <summary>
    /// The unit classes passed to both SortUnitListAsUnitModels calls in the device-tree test.
    /// </summary>
    private static readonly List<Type> Types = new List<Type> { typeof(MediaGateway), typeof(TransactionServer), typeof(Recorder),
        typeof(Camera), typeof(Sensor), typeof(Relay), typeof(Epos) };

    // A unit of the server's starting units (ConfigServerUnits.txt), by its number there.
    private static Guid Id(string strId) => Guid.Parse(strId.PadLeft(32, '0'));

    /// <summary>
    /// The unit list from Start becomes a tree under the local system's MediaGateway. A camera
    /// added at the server is then sorted into its recorder's node in place, and deleting that
    /// recorder reports the recorder together with every unit beneath it.
    /// </summary>
    [Fact]
    public void DeviceTree_BuiltFromServerList_UnitsAddedAndDeletedLive()
    {
        var server = App.CreateServer();
        var messenger = new MessengerService();
        var configMan = new ConfigurationMan(server, messenger);
        // rec is starting unit 20. cam2 is a fresh Guid, so the added camera cannot clash with any
        // starting unit.
        Guid rec = Id("20"), cam2 = Guid.NewGuid();

        // Stays null until the GetUnitList handler runs; the SpinUntil after Start polls for it.
        ObservableCollection<EnhancedTreeViewItem> devices = null;
        // Maps each UID to its UnitModel entries and is filled by flattening the built tree. The
        // AddUnitList handler finds a camera's recorder node here.
        var linear = new ConcurrentDictionary<Guid, List<UnitModel>>();
        // The calls DeviceRegistrationViewModel's OnGetUnitList / OnAddUnitList (camera) make.
        messenger.Messenger.Register<Message>("GetUnitList", m =>
        {
            // The predicate picks the root: a MediaGateway whose SystemUuid is the local system's.
            devices = CMCommUtil.SortUnitListAsUnitModels((IEnumerable<BaseObj>)m.Payload, new EnhancedTreeViewItem(), Types,
                f => f.UnitType == typeof(MediaGateway) && ((BaseComponent)f.BaseUnit).SystemUuid == DEF_VALUE.LOCAL_SYSTEM_GUID);
            // Passed by ref and filled with every node of the new tree, so it must be built before
            // any AddUnitList message is handled.
            CMCommUtil.GetLinearUnitModelsFromRootUnitModels(devices, ref linear);
        });
        messenger.Messenger.Register<Message>("AddUnitList", m =>
        {
            var added = ((IEnumerable<BaseObj>)m.Payload).ToList();
            // Only additions whose first object is a Camera are sorted into the tree; any other
            // payload is ignored.
            if (!(added[0] is Camera))
                return;
            // The camera's ParentUuid gives the recorder's UID; the first model stored for that
            // UID is the node to grow.
            UnitModel recorder = linear[((Camera)added[0]).ParentUuid][0];
            // Sorts the added objects under the existing recorder node, picked by UID. The test's
            // tree therefore grows where it is rather than being rebuilt.
            CMCommUtil.SortUnitListAsUnitModels(added, recorder, Types, s => s.UID == recorder.UID, null, p => p.UID, false);
        });
        List<BaseObj> deleted = null;
        messenger.Messenger.Register<Message>("DeleteUnitList", m => deleted = ((IEnumerable<BaseObj>)m.Payload).ToList());

        configMan.Start();
        Assert.True(SpinWait.SpinUntil(() => devices != null, 5000));
        // Exactly one root is expected, and it must be a MediaGatewayModel.
        UnitModel root = Assert.IsType<MediaGatewayModel>(Assert.Single(devices));
        Assert.Equal(Id("10"), root.UID);
        // The gateway's children in order: recorder 20, then unit 30.
        Assert.Equal(new[] { rec, Id("30") }, root.Children.Select(c => c.UID));
        UnitModel recNode = (UnitModel)root.Children[0];
        Assert.Equal(new[] { Id("21"), Id("22"), Id("23") }, recNode.Children.Select(c => c.UID));

        server.AddObjects(new List<BaseObj> { new Camera(cam2, rec) });
        // The recorder goes from three children to four, with the new camera appended last at
        // index 3.
        Assert.True(SpinWait.SpinUntil(() => recNode.Children.Count == 4, 5000));
        Assert.Equal(cam2, recNode.Children[3].UID);
        // The manager's own store holds the new camera with its parent as well, not just the tree.
        Assert.Equal(rec, configMan.GetUnitWithUID(cam2).ParentUuid);

        server.DeleteUnits(new List<Guid> { rec });
        Assert.True(SpinWait.SpinUntil(() => deleted != null, 5000));
        // Both sides are sorted because the payload's order is not checked. The five UIDs are the
        // recorder, its three starting cameras and the added camera.
        Assert.Equal(new[] { cam2, Id("21"), Id("22"), Id("23"), rec }.OrderBy(g => g), deleted.Select(d => d.Uuid).OrderBy(g => g));
        // The children of the deleted recorder are gone from the store too.
        Assert.Null(configMan.GetUnitWithUID(Id("21")));
    }

    /// <summary>
    /// The edited unit is stored before OnResponse is sent, so reading it right after the answer
    /// already shows the new name.
    /// </summary>
    [Fact]
    public void Edit_StoredBeforeItsAnswer()
    {
        var messenger = new MessengerService();
        var configMan = new ConfigurationMan(App.CreateServer(), messenger);
        // One queue takes both the OnResponse payloads and a marker for the unit-list load, so a
        // single TryTake waits for either one.
        var answers = new BlockingCollection<RequestObj>();
        messenger.Messenger.Register<Message>("OnResponse", m => answers.Add((RequestObj)m.Payload));
        messenger.Messenger.Register<Message>("GetUnitList", m => answers.Add(new RequestObj(REQ_TYPE.GET_OBJECT)));
        configMan.Start();
        // Waits for the unit list so that GetUnitWithUID can find unit 20 before it is copied.
        Assert.True(answers.TryTake(out _, 5000));

        // The device page's apply: the edited copy of the selected recorder; its answer reloads it.
        var rec = (Recorder)configMan.GetUnitWithUID(Id("20")).Copy();
        // Only the copy is renamed; the stored recorder changes only through the EDIT_UNITS
        // request below.
        rec.Name = "Front NVR";
        configMan.RequestCall(REQ_TYPE.EDIT_UNITS, SUB_REQ_TYPE.EDIT_DEVICE_INFO, new List<BaseObj> { rec });
        Assert.True(answers.TryTake(out RequestObj answer, 5000));
        Assert.Equal(RES_CODE.CMD_SUCCESS, answer.m_nResCode);
        // Read after the answer, the stored unit carries the new name.
        Assert.Equal("Front NVR", configMan.GetUnitWithUID(Id("20")).Name);
    }

    /// <summary>
    /// The site page builds its tree from the server's list, and a site-table grant sent through
    /// RequestCall rebuilds it with the granted camera under its recorder in the chosen site.
    /// </summary>
    [Fact]
    public void DeviceToSitePage_SiteTreeFromServerList_SiteTableUpdateShown()
    {
        var messenger = new MessengerService();
        var configMan = new ConfigurationMan(App.CreateServer(), messenger);
        var page = new DeviceToSiteViewModel(messenger);
        // The page is started before the manager so that its handlers get the first unit list.
        page.StartService();
        configMan.Start();
        // RootUnits stays null until the page has built its tree.
        Assert.True(SpinWait.SpinUntil(() => page.SiteTree.RootUnits != null, 5000));

        // Channels grouped by device under their sites.
        UnitModel root = (UnitModel)Assert.Single(page.SiteTree.RootUnits);
        Assert.Equal(DEF_VALUE.DEFAULT_SITE_UID, root.UID);
        Assert.Equal(new[] { Id("40"), Id("41") }, root.Children.Select(c => c.UID));
        UnitModel lobby = (UnitModel)root.Children[0];
        // The lobby holds a single device node whose children are channels 21 and 22.
        Assert.Equal(new[] { Id("21"), Id("22") }, Assert.Single(lobby.Children).Children.Select(c => c.UID));

        // Camera 32 granted in the lobby: the tree is built again with it under its recorder there.
        var grant = new SiteTableInfo { Uuid = DEF_VALUE.DEFAULT_SITE_UID, ParentNodeGuid = Id("40"), Operation = SiteTableInfo.OPERATION.EDIT };
        grant.ChannelNodeList.Add(new SiteTableInfo.ChannelAssignInfo { ChannelNodeGuid = Id("32"), ChannelType = CHANNEL_TYPE.CAMERA });
        // The site-table sub-command is cast to SUB_REQ_TYPE for RequestCall.
        configMan.RequestCall(REQ_TYPE.SITE_TABLE_UPDATE, (SUB_REQ_TYPE)SUB_SITE_TABLE_CMD.EDIT_TO_BE_GRANTED, new List<BaseObj> { grant });
        // The lobby gains a second device node when camera 32's recorder joins it.
        Assert.True(SpinWait.SpinUntil(() => ((UnitModel)page.SiteTree.RootUnits[0]).Children[0].Children.Count == 2, 5000));
        // The new device node holds only the granted camera.
        Assert.Equal(new[] { Id("32") }, page.SiteTree.RootUnits[0].Children[0].Children[1].Children.Select(c => c.UID));
        // The process-wide DataCenter's site table records site 40 as camera 32's parent.
        Assert.Equal(Id("40"), DataCenter.GetInstance().GetSiteTable(DEF_VALUE.DEFAULT_SITE_UID).GetNode(Id("32")).m_LParentUuid);

        // With federation shown but no federation entry of this system, the default site is the root.
        var fedTree = new AssignmentSiteViewModel { ShowfederationInfo = true };
        fedTree.SetUnits(DataCenter.GetInstance().GetAllChannelList());
        Assert.Equal(new[] { Id("40"), Id("41") }, Assert.Single(fedTree.RootUnits).Children.Select(c => c.UID));
    }

    /// <summary>
    /// Units deleted and added again at the server leave and re-enter the site tree, and the
    /// server's device-name option renames the nodes.
    /// </summary>
    [Fact]
    public void DeviceToSitePage_UnitsDeletedAndAddedAtTheServer_DeviceNameOption_ReachItsTree()
    {
        var server = App.CreateServer();
        var messenger = new MessengerService();
        var configMan = new ConfigurationMan(server, messenger);
        var page = new DeviceToSiteViewModel(messenger);
        page.StartService();
        configMan.Start();
        // The second site under the first root. It yields null while RootUnits is still null.
        Func<EnhancedTreeViewItem> parking = () => page.SiteTree.RootUnits?[0].Children[1];
        Assert.True(SpinWait.SpinUntil(() => parking()?.Children.Count == 1, 5000));
        // The recorder and camera objects are kept before deletion so that the same objects can be
        // added back.
        BaseObj rec = configMan.GetUnitWithUID(Id("30")), cam = configMan.GetUnitWithUID(Id("31"));

        // The yard recorder deleted and registered again: its camera granted in the parking goes and comes back.
        server.DeleteUnits(new List<Guid> { Id("30") });
        // Deleting recorder 30 takes its device node out of the parking site.
        Assert.True(SpinWait.SpinUntil(() => parking().Children.Count == 0, 5000));
        server.AddObjects(new List<BaseObj> { rec, cam });
        // The parking grant is still in place after the deletion, so adding the units back
        // restores the device node there.
        Assert.True(SpinWait.SpinUntil(() => parking().Children.Count == 1, 5000));
        UnitModel camNode = (UnitModel)Assert.Single(parking().Children[0].Children);
        // Before the option is on, the node shows the name stored in the tool.
        Assert.Equal("Yard", camNode.Name);

        // The server's device-name option: the tree shows the names the devices give.
        server.UseDeviceName = true;
        // Makes the manager ask the server for the option; the tree then shows the names the
        // devices report.
        configMan.RequestCall(REQ_TYPE.CONFIG_COMMON, SUB_REQ_TYPE.GET_USE_DEVICENAME, new List<BaseObj>());
        Assert.True(SpinWait.SpinUntil(() => camNode.Name == "CH1", 5000));
        Assert.Equal("NVR-0431", ((UnitModel)parking().Children[0]).Name);
        // Turns the option off again in App's state, so tests that run later in the process see
        // the stored names.
        App.SetUseDeviceName(false);
    }

    /// <summary>
    /// Each Find selects the next node whose name matches SearchText, in tree order, and goes back
    /// to the first after the last.
    /// </summary>
    [Fact]
    public void Find_SelectsEachMatchInTurnOnItsOwner()
    {
        var recorder = new UnitModel(new Recorder(Guid.NewGuid(), Guid.Empty, RECORDER_TYPE.NVR) { Name = "NVR" });
        var cam1 = new UnitModel(new Camera(Guid.NewGuid(), recorder.UID) { Name = "Gate cam" });
        var cam2 = new UnitModel(new Camera(Guid.NewGuid(), recorder.UID) { Name = "Yard cam" });
        recorder.AddChild(cam1);
        recorder.AddChild(cam2);
        // Has only SelectedUnit, which Find sets to the current match.
        var owner = new Owner();
        var find = new FindObjectViewModel(new ObservableCollection<EnhancedTreeViewItem> { recorder }, owner, null) { SearchText = "cam" };

        find.Find();
        Assert.Same(cam1, owner.SelectedUnit);
        find.Find();
        Assert.Same(cam2, owner.SelectedUnit);
        // After the last match, the third Find wraps to the first.
        find.Find();
        Assert.Same(cam1, owner.SelectedUnit);
    }

    public class Owner
    {
        public UnitModel SelectedUnit { get; set; }
    }
}
