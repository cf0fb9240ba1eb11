using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using CommonLib;
using CommonLib.Channels;
using ConfigurationManager.Infrastructure;
using ConfigurationManager.Interface;
using ConfigurationManager.Model;
using Unity;

namespace ConfigurationManager.ViewModel
{
    /// <summary>
    /// A connection panel of the device page: the unit it shows, and whether it is the one shown.
    /// </summary>
    public class DeviceConnectionInfoBaseViewModel : ObservableObject
    {
        private UnitModel selectedUnit;
        private bool isVisible;

        public DeviceConnectionInfoBaseViewModel(UnitModel unit)
        {
            selectedUnit = unit;
        }

        public UnitModel SelectedUnit
        {
            get { return selectedUnit; }
            set { selectedUnit = value; RaisePropertyChanged("SelectedUnit"); }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; RaisePropertyChanged("IsVisible"); }
        }

        /// <summary>
        /// Shows the unit's status again (after a test of its connection).
        /// </summary>
        public void RefreshDeviceStatus()
        {
            RaisePropertyChanged("SelectedUnit");
        }
    }

    public class MediaGatewayConnectionInfoViewModel : DeviceConnectionInfoBaseViewModel
    {
        public MediaGatewayConnectionInfoViewModel(UnitModel unit) : base(unit) { }
    }

    public class TransactionServerConnectionInfoViewModel : DeviceConnectionInfoBaseViewModel
    {
        public TransactionServerConnectionInfoViewModel(UnitModel unit) : base(unit) { }

        public bool IsConnectDevice { get; set; }
    }

    /// <summary>
    /// The recorder panel. Its loading mark goes off by itself when no reply comes in 30 s.
    /// </summary>
    public class DeviceConnectionInfoViewModel : DeviceConnectionInfoBaseViewModel
    {
        private bool isDoLoading;
        private SystemSettingInfoModel msSystemSettingInfo;
        public Timer m_DeviceConnectTimer = new Timer(30000) { AutoReset = false };

        public DeviceConnectionInfoViewModel(UnitModel unit) : base(unit)
        {
            m_DeviceConnectTimer.Elapsed += (s, e) => IsDoLoading = false;
        }

        /// <summary>
        /// A connection to the device is being made.
        /// </summary>
        public bool IsConnectDevice { get; set; }

        public bool IsMediaServer
        {
            get { return SelectedUnit != null && SelectedUnit.BaseUnit is Recorder && ((Recorder)SelectedUnit.BaseUnit).RecorderType == RECORDER_TYPE.MEDIA_SERVER; }
        }

        public bool IsDoLoading
        {
            get { return isDoLoading; }
            set
            {
                isDoLoading = value;
                m_DeviceConnectTimer.Enabled = value;
                RaisePropertyChanged("IsDoLoading");
            }
        }

        public SystemSettingInfoModel MSSystemSettingInfo
        {
            get { return msSystemSettingInfo; }
            set { msSystemSettingInfo = value; RaisePropertyChanged("MSSystemSettingInfo"); }
        }
    }

    public class MSCameraConnectionInfoViewModel : ObservableObject
    {
        private bool isDoLoading;

        public bool IsDoLoading
        {
            get { return isDoLoading; }
            set { isDoLoading = value; RaisePropertyChanged("IsDoLoading"); }
        }
    }

    public class CameraConnectionInfoViewModel : DeviceConnectionInfoBaseViewModel
    {
        private int cameraLensTypeSelIdx;

        public CameraConnectionInfoViewModel(UnitModel unit) : base(unit) { }

        public MSCameraConnectionInfoViewModel MSCameraConnectionInfoViewModel { get; } = new MSCameraConnectionInfoViewModel();

        /// <summary>
        /// A connection to the media server's camera is being made.
        /// </summary>
        public bool IsConnectMSCamera { get; set; }

        public bool IsParentMediaServer
        {
            get
            {
                Recorder parent = SelectedUnit == null ? null : DataCenter.GetInstance().GetChannel(SelectedUnit.ParentUuid) as Recorder;
                return parent != null && parent.RecorderType == RECORDER_TYPE.MEDIA_SERVER;
            }
        }

        public int CameraLensTypeSelIdx
        {
            get { return cameraLensTypeSelIdx; }
            set { cameraLensTypeSelIdx = value; RaisePropertyChanged("CameraLensTypeSelIdx"); }
        }
    }

    public class SensorConnectionInfoViewModel : DeviceConnectionInfoBaseViewModel
    {
        public SensorConnectionInfoViewModel(UnitModel unit) : base(unit) { }
    }

    public class EposConnectoinInfoViewModel : DeviceConnectionInfoBaseViewModel
    {
        public EposConnectoinInfoViewModel(UnitModel unit) : base(unit) { }
    }

    public class AddMediaGatewayViewModel : ObservableObject { }

    public class AddTransactionServerViewModel : ObservableObject { }

    public class DeviceAutoRegisterViewModel : ConfigViewModel { }

    public class MediaServerImportExportUpdateViewModel : ObservableObject
    {
        public ObservableCollection<EnhancedTreeViewItem> Devices { get; set; }
    }

    public class DeviceImportExportUpdateViewModel : ObservableObject
    {
        public ObservableCollection<EnhancedTreeViewItem> Devices { get; set; }

        public MediaServerImportExportUpdateViewModel MediaServerImportExportUpdateViewModel { get; } = new MediaServerImportExportUpdateViewModel();
    }

    /// <summary>
    /// The find window over a tree: each search selects (as the owner page's SelectedUnit) the
    /// next node whose name holds the text.
    /// </summary>
    public class FindObjectViewModel : ObservableObject
    {
        private ObservableCollection<EnhancedTreeViewItem> units;
        private readonly object owner;

        public FindObjectViewModel(ObservableCollection<EnhancedTreeViewItem> units, object owner, object ownerView)
        {
            this.units = units;
            this.owner = owner;
        }

        public string SearchText { get; set; }

        public UnitModel Found { get; private set; }

        public ICommand FindCommand { get { return new RelayCommand(Find); } }

        public void Find()
        {
            var nodes = units.SelectMany(Walk).Where(u => u.Name != null && u.Name.Contains(SearchText ?? "")).ToList();
            Found = nodes.Count == 0 ? null : nodes[(nodes.IndexOf(Found) + 1) % nodes.Count];
            if (Found != null)
                owner?.GetType().GetProperty("SelectedUnit")?.SetValue(owner, Found);
            RaisePropertyChanged("Found");
        }

        private static System.Collections.Generic.IEnumerable<UnitModel> Walk(EnhancedTreeViewItem item)
        {
            return new[] { item as UnitModel }.Where(u => u != null).Concat(item.Children.SelectMany(Walk));
        }

        public void Dispose()
        {
            units = new ObservableCollection<EnhancedTreeViewItem>();
            Found = null;
        }
    }

    /// <summary>
    /// The rename popup of a recorder's channels: OK asks the device page to rename them.
    /// </summary>
    public class RenameCamerasPopUpViewModel : ObservableObject
    {
        public string NameToReplace { get; set; } = "";
        public bool CheckedForChangeCameras { get; set; } = true;
        public bool CheckedForChangeSensors { get; set; }
        public bool CheckedForChangeAlarms { get; set; }

        public ICommand OKCommand
        {
            get { return new RelayCommand<Window>(w => { App.GetContainer().Resolve<IMessengerService>().Messenger.Send("RenameCameras", this); w?.Close(); }); }
        }
    }

    /// <summary>
    /// A yes/no message box: ShowDialog gives true for OK, false for Cancel.
    /// </summary>
    internal class TwoBtnMessageViewModel : OneBtnMessageViewModel
    {
        public ICommand YesCommand
        {
            get { return new RelayCommand<Window>(w => w.DialogResult = true); }
        }
    }

    /// <summary>
    /// An assignment page (devices to sites, sites to user groups ...) with its two trees, filled
    /// from the server's unit list once started; units added or deleted at the server, or a changed
    /// site table or site, build them again from the register's units, and the device-name option
    /// renames their nodes. A find shows the find window over the tree it names: its search
    /// selects that tree's node.
    /// </summary>
    public class AssignmentPageViewModel : ConfigViewModel
    {
        protected IMessengerService messenger;
        // The open find window's Close (the page holds no WPF type, so it loads where WPF does not).
        private System.Action closeFindDialog;

        public AssignmentPageViewModel() { }

        protected AssignmentPageViewModel(IMessengerService messenger)
        {
            this.messenger = messenger;
        }

        public AssignmentSiteViewModel SiteTree { get; set; }
        public AssignmentUserGroupViewModel UserGroupTree { get; set; }

        public override void StartService()
        {
            messenger.Messenger.Register<Message>("GetUnitList", OnGetUnitList);
            messenger.Messenger.Register<Message>("AddUnitList", OnAddOrDeleteUnitList);
            messenger.Messenger.Register<Message>("DeleteUnitList", OnAddOrDeleteUnitList);
            messenger.Messenger.Register<Message>("UpdateUnitList", OnUpdateUnitList);
            messenger.Messenger.Register<Message>("UseDevicesName", OnChangeUseDeviceNameOption);
        }

        public override void StopService()
        {
            messenger.Messenger.DeRegister(this);
        }

        private void OnGetUnitList(Message message)
        {
            SetUnits((IEnumerable<BaseObj>)message.Payload);
        }

        private void OnAddOrDeleteUnitList(Message message)
        {
            SetUnits(DataCenter.GetInstance().GetAllChannelList());
        }

        private void OnChangeUseDeviceNameOption(Message message)
        {
            UpdateDeviceAndCameraNameByUseDeviceNameOption();
        }

        private void OnUpdateUnitList(Message message)
        {
            IEnumerable<BaseObj> units = message.Payload;
            if (units.Any(u => u is SiteTable || u is Site))
                SetUnits(DataCenter.GetInstance().GetAllChannelList());
            else
                UpdateUnitList(units);
        }

        /// <summary>
        /// Fills the page's trees: the site tree (a page with more trees fills them too).
        /// </summary>
        protected virtual void SetUnits(IEnumerable<BaseObj> units)
        {
            SiteTree.SetUnits(units);
        }

        /// <summary>
        /// Shows the units' new names in the page's trees.
        /// </summary>
        protected virtual void UpdateUnitList(IEnumerable<BaseObj> units)
        {
            SiteTree.UpdateUnitList(units);
        }

        /// <summary>
        /// Shows the names the device-name option gives in the page's trees.
        /// </summary>
        protected virtual void UpdateDeviceAndCameraNameByUseDeviceNameOption()
        {
            SiteTree.UpdateDeviceAndCameraNameByUseDeviceNameOption();
        }

        /// <summary>
        /// Shows the find window of the tree (an open one of the page closes).
        /// </summary>
        private void Find(object tree, ObservableCollection<EnhancedTreeViewItem> roots)
        {
            IDialogService dialog = App.GetContainer().Resolve<IDialogService>();
            closeFindDialog?.Invoke();
            closeFindDialog = dialog.ShowWindow(this, new FindObjectViewModel(roots, tree, dialog.GetViewFromViewModel(this))).Close;
        }

        public void FindObjectExcute() { Find(SiteTree, SiteTree.RootUnits); }
        public void FindSiteObjectExcute() { Find(SiteTree, SiteTree.RootUnits); }
        public void FindUserGroupObjectExcute() { Find(UserGroupTree, UserGroupTree.RootUnits); }
    }

    /// <summary>
    /// Devices to sites: the site tree the devices' channels are granted in.
    /// </summary>
    public class DeviceToSiteViewModel : AssignmentPageViewModel
    {
        public DeviceToSiteViewModel(IMessengerService messenger) : base(messenger)
        {
            SiteTree = new AssignmentSiteViewModel(messenger) { baseViewModel = this };
        }
    }

    /// <summary>
    /// Sites to user groups: the site tree and the user groups' trees.
    /// </summary>
    public class SiteToUserGroupViewModel : AssignmentPageViewModel
    {
        public SiteToUserGroupViewModel(IMessengerService messenger) : base(messenger)
        {
            SiteTree = new AssignmentSiteViewModel(messenger) { baseViewModel = this };
            UserGroupTree = new AssignmentUserGroupViewModel(messenger) { baseViewModel = this };
        }

        protected override void SetUnits(IEnumerable<BaseObj> units)
        {
            base.SetUnits(units);
            UserGroupTree.SetUnits(units);
        }

        protected override void UpdateUnitList(IEnumerable<BaseObj> units)
        {
            base.UpdateUnitList(units);
            UserGroupTree.UpdateUnitList(units);
        }

        protected override void UpdateDeviceAndCameraNameByUseDeviceNameOption()
        {
            base.UpdateDeviceAndCameraNameByUseDeviceNameOption();
            UserGroupTree.UpdateDeviceAndCameraNameByUseDeviceNameOption();
        }
    }

    public class LayoutToUserGroupViewModel : AssignmentPageViewModel { }
    public class PresetViewModel : AssignmentPageViewModel { }
    public class EditLayoutViewModel : AssignmentPageViewModel { }
    public class LivePanoramaManagementViewModel : AssignmentPageViewModel { }
    public class GMapManagementViewModel : AssignmentPageViewModel { }
}
