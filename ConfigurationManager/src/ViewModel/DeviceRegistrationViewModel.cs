/*
 * Backs the device registration screen: it holds the device tree bound to the view, the selected
 * unit, one connection-info view model per kind of unit, and flags that enable or show the
 * screen's buttons. Selecting a unit stores a copy as the selection, keeps the object passed in as
 * the original, switches the connection-info view and re-raises the dependent flags. Messages such
 * as unit list changes, IP address and DDNS replies, and media gateway or rename requests reach
 * handlers registered by name. StartService subscribes and asks for the use-device-name setting;
 * StopService unsubscribes and closes the find dialog.
 */
using ConfigurationManager.Interface;
using ConfigurationManager.Infrastructure;
using ConfigurationManager.Model;
using ConfigurationManager.View;
using Unity;
using System;
using System.Collections.Generic;
using CommonLib.Channels;
using CommonLib;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;
using System.Collections.Concurrent;

namespace ConfigurationManager.ViewModel
{
    public partial class DeviceRegistrationViewModel : ConfigViewModel
    {
        #region Constructors and member fields and properties declaration
        /// <summary>
        /// Services are resolved from the Unity container by the private constructor or passed into
        /// the public one; every message registration and deregistration goes through messenger.
        /// </summary>
        private IConfigurationMan configMan;
        private IMessengerService messenger;
        private IDialogService dialog;
        /// <summary>
        /// Captured with Dispatcher.CurrentDispatcher at construction, so it is the dispatcher of
        /// whichever thread built this object.
        /// </summary>
        private System.Windows.Threading.Dispatcher mainThreadDispatcher;

        /// <summary>
        /// Copied from m_DataCenter only by the private constructor; the public constructor leaves
        /// it null.
        /// </summary>
        private DataCenter dataCenter;

        /// <summary>
        /// Maps a UUID to the tree's nodes of that unit. IsVisibleRenameCamerasButton reads a
        /// recorder's node, with its channels, from here.
        /// </summary>
        private ConcurrentDictionary<Guid, List<UnitModel>> linearDevices;

        /// <summary>
        /// The shared instance is created lazily by the private constructor on first read. It has
        /// the placeholder connection-info view models but registers no message handlers until
        /// StartService runs, unlike an instance built with the public constructor.
        /// </summary>
        public static DeviceRegistrationViewModel Instance
        {
            get
            {
                if (instance == null)
                    instance = new DeviceRegistrationViewModel();
                return instance;
            }
        }

        private Site rootSite = null;
        private UserGroup adminUserGroup = null;

        /// <summary>
        /// Both are closed or disposed and then set to null by StopService.
        /// </summary>
        FindObjectViewModel findViewModel;
        Window findDialog;
        
        protected EposConnectoinInfoViewModel eposConnectoinInfoViewModel;

        private RenameCamerasPopUpViewModel RenameSetupPopup;

        /// <summary>
        /// A field initializer runs before either constructor body, so this holds
        /// DataCenter.GetInstance() on both construction paths.
        /// </summary>
        private DataCenter m_DataCenter = DataCenter.GetInstance();
        // 아래는 DeviceIpInstallation을 위한 코드들.
        public int m_IPInstallFormCnt = -1;
        /// <summary>
        /// StartService resets these IP installation counters to the same values they start with:
        /// -1 for the form count and 0 for the response count.
        /// </summary>
        public int m_IPInstallResCnt = 0;
        private Recorder ReqDeviceInfo = null;
        private Camera ReqCameraInfo = null;

        /// <summary>
        /// Backing field for Instance; it stays null until the getter first runs.
        /// </summary>
        private static DeviceRegistrationViewModel instance;

        private ObservableCollection<EnhancedTreeViewItem> devices;
        /// <summary>
        /// selectedUnit holds the result of Copy() made by the SelectedUnit setter, while
        /// originalSelectedUnit holds the object that was passed in.
        /// </summary>
        private UnitModel selectedUnit;
        private UnitModel originalSelectedUnit;
        public bool isDiscard = false;
        /// <summary>
        /// Starts as an empty collection rather than null.
        /// </summary>
        private ObservableCollection<UnitModel> selectedUnits = new ObservableCollection<UnitModel>();
        /// <summary>
        /// The connection-info view model shown for the current selection; the setup-page button
        /// flags test its exact runtime type.
        /// </summary>
        private DeviceConnectionInfoBaseViewModel selectedViewModel;

        private AddMediaGatewayViewModel addMediaGatewayViewModel;
        private AddTransactionServerViewModel addTransactionServerViewModel;
        private DeviceAutoRegisterViewModel deviceAutoRegisterViewModel;
        private DeviceImportExportUpdateViewModel deviceImportExportUpdateViewModel;
        protected MediaGatewayConnectionInfoViewModel mediaGatewayConnectionInfoViewModel;
        protected DeviceConnectionInfoViewModel deviceConnectionInfoViewModel;
        protected CameraConnectionInfoViewModel cameraConnectionInfoViewModel;
        protected SensorConnectionInfoViewModel sensorConnectionInfoViewModel;
        protected TransactionServerConnectionInfoViewModel transactionServerConnectionInfoViewModel;
        protected SensorConnectionInfoViewModel externalDeviceConnectionInfoViewModel;
        protected bool isCanChangeName = false;
        protected bool isCanChangeDescription = false;
        /// <summary>
        /// Default title text until a caller sets Title.
        /// </summary>
        private string title = "Information";

        private bool isMultiSelectTree = false;
        private bool isDoLoading = false;
        private bool isEnabledDeviceConnectionInfoBaseView = true;

        private bool isInProgressDevOption = false;

        /// <summary>
        /// Builds the singleton: it resolves services from the application's container, turns on
        /// multi-select and creates each connection-info view model around a placeholder unit whose
        /// IDs are Guid.Empty, so none of them is null before a unit is selected. The external
        /// device view model is a SensorConnectionInfoViewModel wrapping a Recorder placeholder.
        /// </summary>
        private DeviceRegistrationViewModel()
        {
            configMan = App.GetContainer().Resolve<IConfigurationMan>();
            messenger = App.GetContainer().Resolve<IMessengerService>();
            dialog = App.GetContainer().Resolve<IDialogService>();
            // Set through the property so that the change is raised.
            IsMultiSelectTree = true;

            mainThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            MediaGatewayConnectionInfoViewModel = new MediaGatewayConnectionInfoViewModel(new UnitModel(new MediaGateway(Guid.Empty, Guid.Empty)));
            DeviceConnectionInfoViewModel = new DeviceConnectionInfoViewModel(new UnitModel(new Recorder(Guid.Empty, Guid.Empty, RECORDER_TYPE.DEFAULT)));
            CameraConnectionInfoViewModel = new CameraConnectionInfoViewModel(new UnitModel(new Camera(Guid.Empty, Guid.Empty)));
            SensorConnectionInfoViewModel = new SensorConnectionInfoViewModel(new UnitModel(new Sensor(Guid.Empty, Guid.Empty)));
            EposConnectoinInfoViewModel = new EposConnectoinInfoViewModel(new UnitModel(new Epos(Guid.Empty, Guid.Empty)));
            TransactionServerConnectionInfoViewModel = new TransactionServerConnectionInfoViewModel(new UnitModel(new TransactionServer(Guid.Empty, Guid.Empty)));
            ExternalDeviceConnectionInfoViewModel = new SensorConnectionInfoViewModel(new UnitModel(new Recorder(Guid.Empty, Guid.Empty, RECORDER_TYPE.DEFAULT)));
            dataCenter = m_DataCenter;
        }

        /// <summary>
        /// Builds an instance from injected services, subscribes it at once to the same message
        /// names that StartService registers, then asks the configuration manager for the
        /// use-device-name setting. It creates no connection-info view models and does not set
        /// dataCenter, so those stay null until they are assigned.
        /// </summary>
        public DeviceRegistrationViewModel(IConfigurationMan configMan, IMessengerService messenger, IDialogService dialog)
        {
            this.configMan = configMan;
            this.messenger = messenger;
            this.dialog = dialog;

            mainThreadDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // The rename popup view model is created only on this construction path.
            RenameSetupPopup = new RenameCamerasPopUpViewModel();

            // Each registration maps a message name to a handler method of this class; the list
            // matches the one in StartService.
            this.messenger.Messenger.Register<Message>("GetUnitList", OnGetUnitList);
            this.messenger.Messenger.Register<Message>("AddUnitList", OnAddUnitList);
            this.messenger.Messenger.Register<Message>("DeleteUnitList", OnDeleteUnitList);
            this.messenger.Messenger.Register<Message>("UpdateUnitList", OnUpdateUnitList);
            this.messenger.Messenger.Register<Message>("OnResponse", OnResponse);
            this.messenger.Messenger.Register<Message>("ResGetMGDDNSIPAddr", ResGetMGDDNSIPAddr);
            this.messenger.Messenger.Register<Message>("ResGetIPAddrForModify", ResGetIPAddrForModify);
            this.messenger.Messenger.Register<Message>("ResGetIPAddrForMSCameraModify", ResGetIPAddrForMSCameraModify);
            this.messenger.Messenger.Register<Message>("GetMSSystemSetting", ResGetMSSystemSetting);
            this.messenger.Messenger.Register<Message>("ChangeLanguage", OnChangeLanguage);
            this.messenger.Messenger.Register<Message>("ResDDNSTest", ResDDNSTest);
            this.messenger.Messenger.Register<Message>("UseDevicesName", OnChangeUseDeviceNameOption);
            this.messenger.Messenger.Register<Message>("EvtIsInProgressDevOption" , EvtIsInProgressDevOption);
            this.messenger.Messenger.Register<Message>("ReqCheckPopChangeMediaGateway", ReqCheckPopChangeMediaGateway);
            this.messenger.Messenger.Register<Message>("RequestChangeMediaGateway", RequestChangeMediaGateway);
            this.messenger.Messenger.Register<Message>("ResChangeMGInfo", ResChangeMGInfo);
            this.messenger.Messenger.Register<Message>("RenameCameras", RequestRenameCameras);
            this.messenger.Messenger.Register<Message>("EvtDDNSTest", EvtDDNSTest);


            // The request is sent with an empty argument list, and nothing here waits for a reply.
            this.configMan.RequestCall(REQ_TYPE.CONFIG_COMMON, SUB_REQ_TYPE.GET_USE_DEVICENAME, new List<BaseObj>());
        }

        /// <summary>
        /// Re-subscribes every handler, resets the IP installation counters, requests the
        /// use-device-name setting again and raises IsSupportTransactionServer so that bound
        /// controls repeat the license check.
        /// </summary>
        public override void StartService()
        {
            messenger.Messenger.Register<Message>("GetUnitList", OnGetUnitList);
            messenger.Messenger.Register<Message>("AddUnitList", OnAddUnitList);
            messenger.Messenger.Register<Message>("DeleteUnitList", OnDeleteUnitList);
            messenger.Messenger.Register<Message>("UpdateUnitList", OnUpdateUnitList);
            messenger.Messenger.Register<Message>("OnResponse", OnResponse);
            messenger.Messenger.Register<Message>("ResGetMGDDNSIPAddr", ResGetMGDDNSIPAddr);
            messenger.Messenger.Register<Message>("ResGetIPAddrForModify", ResGetIPAddrForModify);
            messenger.Messenger.Register<Message>("ResGetIPAddrForMSCameraModify", ResGetIPAddrForMSCameraModify);
            messenger.Messenger.Register<Message>("GetMSSystemSetting", ResGetMSSystemSetting);
            messenger.Messenger.Register<Message>("ChangeLanguage", OnChangeLanguage);
            messenger.Messenger.Register<Message>("ResDDNSTest", ResDDNSTest);
            messenger.Messenger.Register<Message>("UseDevicesName", OnChangeUseDeviceNameOption);
            messenger.Messenger.Register<Message>("EvtIsInProgressDevOption", EvtIsInProgressDevOption);
            messenger.Messenger.Register<Message>("ReqCheckPopChangeMediaGateway", ReqCheckPopChangeMediaGateway);
            messenger.Messenger.Register<Message>("RequestChangeMediaGateway", RequestChangeMediaGateway);
            messenger.Messenger.Register<Message>("ResChangeMGInfo", ResChangeMGInfo);
            messenger.Messenger.Register<Message>("RenameCameras", RequestRenameCameras);
            messenger.Messenger.Register<Message>("EvtDDNSTest", EvtDDNSTest);


            // IP 요청 카운트 리셋
            m_IPInstallFormCnt = -1;
            m_IPInstallResCnt = 0;


            configMan.RequestCall(REQ_TYPE.CONFIG_COMMON, SUB_REQ_TYPE.GET_USE_DEVICENAME, new List<BaseObj>());

            // IsSupportTransactionServer has no backing field, so this notification is what makes
            // bindings read the license state again.
            RaisePropertyChanged("IsSupportTransactionServer");
        }

        /// <summary>
        /// Undoes StartService: it removes this object's messenger registrations, stops the
        /// auto-register view model, re-enables the connection-info area, clears the device view
        /// model's loading flag, then closes the find dialog and disposes its view model. Both
        /// fields are set to null so a later StartService starts without a stale dialog.
        /// </summary>
        public override void StopService()
        {
            messenger.Messenger.DeRegister(this);

            if (DeviceAutoRegisterViewModel != null)
                DeviceAutoRegisterViewModel.StopService();

            IsEnabledDeviceConnectionInfoBaseView = true;
            if (DeviceConnectionInfoViewModel != null)
                DeviceConnectionInfoViewModel.IsDoLoading = false;

            if (findDialog != null)
            {
                findDialog.Close();
                findDialog = null;
            }
            if (findViewModel != null)
            {
                findViewModel.Dispose();
                findViewModel = null;
            }
        }

        /// <summary>
        /// Always returns false, so this view model reports no unsaved modifications.
        /// </summary>
        public override bool CheckModification()
        {
            return false;
        }

        /// <summary>
        /// Unsubscribes, empties the device tree and the UID lookup, forces a garbage collection
        /// and then runs the base Dispose. Clearing Devices empties the same collection instance
        /// the view is bound to, rather than replacing it.
        /// </summary>
        public override void Dispose()
        {
            messenger.Messenger.DeRegister(this);
            if (Devices != null)
            {
                Devices.Clear();
            }

            if (linearDevices != null)
            {
                linearDevices.Clear();
            }

            // Runs after both collections are cleared, so the units dropped from them can be
            // collected in this pass.
            GC.Collect();
            base.Dispose();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Assigning a new collection raises Devices; IsEnabledApplyButton and IsConfigurableParent
        /// search this tree for a unit's parent by ParentUuid.
        /// </summary>
        public ObservableCollection<EnhancedTreeViewItem> Devices
        {
            get { return devices; }
            set
            {
                devices = value;
                RaisePropertyChanged("Devices");
            }
        }

        public UnitModel SelectedUnit
        {
            get { return selectedUnit; }
            set
            {
                // The result of Copy() becomes the selection, while the object passed in is kept
                // as originalSelectedUnit; a null value is stored in both fields.
                selectedUnit = (value == null) ? value : value.Copy();
                // Written to the field directly, so no OriginalSelectedUnit change is raised here.
                originalSelectedUnit = value;
                // Runs after both fields are set, so it sees the new selection.
                DetermineNameCanBeChangedOrNot();
                RaisePropertyChanged("SelectedUnit");
                // Switches the connection-info view using the copy; the flags raised below are
                // re-read by the view only after this call has finished.
                ChangeDeviceConnectionInfoView(selectedUnit);

                RaisePropertyChanged("IsCapDevCamRestart");
		RaisePropertyChanged("IsCanChangeDescription");
                RaisePropertyChanged("IsEnabledApplyButton");
                RaisePropertyChanged("IsVisibleRenameCamerasButton");
                RaisePropertyChanged("IsConfigurableComponent");
                RaisePropertyChanged("IsConfigurableParent");
            }
        }

        /// <summary>
        /// Its setter raises only its own change and leaves the copy held in SelectedUnit
        /// untouched.
        /// </summary>
        public UnitModel OriginalSelectedUnit
        {
            get { return originalSelectedUnit; }
            set
            {
                originalSelectedUnit = value;
                RaisePropertyChanged("OriginalSelectedUnit");
            }
        }
        

        public ObservableCollection<UnitModel> SelectedUnits
        {
            get { return selectedUnits; }
            set
            {
                selectedUnits = value;
                RaisePropertyChanged("SelectedUnits");
            }
        }

        /// <summary>
        /// The setup-page flags are computed from this object's exact type, so they are re-raised
        /// whenever it changes.
        /// </summary>
        public DeviceConnectionInfoBaseViewModel SelectedViewModel
        {
            get { return selectedViewModel; }
            set
            {
                selectedViewModel = value;
                RaisePropertyChanged("SelectedViewModel");
                RaisePropertyChanged("IsSetupPageBtnVisible");
                RaisePropertyChanged("IsSetupPageBtnEnabled");
                RaisePropertyChanged("IsTSSetupPageBtnVisible");
                RaisePropertyChanged("IsTSSetupPageBtnEnabled");
            }
        }

        public AddMediaGatewayViewModel AddMediaGatewayViewModel
        {
            get { return addMediaGatewayViewModel; }
            set
            {
                addMediaGatewayViewModel = value;
                RaisePropertyChanged("AddMediaGatewayViewModel");
            }
        }

        public AddTransactionServerViewModel AddTransactionServerViewModel
        {
            get { return addTransactionServerViewModel; }
            set
            {
                addTransactionServerViewModel = value;
                RaisePropertyChanged("AddTransactionServerViewModel");
            }
        }

        public DeviceAutoRegisterViewModel DeviceAutoRegisterViewModel
        {
            get { return deviceAutoRegisterViewModel; }
            set
            {
                deviceAutoRegisterViewModel = value;
                RaisePropertyChanged("DeviceAutoRegisterViewModel");
            }
        }

        public DeviceImportExportUpdateViewModel DeviceImportExportUpdateViewModel
        {
            get { return deviceImportExportUpdateViewModel; }
            set
            {
                deviceImportExportUpdateViewModel = value;
                RaisePropertyChanged("DeviceImportExportUpdateViewModel");
            }
        }

        public MediaGatewayConnectionInfoViewModel MediaGatewayConnectionInfoViewModel
        {
            get { return mediaGatewayConnectionInfoViewModel; }
            set
            {
                mediaGatewayConnectionInfoViewModel = value;
                RaisePropertyChanged("MediaGatewayConnectionInfoViewModel");
            }
        }

        public DeviceConnectionInfoViewModel DeviceConnectionInfoViewModel
        {
            get { return deviceConnectionInfoViewModel; }
            set
            {
                deviceConnectionInfoViewModel = value;
                RaisePropertyChanged("DeviceConnectionInfoViewModel");
            }
        }

        public CameraConnectionInfoViewModel CameraConnectionInfoViewModel
        {
            get { return cameraConnectionInfoViewModel; }
            set
            {
                cameraConnectionInfoViewModel = value;
                RaisePropertyChanged("CameraConnectionInfoViewModel");
            }
        }


        public SensorConnectionInfoViewModel SensorConnectionInfoViewModel
        {
            get { return sensorConnectionInfoViewModel; }
            set
            {
                sensorConnectionInfoViewModel = value;
                RaisePropertyChanged("SensorConnectionInfoViewModel");
            }
        }

        public EposConnectoinInfoViewModel EposConnectoinInfoViewModel
        {
            get { return eposConnectoinInfoViewModel; }
            set
            {
                eposConnectoinInfoViewModel = value;
                RaisePropertyChanged("EposConnectoinInfoViewModel");
            }
        }

        public TransactionServerConnectionInfoViewModel TransactionServerConnectionInfoViewModel
        {
            get { return transactionServerConnectionInfoViewModel; }
            set
            {
                transactionServerConnectionInfoViewModel = value;
                RaisePropertyChanged("TransactionServerConnectionInfoViewModel");
            }
        }


        public SensorConnectionInfoViewModel ExternalDeviceConnectionInfoViewModel
        {
            get { return externalDeviceConnectionInfoViewModel; }
            set
            {
                externalDeviceConnectionInfoViewModel = value;
                RaisePropertyChanged("ExternalDeviceConnectionInfoViewModel");
            }
        }

        /// <summary>
        /// True only when name changes are allowed and the selected unit's parent is not a
        /// transaction server; with nothing selected, the stored flag alone decides.
        /// </summary>
        public bool IsCanChangeName
        {
            get { return isCanChangeName && (SelectedUnit == null || !SelectedUnit.IsParentTransactionServer); }
            set
            {
                isCanChangeName = value;
                RaisePropertyChanged("IsCanChangeName");
            }
        }

        /// <summary>
        /// The getter depends only on SelectedUnit: it is true with nothing selected or when the
        /// unit's parent is not a transaction server. The setter raises the change so that bindings
        /// read it again.
        /// </summary>
        public bool IsCanChangeDescription
        {
            get { return SelectedUnit == null || !SelectedUnit.IsParentTransactionServer; }
            set
            {
                isCanChangeDescription = value;
                RaisePropertyChanged("IsCanChangeDescription");
            }
        }
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                RaisePropertyChanged("Title");
            }
        }

        public bool IsMultiSelectTree
        {
            get { return isMultiSelectTree; }
            set
            {
                isMultiSelectTree = value;
                RaisePropertyChanged("IsMultiSelectTree");
            }
        }

        public bool IsDoLoading
        {
            get { return isDoLoading; }
            set
            {
                isDoLoading = value;
                RaisePropertyChanged("IsDoLoading");
            }
        }

        /// <summary>
        /// StopService sets this back to true.
        /// </summary>
        public bool IsEnabledDeviceConnectionInfoBaseView
        {
            get { return isEnabledDeviceConnectionInfoBaseView; }
            set
            {
                isEnabledDeviceConnectionInfoBaseView = value;
                RaisePropertyChanged("IsEnabledDeviceConnectionInfoBaseView");
            }
        }

        /// <summary>
        /// Checks the license on every read with no cached value, which is why StartService raises
        /// its change.
        /// </summary>
        public bool IsSupportTransactionServer
        {
            get { return LicenseHandler.CheckActivation(LICENSE_CAP.TRANSACTIONANALYZE); }
        }


        /// <summary>
        /// Always returns false.
        /// </summary>
        public bool IsCapDevCamRestart
        {
            get { return false; }
        }

        public bool IsInProgressDevOption
        {
            get { return isInProgressDevOption; }
            set
            {
                isInProgressDevOption = value;
                RaisePropertyChanged("IsInProgressDevOption");
            }
        }

        /// <summary>
        /// Uses exact type comparison, so a subclass of either view model falls to the last branch
        /// and returns false. For a recorder or a camera, the button is disabled while connected,
        /// and also when the model type contains "Camera" and the login ID is not "admin". Example:
        /// model type "Network Camera" with ID "operator" gives false, and the same model with ID
        /// "admin" gives true.
        /// </summary>
        public bool IsSetupPageBtnEnabled
        {
            get
            {
                BaseUnit bu;
                if (SelectedViewModel != null && SelectedViewModel.GetType() == typeof(DeviceConnectionInfoViewModel))
                {
                    if (((DeviceConnectionInfoViewModel)SelectedViewModel).IsConnectDevice)
                        return false;
                    else
                    {
                        bu = ((DeviceConnectionInfoViewModel)SelectedViewModel).SelectedUnit.BaseUnit;
                        // The casts run only after the is test, so a base unit of any other type
                        // goes to the true branch.
                        if (bu is Recorder && (((Recorder)bu).NetInfo.m_strModelType.Contains("Camera")) &&
                                ((Recorder)bu).NetInfo.m_strID != "admin")
                            return false;
                        else
                            return true;
                    }
                }
                else if (SelectedViewModel != null && SelectedViewModel.GetType() == typeof(CameraConnectionInfoViewModel))
                {
                    if (((CameraConnectionInfoViewModel)SelectedViewModel).IsConnectMSCamera)
                        return false;
                    else
                    {
                        bu = ((CameraConnectionInfoViewModel)SelectedViewModel).SelectedUnit.BaseUnit;
                        if (bu is Camera && (((Camera)bu).NetInfo.m_strModelType.Contains("Camera")) && ((Camera)bu).NetInfo.m_strID != "admin")
                            return false;
                        else
                            return true;
                    }
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// For the device view model, the button is hidden for a media server and for the four
        /// listed model names, and shown otherwise; the base unit is cast to Recorder, so it must
        /// be one. For the camera view model, it is shown only when the parent is a media server.
        /// Any other view model, or none, hides it.
        /// </summary>
        public bool IsSetupPageBtnVisible
        {
            get
            {
                if (SelectedViewModel != null && SelectedViewModel.GetType() == typeof(DeviceConnectionInfoViewModel))
                {
                    if (((DeviceConnectionInfoViewModel)SelectedViewModel).IsMediaServer)
                        return false;
                    else if (((Recorder)SelectedViewModel.SelectedUnit.BaseUnit).NetInfo.m_strModelName == "SVR-1650E" ||
                             ((Recorder)SelectedViewModel.SelectedUnit.BaseUnit).NetInfo.m_strModelName == "SVR-1640A" ||
                             ((Recorder)SelectedViewModel.SelectedUnit.BaseUnit).NetInfo.m_strModelName == "SVR-950E"  ||
                            ((Recorder)SelectedViewModel.SelectedUnit.BaseUnit).NetInfo.m_strModelName == "SSM-SC")
                        return false;
                    else
                        return true;
                }
                else if (SelectedViewModel != null && SelectedViewModel.GetType() == typeof(CameraConnectionInfoViewModel))
                {
                    if (((CameraConnectionInfoViewModel)SelectedViewModel).IsParentMediaServer)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Enabled only for the transaction server view model, and only while it is not connected.
        /// </summary>
        public bool IsTSSetupPageBtnEnabled
        {
            get
            {
                if (SelectedViewModel != null && SelectedViewModel.GetType() == typeof(TransactionServerConnectionInfoViewModel))
                {
                    if (((TransactionServerConnectionInfoViewModel)SelectedViewModel).IsConnectDevice)
                        return false;
                    else
                        return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Checks SelectedViewModel's exact type but then reads this view model's SelectedUnit,
        /// which must be non-null at that point; the result is true only when its base unit is
        /// exactly a TransactionServer.
        /// </summary>
        public bool IsTSSetupPageBtnVisible
        {
            get
            {
                if (SelectedViewModel != null && SelectedViewModel.GetType() == typeof(TransactionServerConnectionInfoViewModel))
                {
                    return SelectedUnit.BaseUnit.GetType() == typeof(TransactionServer);
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Only the sensor view model can turn Apply off, and the external device view model is
        /// also a SensorConnectionInfoViewModel, so it is tested here too. Apply is off when the
        /// unit itself is a UTIMACO Recorder, or, for a non-recorder unit, when its parent found in
        /// Devices by ParentUuid is one. Example: a sensor under a UTIMACO recorder gives false; a
        /// sensor whose parent is not found gives true.
        /// </summary>
        public bool IsEnabledApplyButton
        {
            get
            {
                if (SelectedViewModel != null && SelectedViewModel.GetType() == typeof(SensorConnectionInfoViewModel))
                {
                    // 현재 디바이스의 타입을 본다.
                    if (SelectedViewModel.SelectedUnit.BaseUnit.GetType() == typeof(Recorder))
                    {
                        // 현재 디바이스의 타입이 유티마코의 경우
                        if (((Recorder)SelectedViewModel.SelectedUnit.BaseUnit).RecorderType == RECORDER_TYPE.UTIMACO)
                            return false;
                    }
                    else
                    {
                        UnitModel pu = null;
                        // 현재 유닛의 부모를 가져온다.
                        if ((pu = CMCommUtil.FindUnitModelByUID(Devices, SelectedViewModel.SelectedUnit.ParentUuid)) != null)
                        {
                            if (pu.BaseUnit.GetType() == typeof(Recorder))
                            {
                                if (((Recorder)pu.BaseUnit).RecorderType == RECORDER_TYPE.UTIMACO)
                                    return false;
                            }
                        }
                    }
                }
                return true;
            }
        }

        public bool IsVisibleRenameCamerasButton
        {
            get
            {
                // The button is shown for a recorder whose node has channels, the first not a
                // storage channel: the rename (RequestRenameCameras) renames a selected recorder
                // and its channels. The recorder's node is read from linearDevices by its UID.
                if (selectedUnit != null && SelectedUnit.BaseUnit.ChannelType == CHANNEL_TYPE.RECORDER)
                {
                    // 현재 유닛의 형제들을 확인하여 리니어 장비에서 할당된 프로퍼티 정보를 확인한다.
                    List<UnitModel> uList = linearDevices[SelectedUnit.UID];
                    // The indexer needs the selected UID to be a key of linearDevices. Example: a
                    // recorder node with no children, or whose first child is a storage channel,
                    // hides the button; a first child of any other channel type shows it.
                    if (uList == null || uList.Count == 0 || uList[0].Children.Count == 0 || ((UnitModel)uList[0].Children[0]).BaseUnit.ChannelType == ChannelType.STORAGE)
                        return false;
                    else
                        return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Only camera-type units can turn this off: their base unit is cast to Recorder and its
        /// Configurable flag is returned. With nothing selected, or for any other type, the result
        /// is true.
        /// </summary>
        public bool IsConfigurableComponent
        {
            get
            {
                if (selectedUnit != null && SelectedUnit.BaseUnit.ChannelType == ChannelType.CAMERA)
                {
                    if (!((Recorder)SelectedUnit.BaseUnit).Configurable)
                        return false;
                    else
                        return true;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// True when the tree, the connection-info view model or its unit is missing, or when the
        /// parent is not found in Devices. False only when the parent is a camera-type unit, read
        /// as a Recorder, whose Configurable flag is off. The SelectedUnit setter raises this
        /// together with IsConfigurableComponent, so both refresh on each selection.
        /// </summary>
        public bool IsConfigurableParent
        {
            get
            {
                if (Devices == null || SelectedViewModel == null)
                    return true;
                else if (SelectedViewModel.SelectedUnit == null)
                    return true;
                else
                {
                    UnitModel pu = null;
                    // 현재 유닛의 부모를 가져온다.
                    if ((pu = CMCommUtil.FindUnitModelByUID(Devices, SelectedViewModel.SelectedUnit.ParentUuid)) != null)
                    {
                        if (pu.BaseUnit.ChannelType == ChannelType.CAMERA)
                        {
                            if (!((Recorder)pu.BaseUnit).Configurable)
                                return false;
                        }
                    }
                    return true;
                }
            }
        }
        #endregion
    }
}
