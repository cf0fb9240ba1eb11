/*
 * Keeps the device tree and its detail panel in step with unit-list messages. OnGetUnitList
 * rebuilds Devices and the linearDevices lookup from a full payload and records the default site
 * and default user group. OnAddUnitList and OnDeleteUnitList then graft or prune subtrees, and
 * some of their tree changes go through mainThreadDispatcher. ChangeDeviceConnectionInfoView swaps
 * the detail view model by unit type and may send DDNS or media-server setting requests;
 * ResDDNSTest and ResGetMSSystemSetting handle the matching replies. In easy guide mode, added
 * units are also written into site-table assignments using rootSite and adminUserGroup, which are
 * set in OnGetUnitList.
 */
namespace ConfigurationManager.ViewModel
{
    using ConfigurationManager.Infrastructure;
    using ConfigurationManager.Model;
    using CommonLib;
    using CommonLib.Channels;
    using CommonLib.Control;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Windows.Threading;
    using LogLib;
    using ConfigurationManager.Interface;
    using System.Collections.ObjectModel;

    public partial class DeviceRegistrationViewModel : ConfigViewModel
    {
        #region Мп╝Л ел╝ж (Message Response)

        /// <summary>
        /// Builds the whole tree from one payload, then deregisters itself at the end, so later
        /// GetUnitList messages no longer reach this handler unless it is registered again.
        /// </summary>
        protected void OnGetUnitList(Message message)
        {
            // A fresh dictionary is created, so entries from an earlier list do not survive;
            // GetLinearUnitModelsFromRootUnitModels below fills it from the new tree.
            linearDevices = new ConcurrentDictionary<Guid, List<UnitModel>>();

            // The same seven types are listed in OnAddUnitList and OnDeleteUnitList, so a new unit
            // type has to be added in all three places.
            List<Type> types = new List<Type>() { typeof(MediaGateway), typeof(TransactionServer), typeof(Recorder), typeof(Camera),
                                                    typeof(Sensor), typeof(Relay), typeof(Epos)};

            // The predicate matches only MediaGateway or TransactionServer units whose SystemUuid
            // equals LOCAL_SYSTEM_GUID. Because && short-circuits, the cast to BaseComponent is
            // evaluated only for those two types, and it assumes their BaseUnit is a
            // BaseComponent.
            this.Devices = CMCommUtil.SortUnitListAsUnitModels((IEnumerable<BaseObj>)message.Payload, new EnhancedTreeViewItem(), types,
                                            f => (f.UnitType == typeof(MediaGateway) || f.UnitType == typeof(TransactionServer))
                                                && ((f.BaseUnit as BaseComponent).SystemUuid == DEF_VALUE.LOCAL_SYSTEM_GUID));
            // linearDevices is passed by ref and filled from the rebuilt Devices tree;
            // OnAddUnitList later reads it by parent UID.
            CMCommUtil.GetLinearUnitModelsFromRootUnitModels(Devices, ref linearDevices);

            // GetType() == typeof(Site) matches the exact runtime type only, so subclasses of Site
            // are not picked up even if they carry the default UID.
            List<BaseObj> siteList = (from BaseObj e in (IEnumerable<BaseObj>)message.Payload
                                      where e.GetType() == typeof(Site) && ((BaseUnit)e).Uuid == DEF_VALUE.DEFAULT_SITE_UID
                                      select e).ToList();
            // Same exact-type filter for UserGroup, keyed on DEFAULT_USER_GROUP_UID; the element
            // is read through BaseConfig rather than BaseUnit.
            List<BaseObj> userGroupList = (from BaseObj e in (IEnumerable<BaseObj>)message.Payload
                                           where e.GetType() == typeof(UserGroup) && ((BaseConfig)e).Uuid == DEF_VALUE.DEFAULT_USER_GROUP_UID
                                           select e).ToList();

            // The Uuid check repeats the query filter. If several sites match, the last one wins,
            // and if none match, rootSite keeps its previous value.
            foreach (BaseUnit e in siteList)
            {
                if (e.Uuid == DEF_VALUE.DEFAULT_SITE_UID) rootSite = (Site)e;
            }

            // Same rule for adminUserGroup: the last match wins, and with no match the earlier
            // value is kept.
            foreach (BaseConfig e in userGroupList)
            {
                if (e.Uuid == DEF_VALUE.DEFAULT_USER_GROUP_UID) adminUserGroup = (UserGroup)e;
            }

            // The selection is kept only if a model with the same UID still exists somewhere in
            // the rebuilt tree; otherwise it is cleared.
            if (SelectedUnit != null)
            {
                UnitModel target;
                target = CMCommUtil.FindUnitModelByUID(Devices, SelectedUnit.UID);
                if (target == null)
                {
                    SelectedUnit = null;
                }
            }

            messenger.Messenger.DeRegister("GetUnitList", new Action<Message>(OnGetUnitList));
        }

        /// <summary>
        /// Sends a SCHEDULE_CONTROL request with PRIOR_DEV as both the sub type and m_nParam. The
        /// request carries the object returned by Copy rather than priorityDevice itself, and a
        /// null argument throws at the Copy call.
        /// </summary>
        private void ReqConnectDevice(CommonLib.Channels.Recorder priorityDevice)
        {
            CommonLib.Channels.Recorder deviceCopy = null;

            deviceCopy = (CommonLib.Channels.Recorder)priorityDevice.Copy();

            RequestObj rObj = new RequestObj(REQ_TYPE.SCHEDULE_CONTROL, (SUB_REQ_TYPE)SCH_CMD.PRIOR_DEV);
            rObj.m_lstData = new List<BaseObj>() { deviceCopy };
            rObj.m_nParam = (int)SCH_CMD.PRIOR_DEV;
            configMan.RequestCall(rObj);
        }

        /// <summary>
        /// Hides the current detail view model. For a null unit it clears that view model's unit;
        /// otherwise it builds a new view model for the unit's type, sets Title and shows it. It
        /// then raises SelectedUnitChanged and, for a plain camera, sets the lens index.
        /// </summary>
        protected void ChangeDeviceConnectionInfoView(UnitModel selectedUnit)
        {
            // The previous view model is hidden before it is replaced, so only the view model
            // assigned below is made visible again at the end.
            if (SelectedViewModel != null)
                SelectedViewModel.IsVisible = false;

            if (selectedUnit == null)
            {
                // With no selection, the old view model stays as SelectedViewModel, hidden and
                // with its unit cleared.
                if (SelectedViewModel != null)
                    SelectedViewModel.SelectedUnit = selectedUnit;
                Title = "Information";
            }
            else
            {
                // If no branch matches the unit type, SelectedViewModel stays the previous one and
                // the IsVisible assignment after the chain shows it again.
                if (selectedUnit.UnitType == typeof(MediaGateway))
                {
                    MediaGatewayConnectionInfoViewModel = new MediaGatewayConnectionInfoViewModel(selectedUnit);
                    SelectedViewModel = MediaGatewayConnectionInfoViewModel;
                    Title = "Mediagateway";

                    // DDNS MG Connect refresh
                    bool reqDdns = false;

                    // The stored unit is looked up by the SelectedUnit property's UID. Returning
                    // here skips both the IsVisible assignment and the SelectedUnitChanged
                    // notification below.
                    CommonLib.Channels.MediaGateway target = configMan.GetUnitWithUID(SelectedUnit.UID)
                                                                                    as CommonLib.Channels.MediaGateway;
                    if (target == null) return;

                    // A DDNS search is sent when the stored use-DDNS flag differs from the model's
                    // checkbox, or when DDNS is checked and the IDs differ. For example, stored
                    // m_bUseDdns false with IsCheckedDDNS true sends a request; both true with
                    // equal IDs sends none.
                    if (target.NetInfo.m_bUseDdns != (MediaGatewayConnectionInfoViewModel.SelectedUnit as MediaGatewayModel).IsCheckedDDNS)
                        reqDdns = true;
                    else if ((MediaGatewayConnectionInfoViewModel.SelectedUnit as MediaGatewayModel).IsCheckedDDNS && target.NetInfo.m_strDdnsID != (selectedUnit.BaseUnit as MediaGateway).NetInfo.m_strDdnsID)
                        reqDdns = true;

                    if (reqDdns)
                    {
                        // The test object takes its ID, external address and external port from
                        // the selected model's unit; Convert.ToUInt32 throws for a negative or
                        // non-numeric port. ResDDNSTest matches replies by this Uuid.
                        DdnsTest ddnsTest = new DdnsTest();
                        ddnsTest.Uuid = selectedUnit.UID;
                        ddnsTest.m_strDdnsID = (selectedUnit.BaseUnit as MediaGateway).NetInfo.m_strDdnsID;
                        ddnsTest.m_strAddress = (selectedUnit.BaseUnit as MediaGateway).NetInfo.GetAddress(ADDRESS_TYPE.EXT);
                        ddnsTest.m_nPort = Convert.ToUInt32((selectedUnit.BaseUnit as MediaGateway).NetInfo.GetPort(ADDRESS_TYPE.EXT));
                        configMan.RequestCall(REQ_TYPE.DDNS_CONTROL, (SUB_REQ_TYPE)SUB_DDNS_CMD.REQ_DDNS_SEARCH_MG_CONNECT, new List<BaseObj>() { ddnsTest });
                    }
                }
                else if (selectedUnit.UnitType == typeof(TransactionServer))
                {
                    TransactionServerConnectionInfoViewModel = new TransactionServerConnectionInfoViewModel(selectedUnit);
                    SelectedViewModel = TransactionServerConnectionInfoViewModel;
                    Title = "TransactionServer";
                }
                else if (selectedUnit.UnitType == typeof(Recorder))
                {
                    // Extension recorders, cameras, sensors and relays all use a
                    // SensorConnectionInfoViewModel stored in
                    // ExternalDeviceConnectionInfoViewModel. Only a non-extension recorder
                    // triggers the media-server settings request.
                    if ((selectedUnit.BaseUnit as Recorder).Extension == true)
                    {
                        ExternalDeviceConnectionInfoViewModel = new SensorConnectionInfoViewModel(selectedUnit);
                        SelectedViewModel = ExternalDeviceConnectionInfoViewModel;
                    }
                    else
                    {
                        DeviceConnectionInfoViewModel = new DeviceConnectionInfoViewModel(selectedUnit);
                        SelectedViewModel = DeviceConnectionInfoViewModel;
                        // Called after SelectedViewModel is assigned, because
                        // ReqGetMSSystemSetting returns early when it is null. It reads the
                        // selectedUnit field, not this method's parameter.
                        ReqGetMSSystemSetting();
                    }
                    Title = "Device";
                }
                else if (selectedUnit.UnitType == typeof(Camera))
                {
                    if ((selectedUnit.BaseUnit as Camera).Extension == true)
                    {
                        ExternalDeviceConnectionInfoViewModel = new SensorConnectionInfoViewModel(selectedUnit);
                        SelectedViewModel = ExternalDeviceConnectionInfoViewModel;
                    }
                    else
                    {
                        CameraConnectionInfoViewModel = new CameraConnectionInfoViewModel(selectedUnit);
                        SelectedViewModel = CameraConnectionInfoViewModel;
                    }
                    Title = "Camera";
                }
                else if (selectedUnit.UnitType == typeof(Sensor))
                {
                    if ((selectedUnit.BaseUnit as Sensor).Extension == true)
                    {
                        ExternalDeviceConnectionInfoViewModel = new SensorConnectionInfoViewModel(selectedUnit);
                        SelectedViewModel = ExternalDeviceConnectionInfoViewModel;
                    }
                    else
                    {
                        // Non-extension sensors and relays share SensorConnectionInfoViewModel;
                        // only Title tells them apart.
                        SensorConnectionInfoViewModel = new SensorConnectionInfoViewModel(selectedUnit);
                        SelectedViewModel = SensorConnectionInfoViewModel;
                    }
                    Title = "Sensor";
                }
                else if (selectedUnit.UnitType == typeof(Relay))
                {
                    if ((selectedUnit.BaseUnit as Relay).Extension == true)
                    {
                        ExternalDeviceConnectionInfoViewModel = new SensorConnectionInfoViewModel(selectedUnit);
                        SelectedViewModel = ExternalDeviceConnectionInfoViewModel;
                    }
                    else
                    {
                        SensorConnectionInfoViewModel = new SensorConnectionInfoViewModel(selectedUnit);
                        SelectedViewModel = SensorConnectionInfoViewModel;
                    }
                    Title = "AlarmOut";
                }
                else if (selectedUnit.UnitType == typeof(Epos))
                {
                    EposConnectoinInfoViewModel = new EposConnectoinInfoViewModel(selectedUnit);
                    SelectedViewModel = EposConnectoinInfoViewModel;
                    Title = "Epos";
                }                

                // This runs for every non-null unit except the MediaGateway early return.
                SelectedViewModel.IsVisible = true;
            }

            // The notification passes the SelectedUnit property, not the selectedUnit parameter of
            // this method.
            messenger.SelectedUnitChanged(this.SelectedUnit);

            // The condition matches the non-extension camera branch above, so SelectedViewModel is
            // a CameraConnectionInfoViewModel here and the as-cast gives a non-null value. The
            // lens index is set after the view becomes visible.
            if (selectedUnit != null
                && selectedUnit.UnitType == typeof(Camera)
                && (selectedUnit.BaseUnit as CommonLib.Channels.Camera).Extension == false)
            {
                (SelectedViewModel as CameraConnectionInfoViewModel).CameraLensTypeSelIdx =
                    (int)(selectedUnit.BaseUnit as CommonLib.Channels.Camera).m_nLensType;
            }
        }

        /// <summary>
        /// Sends a request only when the selected unit is a MEDIA_SERVER recorder with the lowest
        /// Status bit set. For example, Status 3 gives 3 &amp; 1 = 1 and sends, while Status 2
        /// gives 0 and skips. The request wraps an XML-serialized ReqGetObject of type
        /// MS_SYSTEM_CONFIGURATION inside a MediaServerConfig.
        /// </summary>
        private void ReqGetMSSystemSetting()
        {
            if (SelectedViewModel == null || selectedUnit == null) return;

            if (selectedUnit.UnitType == typeof(Recorder))
            {
                if ((selectedUnit.BaseUnit as CommonLib.Channels.Recorder).RecorderType == RECORDER_TYPE.MEDIA_SERVER
                    && ((uint)(selectedUnit.BaseUnit as CommonLib.Channels.Recorder).Status & 1) == 1)
                {
                    MediaServerConfig config = new MediaServerConfig();
                    config.Uuid = selectedUnit.UID;
                    config.m_nMsCommand = (uint)MediaServerConfig.MSCommand.GET_SYSTEM_SETTING;
                    config.m_nMsSubCommand = (uint)MediaServerConfig.MSSubCommand.MEDIA_GET_SYSTEM_CONFIGURATION;

                    ReqGetObject reqGetObj = new ReqGetObject();
                    reqGetObj.Type = (uint)ReqGetObject.GetType.MS_SYSTEM_CONFIGURATION;
                    config.m_strXmlData = XmlLib.XMLSerializeManager.SerializeString<ReqGetObject>(reqGetObj);

                    configMan.RequestCall(REQ_TYPE.PASS_MEDIA_SERVER_CONFIG, 
                        (SUB_REQ_TYPE)SUB_PACKET_PASS_FOR_MS_CONFIG.REQ_PACKET_PASS_FOR_MS_CONFIG, new List<BaseObj>() { config });
                }
            }
        }

        /// <summary>
        /// Expects a SystemSettingInfo payload and a non-null DeviceConnectionInfoViewModel and
        /// SelectedUnit. It replaces the settings model, then copies Bias from the first device of
        /// the first object list, using the UID selected when the reply arrives.
        /// </summary>
        private void ResGetMSSystemSetting(Message message)
        {
            SystemSettingInfo temp = (SystemSettingInfo)message.Payload;
            this.DeviceConnectionInfoViewModel.MSSystemSettingInfo = new SystemSettingInfoModel(temp);

            List<ObjectList> msConfPayload = configMan.GetMSObjectList(SelectedUnit.UID);
            // With no object list, or a first list without devices, Bias is left as the new model
            // set it.
            if (msConfPayload.Count == 0) return;
            if (msConfPayload[0].MsDevice == null || !msConfPayload[0].MsDevice.Any()) return;
            this.DeviceConnectionInfoViewModel.MSSystemSettingInfo.Bias = msConfPayload[0].MsDevice[0].MsTimeZoneInfo.Bias;
        }

        /// <summary>
        /// A reply refreshes the panel only while the same MediaGateway is still selected; replies
        /// for any other unit are ignored.
        /// </summary>
        private void ResDDNSTest(Message message)
        {
            DdnsTest payload = (DdnsTest)message.Payload;
            if (selectedUnit != null && selectedUnit.UnitType == typeof(MediaGateway) &&
                    selectedUnit.UID == payload.Uuid)
            {
                SelectedViewModel.RefreshDeviceStatus();
            }
        }

        /// <summary>
        /// Decides where new models attach from the first payload item only. A non-extension
        /// Recorder goes under the selected top-level unit, a Camera goes under the first model
        /// registered for its ParentUuid, and anything else gets a new root. The models are then
        /// merged with duplicate checks, and easy guide mode may update the site tables.
        /// </summary>
        private void OnAddUnitList(Message message)
        {
            IEnumerable<BaseObj> addedUnits = message.Payload;

            // A list copy is taken so the first item can be read by index and the count checked.
            List<BaseObj> addingUnits = addedUnits.ToList();

            ObservableCollection<EnhancedTreeViewItem> rootUnits = new ObservableCollection<EnhancedTreeViewItem>();
            List<Type> types = new List<Type>() { typeof(MediaGateway), typeof(TransactionServer), typeof(Recorder), typeof(Camera),
                                                    typeof(Sensor), typeof(Relay), typeof(Epos)};

            // An empty payload only logs and returns, so easy guide mode is skipped as well.
            if (addingUnits.Count == 0)
            {
                LogManager.OutputDebugString(this, "OnAddUnitList: addingUnits Count is 0");
                return;
            }

            // The exact-type check excludes Recorder subclasses, and RECORDER_EXT recorders fall
            // through to the other branches.
            if (addingUnits[0].GetType() == typeof(Recorder) && ((Recorder)addingUnits[0]).RecorderType != RECORDER_TYPE.RECORDER_EXT)
            {
                // The parent is searched only among top-level Devices items, matched against the
                // selectedUnit UID, so a unit must be selected. If no item matches, rootUnits
                // stays empty and nothing is added to the tree.
                UnitModel parent = devices.FirstOrDefault(u => ((UnitModel)u).UID == ((UnitModel)selectedUnit).UID) as UnitModel;
                if (parent != null)
                {
                    // Only Recorder, Camera, Sensor or Relay models whose ParentUuid equals the
                    // selected unit's UID satisfy the predicate.
                    rootUnits = CMCommUtil.SortUnitListAsUnitModels(addedUnits, parent, types,
                                               s => (s.UnitType == typeof(Recorder) || s.UnitType == typeof(Camera)
                                               || s.UnitType == typeof(Sensor) || s.UnitType == typeof(Relay))
                                               && (((s.BaseUnit as BaseUnit).ParentUuid) == ((UnitModel)selectedUnit).UID), null, null, false);
                }
            }
            else if (addingUnits[0] is Camera)
            {
                // The indexer throws KeyNotFoundException if the camera's ParentUuid was never
                // recorded in linearDevices; with an empty list nothing is attached.
                List<UnitModel> childs = linearDevices[((Camera)addingUnits[0]).ParentUuid];
                if (childs.Count > 0)
                {
                    UnitModel child = childs[0];
                    // The last lambda keys each model by MacAddress when the parent is a
                    // PSIA-subtype recorder whose vendor text is not "AXIS_PSIA", and by UID
                    // otherwise. The (object) cast gives both conditional branches one type.
                    rootUnits = CMCommUtil.SortUnitListAsUnitModels(addedUnits, child, types,
                                               s => (s.UnitType == typeof(Recorder) || s.UnitType == typeof(Camera)
                                                    || s.UnitType == typeof(Sensor) || s.UnitType == typeof(Relay))
                                               && s.UID == ((Camera)addingUnits[0]).ParentUuid, null, p =>
                                               (child.RecorderSubType == RECORDER_SUBTYPE.RECORDER_SUBTYPE_PSIA && ((Recorder)(child.BaseUnit)).m_Vendor.ToString() != "AXIS_PSIA") ? (object)p.MacAddress : p.UID, false);
                }
            }
            else
            {
                // Here every non-camera model satisfies the predicate, under a fresh root item.
                rootUnits = CMCommUtil.SortUnitListAsUnitModels(addedUnits, new EnhancedTreeViewItem(), types,
                                                s => s.UnitType != typeof(Camera));
            }

            // The new models are merged into the existing linearDevices dictionary rather than
            // replacing it.
            CMCommUtil.GetLinearUnitModelsFromRootUnitModels(rootUnits, ref linearDevices);

            try
            {
                // A model whose parent UID is not found in the tree is added at top level unless
                // one of the same type and UID is already there. Otherwise it is added to the
                // parent's children under the same duplicate rule.
                foreach (UnitModel rootModel in rootUnits)
                {
                    UnitModel parentModel = null;
                    if ((parentModel = CMCommUtil.FindUnitModelByUID(Devices, rootModel.ParentUuid)) == null)
                    {
                        if (devices.FirstOrDefault(ij => ij.UnitType == rootModel.UnitType && ij.UID == rootModel.UID) == null)
                        {
                            // Top-level additions run on the calling thread, while child
                            // insertions below go through the dispatcher.
                            Devices.Add(rootModel);
                        }
                    }
                    else
                    {
                        if (parentModel.Children.FirstOrDefault(ij => ij.UnitType == rootModel.UnitType && ij.UID == rootModel.UID) == null)
                        {
                            Action addDeviceUnit = null;
                            // The new child goes before the first sibling of its type. For
                            // example, with children [Camera A, Camera B, Sensor S], a new Sensor
                            // T gets index 2 and the result is [A, B, T, S]. With no sibling of
                            // its type it is appended.
                            var insertIndex = parentModel.Children.ToList().FindIndex(k => k.UnitType == rootModel.UnitType);
                            LogManager.OutputDebugString(this, "OnAddUnitList: foreach loop 중복체크 로직,  insertIndex: " + insertIndex + "     parentModel children count: " + parentModel.Children.Count);
                            if (insertIndex >= 0)
                            {
                                addDeviceUnit = new Action(() => { parentModel.Children.Insert(insertIndex, rootModel); });
                            }
                            else
                            {
                                addDeviceUnit = new Action(() => { parentModel.Children.Add(rootModel); });
                            }

                            // Invoke runs the insertion on the dispatcher's thread and waits for
                            // it, so the next root model sees the updated children.
                            mainThreadDispatcher.Invoke(addDeviceUnit, null);
                        }
                    }
                }
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Both catches log and swallow the exception: remaining root models are not
                // merged, but easy guide mode below still runs.
                LogManager.OutputDebugString(this, "OnAddUnitList: TargetInvocationException " + ex.Message);
                LogManager.OutputDebugString(this, "OnAddUnitList: TargetInvocationException " + ex.StackTrace);
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(this, "OnAddUnitList: Exception " + ex.Message);
                LogManager.OutputDebugString(this, "OnAddUnitList: Exception " + ex.StackTrace);
            }

            #region EasyMode

            // Two EDIT requests are built, one for the default site and one for the admin user
            // group, and both receive the same assignment objects. Only channels missing from the
            // default site's table get an assignment.
            if (IsEasyGuideMode)
            {
                SiteTable temp = m_DataCenter.GetSiteTable(DEF_VALUE.DEFAULT_SITE_UID);
                SiteTable temp2 = m_DataCenter.GetSiteTable(adminUserGroup.Uuid);

                bool adding = false;
                Site newRootSite = rootSite.Copy();

                SiteTableInfo changeInfo = new SiteTableInfo();
                changeInfo.Operation = SiteTableInfo.OPERATION.EDIT;
                changeInfo.ParentNodeGuid = DEF_VALUE.DEFAULT_SITE_UID;
                changeInfo.Uuid = DEF_VALUE.DEFAULT_SITE_UID;

                SiteTableInfo changeInfo2 = new SiteTableInfo();
                changeInfo2.Operation = SiteTableInfo.OPERATION.EDIT;
                changeInfo2.ParentNodeGuid = adminUserGroup.Uuid;
                changeInfo2.Uuid = adminUserGroup.Uuid;

                // Unlike the branch at the top, this exact-type check also matches RECORDER_EXT
                // recorders.
                if (addingUnits[0].GetType() == typeof(Recorder))
                {
                    UnitModel device = CMCommUtil.FindUnitModelByUID(Devices, (addingUnits[0] as BaseUnit).Uuid);

                    // If the recorder is not in the tree, the method returns before any site-table
                    // request is sent.
                    if (device == null) return;

                    foreach (UnitModel child in device.Children)
                    {
                        SiteTable.ChannelNode node = temp.GetNode(child.UID);
                        if (node == null)
                        {
                            SiteTableInfo.ChannelAssignInfo assignInfo = new SiteTableInfo.ChannelAssignInfo();
                            assignInfo.ChannelNodeGuid = child.UID;
                            // Camera, Sensor and Relay map to their channel types; any other child
                            // type gets 0.
                            assignInfo.ChannelType = child.UnitType == typeof(Camera) ? CHANNEL_TYPE.CAM
                                                    : child.UnitType == typeof(Sensor) ? CHANNEL_TYPE.SENSOR
                                                    : child.UnitType == typeof(Relay) ? CHANNEL_TYPE.RELAY : 0;

                            changeInfo.ChannelNodeList.Add(assignInfo);
                            changeInfo2.ChannelNodeList.Add(assignInfo);
                        }
                    }

                    Site.Ordering order = new Site.Ordering();
                    order.m_nDeviceID = device.UID;
                    // The new ordering number is the last entry's number plus one, or 1 when the
                    // list is empty. For example, a last entry of 4 gives 5. It reads the last
                    // entry, not the largest number.
                    uint nOrderingNumber = 1;
                    if (newRootSite.m_lstOrdering.Count != 0)
                        nOrderingNumber = newRootSite.m_lstOrdering[newRootSite.m_lstOrdering.Count - 1].m_nOrderingNumber + 1;
                    order.m_nOrderingNumber = nOrderingNumber;
                    newRootSite.m_lstOrdering.Add(order);

                    adding = true;
                }
                else if (addingUnits[0] is Camera || addingUnits[0] is Sensor || addingUnits[0] is Relay)
                {
                    // Each payload item is checked on its own here, and the foreach casts every
                    // item to BaseUnit.
                    foreach (BaseUnit child in addingUnits)
                    {
                        SiteTable.ChannelNode node = temp.GetNode(child.Uuid);
                        if (node == null)
                        {
                            SiteTableInfo.ChannelAssignInfo assignInfo = new SiteTableInfo.ChannelAssignInfo();
                            assignInfo.ChannelNodeGuid = child.Uuid;
                            assignInfo.ChannelType = child is Camera ? CHANNEL_TYPE.CAM
                                                    : child is Sensor ? CHANNEL_TYPE.SENSOR
                                                    : child is Relay ? CHANNEL_TYPE.RELAY : 0;

                            changeInfo.ChannelNodeList.Add(assignInfo);
                            changeInfo2.ChannelNodeList.Add(assignInfo);
                        }
                    }
                }
                // The requests are sent in this order: edit the default site, pause the calling
                // thread for 100 ms, add the ordering to the root site only for a recorder, then
                // edit the admin user group. The edits are sent even when their ChannelNodeList is
                // empty.
                configMan.RequestCall(REQ_TYPE.SITE_TABLE_UPDATE, (SUB_REQ_TYPE)SUB_SITE_TABLE_CMD.EDIT_TO_BE_GRANTED, new List<BaseObj>() { changeInfo });
                Thread.Sleep(100);
                if (adding)
                    configMan.RequestCall(REQ_TYPE.SITE_TABLE_UPDATE, (SUB_REQ_TYPE)SUB_SITE_TABLE_CMD.ADD_TO_ROOT_SITE, new List<BaseObj>() { newRootSite });
                configMan.RequestCall(REQ_TYPE.SITE_TABLE_UPDATE, (SUB_REQ_TYPE)SUB_SITE_TABLE_CMD.EDIT_TO_ADMIN_USER_GROUP, new List<BaseObj>() { changeInfo2 });
            }
            #endregion EasyMode
        }

        /// <summary>
        /// Builds models for the deleted units, then queues their removal on the dispatcher with
        /// BeginInvoke, so the method returns before the tree changes.
        /// </summary>
        private void OnDeleteUnitList(Message message)
        {
            IEnumerable<BaseObj> deletedUnits = message.Payload;
            List<BaseObj> delUnits = deletedUnits.ToList();

            List<Guid> tempRecorderUuids = delUnits.Where(e => e.GetType() == typeof(Recorder)).Select(e => e.Uuid).ToList();

            ObservableCollection<EnhancedTreeViewItem> rootUnits = new ObservableCollection<EnhancedTreeViewItem>();
            List<Type> types = new List<Type>() { typeof(MediaGateway), typeof(TransactionServer), typeof(Recorder), typeof(Camera),
                                                    typeof(Sensor), typeof(Relay), typeof(Epos)};

            rootUnits = CMCommUtil.SortUnitListAsUnitModels(deletedUnits, new EnhancedTreeViewItem(), types,
                                                s => false);

            List<BaseUnit> channels = m_DataCenter.GetChannelList(CHANNEL_TYPE.GRANTED);

            Action removeFromDeviceTable = () =>
            {
                // One dictionary is passed to every Remove call in this batch.
                Dictionary<Guid, string> list = new Dictionary<Guid, string>();
                foreach (UnitModel rootModel in rootUnits)
                {
                    UnitModel parentModel = null;
                    // A deleted model whose parent is not in the tree is only logged; top-level
                    // units are not removed here.
                    if ((parentModel = CMCommUtil.FindUnitModelByUID(Devices, rootModel.ParentUuid)) == null)
                    {
                        LogManager.OutputDebugString(this, "일반적으로 도달할 수 없는 루틴!!!!  Partent is NULL in RemoveFromDeviceTable - " + rootModel.UID.ToString());
                    }
                    else
                    {
                        // The child is assumed to exist under its parent; if it is missing, remove
                        // is null and remove.UID throws inside the dispatched action.
                        UnitModel remove = (UnitModel)parentModel.Children.FirstOrDefault(editDevice => editDevice.UID == rootModel.UID);
                        variableDeviceViewModel.Remove(remove.UID.ToString(), (Device)remove.BaseUnit, list);
                        // The entry is removed from variableDeviceViewModel before the model
                        // leaves the parent's children.
                        parentModel.Children.Remove(remove);
                    }
                }
            };

            mainThreadDispatcher.BeginInvoke(removeFromDeviceTable, null);
        }

        #endregion
    }
}
