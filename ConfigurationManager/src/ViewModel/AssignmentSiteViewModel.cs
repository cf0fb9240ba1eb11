/*
 * Builds and maintains a tree for a tree view, with sites at the top, recorder devices beneath
 * their sites, and channels (cameras, sensors, relays, Epos units) beneath their devices. SetUnits
 * is the entry point. It reads ShowfederationInfo to pick either the plain builder or the
 * federation-aware one, publishes the result in RootUnits, and flattens it into linearDevices,
 * which UpdateUnitList later uses to rename nodes in place. Both builders clear and refill
 * cameraSiteDictionary and deviceDictionary from the DataCenter singleton, collect children in a
 * temporary dictionary keyed by parent UID, attach them in a final pass, and then call the
 * recursive SortEnhancedTree. Commands re-sort the tree or forward a find request to the hosting
 * view model.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommonLib;
using CommonLib.Channels;
using ConfigurationManager.Infrastructure;
using ConfigurationManager.Interface;
using ConfigurationManager.Model;
using LogLib;

namespace ConfigurationManager.ViewModel
{
    /// <summary>
    /// Selection changes are raised as property notifications and, when a messenger was supplied,
    /// are also forwarded to it. The tree's structure is replaced as a whole by SetUnits, while
    /// node names are updated in place.
    /// </summary>
    public class AssignmentSiteViewModel : ObservableObject
    {
        /// <summary>
        /// Null when the constructor without a messenger was used; the SelectedUnit setter checks
        /// for that before forwarding.
        /// </summary>
        protected IMessengerService messenger;

        private ObservableCollection<EnhancedTreeViewItem> rootUnits;
        /// <summary>
        /// SetUnits always assigns a fresh collection here, so bound views rebuild from the new
        /// roots after a single change notification.
        /// </summary>
        public ObservableCollection<EnhancedTreeViewItem> RootUnits
        {
            get { return rootUnits; }
            set
            {
                rootUnits = value;
                RaisePropertyChanged("RootUnits");
            }
        }

        /// <summary>
        /// The hosting view model that FindObjectExecute dispatches to by exact runtime type.
        /// Nothing in this class assigns it, so it must be set from outside before that command
        /// runs.
        /// </summary>
        public ObservableObject baseViewModel;

        private UnitModel selectedUnit;
        public UnitModel SelectedUnit
        {
            get { return selectedUnit; }
            set
            {
                selectedUnit = value;

                RaisePropertyChanged("SelectedUnit");
                // SelectedUnitIsDevice is derived from SelectedUnit in its getter, so raising its
                // notification here is enough for bindings to read the new value.
                RaisePropertyChanged("SelectedUnitIsDevice");


                // Only non-null selections are forwarded, so clearing the selection updates
                // bindings but does not notify the messenger.
                if (messenger != null)
                {
                    if (selectedUnit != null)
                    {
                        messenger.AfterSelectedUnitFromAssignSiteTree(selectedUnit);
                    }
                }
            }
        }

        /// <summary>
        /// The constructor creates this collection empty, so bindings for multiple selection always
        /// see a collection rather than null.
        /// </summary>
        private ObservableCollection<UnitModel> selectedUnits;

        public ObservableCollection<UnitModel> SelectedUnits
        {
            get { return selectedUnits; }

            set
            {
                selectedUnits = value;
                RaisePropertyChanged("SelectedUnits");
            }
        }
            


        private bool isMultiSelectTree;

        /// <summary>
        /// The constructor fills the backing field directly without raising a notification; only
        /// assignments through this property notify.
        /// </summary>
        public bool IsMultiSelectTree
        {
            get { return isMultiSelectTree; }
            set
            {
                isMultiSelectTree = value;
                RaisePropertyChanged("IsMultiSelectTree");

            }
        }
        private bool showFederationInfo = false;
        /// <summary>
        /// Raises no change notification. It must be set before SetUnits, which reads it once to
        /// choose between the federation-aware builder and the plain builder.
        /// </summary>
        public bool ShowfederationInfo
        {
            get { return this.showFederationInfo; }
            set { this.showFederationInfo = value; }
        }



        private bool selectedUnitIsDevice;

        public bool SelectedUnitIsDevice
        {
            // Recomputed on every read from the current SelectedUnit: false with no selection,
            // true only when the selected unit's channel type is DEVICE.
            get
            {
                if (SelectedUnit == null)
                    return false;
                else
                    return SelectedUnit.BaseUnit.ChannelType == CommonLib.CHANNEL_TYPE.DEVICE;

            }

            // The assigned value is ignored. With no selection the setter returns at once;
            // otherwise it recomputes the flag from SelectedUnit and raises the notification.
            set
            {
                if (SelectedUnit == null)
                    return;

                selectedUnitIsDevice = SelectedUnit.BaseUnit.ChannelType == CommonLib.CHANNEL_TYPE.DEVICE;
                RaisePropertyChanged("SelectedUnitIsDevice");
            }


        }



        /// <summary>
        /// Maps a unit UUID to the tree nodes built for it, held as a list so more than one node
        /// can be kept per unit. SetUnits rebuilds it from RootUnits, and UpdateUnitList reads it,
        /// so SetUnits must have run first.
        /// </summary>
        public ConcurrentDictionary<Guid, List<UnitModel>> linearDevices;
        /// <summary>
        /// Maps a channel UUID to the site model that owns it. Each builder clears and refills it,
        /// and only channels found here are placed in the tree. In the federation builder a value
        /// can be null when no Site model matched the channel's parent.
        /// </summary>
        public ConcurrentDictionary<Guid, UnitModel> cameraSiteDictionary; // camera Uuid , channelModel
        /// <summary>
        /// Maps a recorder UUID to a model built from the DataCenter's DEVICE channel list. Each
        /// builder refills it, and UpdateUnitList uses it to apply a site's ordering numbers.
        /// </summary>
        public ConcurrentDictionary<Guid, UnitModel> deviceDictionary; // all recorder searched by AssignmentScheduleViewModel
        /// <summary>
        /// Maps a site UUID to that site's direct non-site child nodes from the site table; only
        /// the plain builder fills it.
        /// </summary>
        public Dictionary<Guid, List<CommonLib.Channels.SiteTable.ChannelNode>> siteTableChannelsDictionary;
        private DataCenter m_DataCenter = DataCenter.GetInstance();

        /// <summary>
        /// Creates the lookup collections and the empty selection list; the tree itself stays null
        /// until SetUnits runs.
        /// </summary>
        public AssignmentSiteViewModel(bool isMultiSelectTree = false)
        {
            cameraSiteDictionary = new ConcurrentDictionary<Guid, UnitModel>();
            deviceDictionary = new ConcurrentDictionary<Guid, UnitModel>();
            this.selectedUnits = new ObservableCollection<UnitModel>();
            this.siteTableChannelsDictionary = new Dictionary<Guid, List<CommonLib.Channels.SiteTable.ChannelNode>>();
            
            this.isMultiSelectTree = isMultiSelectTree;
            // SelectedUnit is still null at this point, so this setter call returns without
            // effect.
            SelectedUnitIsDevice = false;
        }

        /// <summary>
        /// Chains to the other constructor to set up the collections, then keeps the messenger that
        /// receives selections.
        /// </summary>
        public AssignmentSiteViewModel(IMessengerService messenger, bool isMultiSelectTree = false) : this(isMultiSelectTree)
        {
            this.messenger = messenger;
        }

        public void SetUnits(IEnumerable<BaseObj> units)
        {
            // Site and Recorder in this filter decide nothing, because both builders pick sites
            // separately and exclude sites and recorders from the channel set. The channel types
            // in effect are Camera, Sensor, Relay and Epos, matched by exact type, so subclasses
            // of these are not selected.
            var typeFilter = new List<Type> { typeof(Site), typeof(Recorder), typeof(Camera), typeof(Sensor), typeof(Relay), typeof(Epos) };
            this.SetUnits(units, typeFilter);



        }

        /// <summary>
        /// Composites a treeview data structure based on unit's parent-child relationship
        /// </summary>
        /// <param name="units"></param>
        /// <param name="typeFilter"></param>
        public void SetUnits(IEnumerable<BaseObj> units, List<Type> typeFilter)
        {
            // Reset on every call so entries from an earlier tree cannot remain.
            linearDevices = new ConcurrentDictionary<Guid, List<UnitModel>>();
            if (this.ShowfederationInfo)
                RootUnits = SortUnitListAsUnitModel_With_Federation(units, typeFilter);
            else
                RootUnits = SortUnitListAsUnitModel(units, typeFilter);
            
            // Flattening runs after RootUnits is assigned, so it indexes exactly the nodes now
            // shown.
            CMCommUtil.GetLinearUnitModelsFromRootUnitModels(RootUnits, ref linearDevices);
        }

        /// <summary>
        /// 로그 조회시 Device List를 뽑아내기 위함
        /// </summary>
        /// <returns></returns>
        public List<Guid> GetDeviceIDList()
        {
            var deviceIDList = new List<Guid>();
            // An empty list is returned when no tree has been built yet.
            if (this.rootUnits == null)
                return deviceIDList;

            for (int k = 0; k < rootUnits.Count; k++)
            {
                // Roots are walked in order and each node is listed before its children, so the
                // IDs come out in depth-first pre-order.
                deviceIDList.AddRange(GetDeviceIDList_Internal(this.rootUnits[k]));
            }
            return deviceIDList;
        }

        private List<Guid> GetDeviceIDList_Internal(EnhancedTreeViewItem treeItem)
        {
            var idlist = new List<Guid>();
            // Each node is treated as a UnitModel. Only nodes that wrap a Recorder add their UID,
            // but the walk descends into every node's children.
            if ((treeItem as UnitModel).BaseUnit is Recorder)
                idlist.Add((treeItem as UnitModel).UID);

            for (int i = 0; i < treeItem.Children.Count; i++)
                idlist.AddRange(GetDeviceIDList_Internal(treeItem.Children[i]));
            return idlist;
        }

        /// <summary>
        /// Federation이 있을 떄
        /// </summary>
        /// <param name="units"></param>
        /// <param name="typeFilter"></param>
        /// <returns> a sorted unit list which is organized according to parent-child relationship</returns>
        public ObservableCollection<EnhancedTreeViewItem> SortUnitListAsUnitModel_With_Federation(IEnumerable<BaseObj> units, List<Type> typeFilter)
        {
            //Following Helper List S
            //DeviceSource에 등록된 감시대상 Site의 Unit정보들

            // rootItem은 항상 Unit UID가 0인 지점(DataCenter.ROOT_GUID)이다. 코드 흐름상 [sites 대입 => siteModels 대입 => rootItem 대입]의 순서가 필요
            ObservableCollection<EnhancedTreeViewItem> rootItem = new ObservableCollection<EnhancedTreeViewItem>();

            // 받아온 units 에서 Property Element만 순서대로 가져온다. _OrderByCreateDate = { Site, Camera, Sensor, Relay }
            IEnumerable<UnitModel> sites = units.Where(e => e is Site).OrderBy(e => ((BaseUnit)e).Name).Select(e => new UnitModel(e, new ObservableCollection<EnhancedTreeViewItem>()));
            // Channels are the units whose exact type is in the filter, minus sites and recorders,
            // ordered Camera, Sensor, Relay, Epos and then anything else. OrderBy is stable, so
            // input order holds within each group: input [Relay R, Camera C, Sensor S] gets keys
            // 5, 3, 4 and becomes C, S, R. This order decides which channel first creates each
            // device node, and so the order in which devices are queued under a site.
            IEnumerable<UnitModel> channelModels = units.Where(e => typeFilter.Exists(t => t == e.GetType()) && !(e is Site) && !(e is Recorder)).OrderBy(e => 
                                                                                                                                                        e is Camera 
                                                                                                                                                        ? 3 
                                                                                                                                                        : e.GetType() == typeof(Sensor)? 4 :
                                                                                                                                                          e.GetType() == typeof(Relay) ? 5 :
                                                                                                                                                          e.GetType() == typeof(Epos) ? 6 :         // Epos추가
                                                                                                                                                        7)
                                                                                                                                                        .Select(e => new UnitModel(e, new ObservableCollection<EnhancedTreeViewItem>()));
            // Materialised once so the same UnitModel instances are reused; enumerating the lazy
            // query again would create new models.
            List<UnitModel> siteModels = sites.ToList();

            List<UnitModel> channelModelsToList = channelModels.ToList();
            //key가 Site의 Uid를 갖는 Site에 속한 채널들의 ObservableCollection<EnhancedTreeViewItem>(Value)를 추출
            Dictionary<Guid, ObservableCollection<EnhancedTreeViewItem>> treeTempDict = new Dictionary<Guid, ObservableCollection<EnhancedTreeViewItem>>();

            //Following Helper List E


            //sd->Helper List to Sort S
            cameraSiteDictionary.Clear();
            // Both shared lookups are rebuilt from scratch for this tree.
            deviceDictionary.Clear();

            #region addFederationSite

            List<BaseConfig> federationSiteInfoList = m_DataCenter.GetConfigList(CONFIGURATION_TYPE.FEDERATION_SITE);
            IEnumerable<UnitModel> siteinfoModels = federationSiteInfoList.OrderBy(e => e.Uuid).Select(e => new UnitModel(e));
            List<UnitModel> siteInfoModelsToList = siteinfoModels.ToList();
            // Federation site configs, ordered by UUID, are appended after the name-ordered sites.
            // siteModels therefore mixes Site and FederationSiteInfo models, and later passes tell
            // them apart by type.
            siteModels.AddRange(siteInfoModelsToList);
            CommonLib.Channels.SiteTable sitetable = m_DataCenter.GetSiteTable(DEF_VALUE.DEFAULT_SITE_UID);
            var node = sitetable.GetNode(DEF_VALUE.DEFAULT_SITE_UID);
            var cs = new List<CommonLib.Channels.SiteTable.ChannelNode>();
            // Collects every non-site descendant of every SITE node in the default site's table. A
            // channel that lies under several sites appears once per site.
            foreach (CommonLib.Channels.SiteTable.ChannelNode s in sitetable.List.Where(a => a.m_nChannelType == CommonLib.CHANNEL_TYPE.SITE))
            {
                cs.AddRange(CMCommUtil.GetAllChildrenFromASite(s).Where(x => !(x.m_nChannelType == CommonLib.CHANNEL_TYPE.SITE)).ToList());
            }

            List<UnitModel> allsites = siteModels.Where(x => x.UnitType == typeof(Site)).ToList();
            foreach (var child in cs)
            {
                // Each channel UUID maps to the Site model whose UID equals the channel node's
                // m_LParentUuid. FirstOrDefault yields null when none matches, and a later entry
                // for the same channel overwrites an earlier one.
                cameraSiteDictionary[child.m_Uuid] = allsites.FirstOrDefault(a => a.UID == child.m_LParentUuid);
            }
            #endregion

            //find recorders to add silentlly
            Dictionary<string, UnitModel> dicDevices = new Dictionary<string, UnitModel>();
            List<CommonLib.BaseUnit> recorders = this.m_DataCenter.GetChannelList(CHANNEL_TYPE.DEVICE);
            
            // Each element is cast to Recorder, so the DEVICE list is expected to hold only
            // recorders. Every recorder gets its own model whether or not it appears in the tree.
            foreach (Recorder recorder in recorders)
            {
                    deviceDictionary[recorder.Uuid] = new UnitModel(recorder);
            }


            // This first pass places sites only, queuing each Site model in treeTempDict under the
            // UID of the node it should hang from. FederationSiteInfo models are skipped here and
            // receive their children in the attach pass.
            for(int i = 0; i < siteModels.Count; i++)
            {
                UnitModel sitemodel = siteModels[i];
                // The unbraced if/else below is the body of this check, so its else branch handles
                // Site models other than the default site.
                if(sitemodel.UnitType==typeof(Site))
                if ((sitemodel.UID == CommonLib.DEF_VALUE.DEFAULT_SITE_UID))
                {
                    // When federation info exists for the local system, the local federation node
                    // becomes the root and the default site is placed beneath it. Otherwise the
                    // default site is the root.
                    BaseConfig federationSite = siteInfoModelsToList.FirstOrDefault(x => x.UID == CommonLib.DEF_VALUE.LOCAL_SYSTEM_GUID)?.Unit;
                    // If a local federation node F exists, F becomes the root and the default site
                    // D is queued as F's child; without F, D itself is the root.
                    if(federationSite!= null)
                    {
                        IEnumerable<UnitModel> fedSite = siteModels.Where(s => s.Unit.GetType() == typeof(FederationSiteInfo));
                        List<UnitModel> fedSites = fedSite.ToList<UnitModel>();
                        // First needs a FederationSiteInfo model with this UUID among siteModels,
                        // which holds when the config came from the appended list above.
                        UnitModel model = fedSites.First(s => s.UID == federationSite.Uuid);
                        rootItem.Add(model);
                        if (!treeTempDict.ContainsKey(model.UID))
                        {
                            treeTempDict[model.UID] = new ObservableCollection<EnhancedTreeViewItem>();
                        }
                        treeTempDict[model.UID].Add(sitemodel);
                    }
                    else
                    {
                        rootItem.Add(sitemodel);
                    }

                }
                else
                {
                    // This branch handles a site owned by another federated system. That system's
                    // federation node is queued under its own ParentUuid, and the site is queued
                    // under the federation node or under its own parent.
                    if (((Site)sitemodel.Unit).SystemGuid != DEF_VALUE.LOCAL_SYSTEM_GUID) // child in fedSystem
                    {
                        // Unit is read straight from the FirstOrDefault result, so a federation
                        // config for this site's SystemGuid must exist.
                        BaseConfig federationSite = siteInfoModelsToList.FirstOrDefault(x => x.UID == ((Site)sitemodel.Unit).SystemGuid).Unit;
                        IEnumerable<UnitModel> fedSite = siteModels.Where(s => s.Unit.GetType() == typeof(FederationSiteInfo));
                        List<UnitModel> fedSites = fedSite.ToList<UnitModel>();
                        UnitModel model = fedSites.First(s => s.UID == federationSite.Uuid);

                        if (!treeTempDict.ContainsKey(model.ParentUuid))
                        {
                            treeTempDict[model.ParentUuid] = new ObservableCollection<EnhancedTreeViewItem>();
                        }
                        // Every site of a foreign system passes through here, but the UID scan
                        // adds that system's federation node to its parent's bucket at most once.
                        bool isSameChild_InResult=false;
                        foreach(EnhancedTreeViewItem child in treeTempDict[model.ParentUuid])
                        {
                            UnitModel smodel = child as UnitModel;
                            if(smodel.UID==model.UID)
                            {
                                isSameChild_InResult = true;
                                break;
                            }
                        }
                        if(isSameChild_InResult==false)
                            treeTempDict[model.ParentUuid].Add(model);



                        // Top-level sites of a foreign system hang directly from their federation
                        // node; a site counts as top-level when its parent is the default site or
                        // it is flagged IsTopSite. Deeper sites keep their own parent, so top site
                        // T and its child U end up as F, then T, then U.
                        if (((CommonLib.Site)sitemodel.Unit).ParentUuid == CommonLib.DEF_VALUE.DEFAULT_SITE_UID || ((CommonLib.Site)sitemodel.Unit).IsTopSite == true)
                        {
                            if (!treeTempDict.ContainsKey(model.UID))
                            {
                                treeTempDict[model.UID] = new ObservableCollection<EnhancedTreeViewItem>();
                            }
                            treeTempDict[model.UID].Add(sitemodel); 
                        }
                        else
                        {
                            if (!treeTempDict.ContainsKey(sitemodel.ParentUuid))
                            {
                                treeTempDict[sitemodel.ParentUuid] = new ObservableCollection<EnhancedTreeViewItem>();
                            }
                            treeTempDict[sitemodel.ParentUuid].Add(sitemodel);
                        }

                    }
                    else
                    {
                        // Local sites other than the default site are queued under their own
                        // ParentUuid.
                        if (!treeTempDict.ContainsKey(sitemodel.ParentUuid))
                        {
                            treeTempDict[sitemodel.ParentUuid] = new ObservableCollection<EnhancedTreeViewItem>();
                        }
                        treeTempDict[sitemodel.ParentUuid].Add(sitemodel);
                    }

                }

                
            }


            // site에 device 붙이기
            for (int d = 0; d < channelModelsToList.Count; d++)
                {
                    UnitModel chmodel = channelModelsToList[d];
                    // Channels without an entry in cameraSiteDictionary are left out of the tree.
                    if (cameraSiteDictionary.ContainsKey(chmodel.UID))
                    {
                        UnitModel parent = cameraSiteDictionary[chmodel.UID];
                        // A null owner means the channel's site-table parent matched no Site
                        // model, so the channel is logged and skipped.
                        if(parent==null)
                        {
                            LogLib.LogManager.OutputDebugString(LOG_LEVEL.INFO, this, string.Format("[SortUnitListAsUnitModel_WithFederation] [could not find Channel{0} \'s parent Site ] : TIME({1})", chmodel.UID, DateTime.Now), SUB_LOG_TYPE.DEBUG);
                            continue;
                        }
                        if (!treeTempDict.ContainsKey(parent.UID))
                        {
                            treeTempDict[parent.UID] = new ObservableCollection<EnhancedTreeViewItem>();
                        }

                        UnitModel deviceModel = null;

                        // 카메라 모델을 담을 device를 만든다
                    var key=parent.Unit.Uuid.ToString() + "_" + chmodel.ParentUuid.ToString();
                    // The key is the owner site's UUID, then '_', then the channel's ParentUuid.
                    // Channels of one recorder under one site share a single device node, while
                    // the same recorder under two sites gets two nodes.
                    if (!dicDevices.TryGetValue(key, out deviceModel))
                    {
                        // The device node wraps the DataCenter channel for the recorder UUID. It
                        // is queued in the site's bucket and also added to the site's current
                        // Children, which the attach pass later replaces with the bucket.
                        deviceModel = new UnitModel(m_DataCenter.GetChannel(chmodel.ParentUuid));
                        dicDevices.Add(key, deviceModel);
                        treeTempDict[parent.UID].Add(deviceModel);
                        parent.Children.Add(deviceModel);


                    }

                CommonLib.Site.Ordering order = new CommonLib.Site.Ordering();
                // The ordering number comes from the owning site's m_lstOrdering entry for this
                // device. Without an entry the device keeps its existing OrderingNumber.
                order = ((Site)parent.Unit).m_lstOrdering.FirstOrDefault(a => a.m_nDeviceID == deviceModel.UID);
                if (order != null)
                    deviceModel.OrderingNumber = (int)order.m_nOrderingNumber;

                deviceModel.Children.Add(chmodel);
                    // The channel's parent link is set here; device parent links are set when the
                    // attach pass hands each site its bucket.
                    chmodel.Parent = deviceModel;


                    // Children are re-sorted by CreateTime after each channel is added, replacing
                    // the collection each time.
                    deviceModel.Children = new ObservableCollection<EnhancedTreeViewItem>(deviceModel.Children.OrderBy(x => ((UnitModel)x).CreateTime));
                    }
                }
            // In the attach pass, each Site or FederationSiteInfo model takes its bucket as
            // Children and becomes the Parent of every item in it. Buckets keyed by a UID that
            // matches no model are never attached, so their items stay out of the tree.
            for (int s = 0; s < siteModels.Count; s++)
            {
                UnitModel umodel = siteModels[s];
                if (umodel.UnitType == typeof(Site) || umodel.UnitType == typeof(FederationSiteInfo))
                {
                    if (treeTempDict.ContainsKey(umodel.UID))
                    {
                        umodel.Children = treeTempDict[umodel.UID];
                        foreach (UnitModel child in umodel.Children)
                        {
                            child.Parent = umodel;
                        }
                        treeTempDict.Remove(umodel.UID);
                    }
                    else
                    {
                        umodel.Children = new ObservableCollection<EnhancedTreeViewItem>();
                    }
                }
            }

            // rootItem must hold at least one node, since index 0 is read. Only the first root's
            // children are sorted, by ordering number and then create time; the root's own list
            // keeps bucket order.
            for (int i = 0; i < rootItem[0].Children.Count; i++)
                {

                SortEnhancedTree((UnitModel)rootItem[0].Children[i], 1);
                }

            return rootItem;
        }

        /// <summary>
        /// Sort Units(Site, Camera)
        /// </summary>
        /// <param name="units"></param>
        /// <param name="typeFilter"></param>
        /// <returns></returns>
        public ObservableCollection<EnhancedTreeViewItem> SortUnitListAsUnitModel(IEnumerable<BaseObj> units, List<Type> typeFilter)
        {
          
            //log s
            LogLib.LogManager.OutputDebugString(LOG_LEVEL.INFO, this, string.Format("----------------------------AssignmentSiteViewModel  [SortUnitListAsUnitModel] [function start] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.DEBUG);
            //log e


            //Following Helper List S
            //DeviceSource에 등록된 감시대상 Site의 Unit정보들

            // rootItem은 항상 Unit UID가 0인 지점(DataCenter.ROOT_GUID)이다. 코드 흐름상 [sites 대입 => siteModels 대입 => rootItem 대입]의 순서가 필요
            ObservableCollection<EnhancedTreeViewItem> rootItem = new ObservableCollection<EnhancedTreeViewItem>();

            // 받아온 units 에서 Property Element만 순서대로 가져온다. _OrderByCreateDate = { Site, Camera, Sensor, Relay }
            IEnumerable<UnitModel> sites = units.Where(e => e is Site).OrderBy(e => ((BaseUnit)e).Name).Select(e => new UnitModel(e, new ObservableCollection<EnhancedTreeViewItem>()));
            // Uses the same channel selection and the same Camera, Sensor, Relay, Epos ordering as
            // the federation builder.
            IEnumerable<UnitModel> channelModels = units.Where(e => typeFilter.Exists(t => t == e.GetType()) && !(e is Site) && !(e is Recorder)).OrderBy(e =>
                                                                                                                                                        e is Camera
                                                                                                                                                        ? 3
                                                                                                                                                        : e.GetType() == typeof(Sensor) ? 4 :
                                                                                                                                                          e.GetType() == typeof(Relay) ? 5 :
                                                                                                                                                            e.GetType() == typeof(Epos) ? 6 :       // Epos추가
                                                                                                                                                        7)
                                                                                                                                                        .Select(e => new UnitModel(e, new ObservableCollection<EnhancedTreeViewItem>()));
            List<UnitModel> siteModels = sites.ToList();
            // Materialised once so the channel and site models placed in the tree are the same
            // instances used below.
            List<UnitModel> channelModelsToList = channelModels.ToList();
            //key가 Site의 Uid를 갖는 Site에 속한 채널들의 ObservableCollection<EnhancedTreeViewItem>(Value)를 추출
            Dictionary<Guid, ObservableCollection<EnhancedTreeViewItem>> treeTempDict = new Dictionary<Guid, ObservableCollection<EnhancedTreeViewItem>>();

            //Following Helper List E


            //sd->Helper List to Sort S
            cameraSiteDictionary.Clear();
            deviceDictionary.Clear();
            // Unlike the federation builder, this builder also rebuilds
            // siteTableChannelsDictionary.
            siteTableChannelsDictionary.Clear();


            #region search all Channels from DefSite
            CommonLib.Channels.SiteTable sitetable = m_DataCenter.GetSiteTable(DEF_VALUE.DEFAULT_SITE_UID);
            SiteTable.ChannelNode node = sitetable.GetNode(DEF_VALUE.DEFAULT_SITE_UID);
            List<SiteTable.ChannelNode> sites_ = CMCommUtil.GetAllChildrenFromASite(node);
            sites_ = sitetable.List.Where(x => x.m_nChannelType == CommonLib.CHANNEL_TYPE.SITE).ToList();
            // Every SITE node of the default site's table is taken, but only each site's direct
            // non-site children are recorded. If two nodes share a site UUID, the first list is
            // kept.
            foreach (SiteTable.ChannelNode site in sites_)
            {
                var cs = site.m_lstChild.Where(x => !(x.m_nChannelType == CommonLib.CHANNEL_TYPE.SITE)).ToList();
                if(cs!=null)
                    if(!siteTableChannelsDictionary.ContainsKey(site.m_Uuid))
                        siteTableChannelsDictionary[site.m_Uuid] = cs;
            }
            #endregion
            //같은 레코더로 묶음
            Dictionary<string, UnitModel> dicDevices = new Dictionary<string, UnitModel>();
            List<CommonLib.BaseUnit> recorders = this.m_DataCenter.GetChannelList(CHANNEL_TYPE.DEVICE);

            foreach (Recorder recorder in recorders)
            {
                deviceDictionary[recorder.Uuid] = new UnitModel(recorder);
            }

            // Only sites of the local system are placed. A site without a site-table entry is
            // skipped entirely, so it never reaches the tree and its channels have no owner.
            for (int i = 0; i < siteModels.Count; i++)
            {
                UnitModel unit = siteModels[i];
                if(((CommonLib.Site)unit.BaseUnit).SystemGuid==CommonLib.DEF_VALUE.LOCAL_SYSTEM_GUID)
                {
                    List<SiteTable.ChannelNode> cs;
                    this.siteTableChannelsDictionary.TryGetValue(unit.UID, out cs); //current Site's Children
                    if (cs == null)
                    {
                        continue;
                    }
                    // Fills the channel-to-site map in parallel, and ForAll returns only when all
                    // writes are done. The sites are visited in sequence, so a channel listed
                    // under several sites maps to the last one visited.
                    cs.AsParallel().ForAll(x => cameraSiteDictionary[x.m_Uuid] = (UnitModel)unit);

                    // The default site becomes a root; every other local site is queued under its
                    // ParentUuid.
                    if (unit.UID == CommonLib.DEF_VALUE.DEFAULT_SITE_UID)
                    {
                        rootItem.Add(unit);

                    }
                    else
                    {
                        if (!treeTempDict.ContainsKey(unit.ParentUuid))
                        {
                            treeTempDict[unit.ParentUuid] = new ObservableCollection<EnhancedTreeViewItem>();
                        }

                        treeTempDict[unit.ParentUuid].Add(unit);
                    }

                }



            }

            //log s
            LogLib.LogManager.OutputDebugString(LOG_LEVEL.INFO, this, string.Format("----------------------------AssignmentSiteViewModel  [siteModels for loop end] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.DEBUG);
            LogLib.LogManager.OutputDebugString(LOG_LEVEL.INFO, this, string.Format("----------------------------AssignmentSiteViewModel  [channelModels for loop start] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.DEBUG);
            //log e
            var devices = new List<UnitModel>();
            for (int d = 0; d < channelModelsToList.Count; d++) //site에 device 붙이기                
            {
                UnitModel unitmodel = channelModelsToList[d];
                UnitModel cameraSiteModel = null;
                // Channels whose UUID has no owning site are skipped.
                if (cameraSiteDictionary.TryGetValue(unitmodel.UID, out cameraSiteModel))
                {
                    if (!treeTempDict.ContainsKey(cameraSiteModel.UID))
                    {
                        treeTempDict[cameraSiteModel.UID] = new ObservableCollection<EnhancedTreeViewItem>();
                    }

                    UnitModel deviceModel = null;

                    // 카메라 모델을 담을 device를 만든다
                    var key = cameraSiteModel.Unit.Uuid.ToString() + "_" + unitmodel.ParentUuid.ToString();
                    // One device node is made per owner site and recorder pair, using the same key
                    // format as the federation builder.
                    if (!dicDevices.TryGetValue(key, out deviceModel))
                    {
                        deviceModel = new UnitModel(m_DataCenter.GetChannel(unitmodel.ParentUuid));
                        dicDevices.Add(key, deviceModel);
                        treeTempDict[cameraSiteModel.UID].Add(deviceModel); //parent site의 임시 트리의 장치에 추가                        
                        cameraSiteModel.Children.Add(deviceModel);   //parent site의 장치에 추가
                        // Here the device's parent link is set as soon as it is created; the
                        // attach pass sets it again.
                        deviceModel.Parent = cameraSiteModel; // 장치의 부모는 사이트로 설정
                        // Devices are collected so their children are sorted once each, after all
                        // channels are placed, rather than after every channel.
                        devices.Add(deviceModel);

                    }

                    CommonLib.Site.Ordering order = new CommonLib.Site.Ordering();
                    // The ordering number is taken from the owning site's entry for this device,
                    // if one exists.
                    order = ((Site)cameraSiteModel.Unit).m_lstOrdering.FirstOrDefault(a => a.m_nDeviceID == deviceModel.UID);
                    if (order != null)
                        deviceModel.OrderingNumber = (int)order.m_nOrderingNumber;

                    deviceModel.Children.Add(unitmodel);
                    unitmodel.Parent = deviceModel;



                }
                else
                {
                    continue;
                }
            }

            foreach(UnitModel un in devices)
            {
                // Each device's channels end up ordered by CreateTime.
                un.Children = new ObservableCollection<EnhancedTreeViewItem>( un.Children.OrderBy(x => ((UnitModel)x).CreateTime));
            }


            // In the attach pass, every model in siteModels is a Site here, so no type check is
            // needed; sites without a bucket get an empty child list.
            for (int s = 0; s < siteModels.Count; s++) // site에 device, camera 붙이기
            {
                UnitModel umodel = siteModels[s];
                if (treeTempDict.ContainsKey(umodel.UID))
                {
                    umodel.Children = treeTempDict[umodel.UID];
                    foreach (UnitModel child in umodel.Children)
                    {
                        child.Parent = umodel;
                    }
                    treeTempDict.Remove(umodel.UID);
                }
                else
                {
                    umodel.Children = new ObservableCollection<EnhancedTreeViewItem>();
                }
            }




            // Each root, which is the default site when it was found, is sorted recursively by
            // ordering number and then create time.
            for (int i = 0; i < rootItem.Count; i++) // 정렬함수 호출
                SortEnhancedTree((UnitModel)rootItem[i], 1);


            //log
            LogLib.LogManager.OutputDebugString(LOG_LEVEL.INFO, this, string.Format("----------------------------AssignmentSiteViewModel  [SortUnitListAsUnitModel] [function end] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.DEBUG);
            //return result
            return rootItem;
        }


        /// <summary>
        /// Rebuilds the node's children as its sites and federation sites in their current order,
        /// followed by its devices ordered by OrderingNumber. Children of any other kind are
        /// dropped, and only this one level is reordered.
        /// </summary>
        public void DisplayOrderingTree(EnhancedTreeViewItem rootItem)
        {
            /// 두 개의 observableCollection을 Concat함수를 이용하여 Collection으로 받아옴(Site<-> TreeViewItem 간 형변환필요)
            ObservableCollection<EnhancedTreeViewItem> tempItems = new ObservableCollection<EnhancedTreeViewItem>(
                rootItem.Children.Where(x => ((UnitModel)x).Unit.ChannelType== CommonLib.CHANNEL_TYPE.SITE || ((UnitModel)x).Unit.ConfigType ==CONFIGURATION_TYPE.FEDERATION_SITE).
                Concat(rootItem.Children.Where(x => ((UnitModel)x).Unit.ChannelType == CHANNEL_TYPE.DEVICE).OrderBy(y => ((UnitModel)y).OrderingNumber)));

            rootItem.Children = tempItems;
        }

        /// <summary>
        /// Applies changed units to the existing tree without rebuilding it. linearDevices must
        /// come from an earlier SetUnits call.
        /// </summary>
        public void UpdateUnitList(IEnumerable<CommonLib.BaseObj> updatedUnits)
        {
            //객체 수정 => 사이트 아이템을 찾아서 사이트에 소속된 Unit중 있으면 갱신
            //Unit이라는 객체 존재만 안다고 가정.
            foreach (CommonLib.BaseObj unit in updatedUnits)
            {
                List<UnitModel> unitModelList = new List<UnitModel>();
                // A unit with no tree node gets an empty list, so only the Site ordering step
                // below can apply to it.
                if (this.linearDevices.ContainsKey(unit.Uuid))
                    unitModelList = this.linearDevices[unit.Uuid];


                if (unit is CommonLib.Site)
                {

                    CommonLib.Site site = ((CommonLib.Site)unit);
                    foreach (CommonLib.Site.Ordering ordering in site.m_lstOrdering)
                    {
                        // Ordering entries for devices unknown to deviceDictionary are ignored.
                        if (!deviceDictionary.ContainsKey(ordering.m_nDeviceID))
                            continue;
                        var device = deviceDictionary[ordering.m_nDeviceID];
                        // Looks up the first ordering entry for the device. With duplicate
                        // entries, such as (A,2) and (A,5), every pass sets A to 2.
                        var ordernum = site.m_lstOrdering.FirstOrDefault(a => a.m_nDeviceID == device.UID).m_nOrderingNumber;
                        device.OrderingNumber = (int)ordernum;


                    }
                }

                foreach (UnitModel unitModel in unitModelList)
                {
                    if (unitModel != null)
                    {
                        // The use-device-name option picks Name2 for recorders and cameras and
                        // Name otherwise; layouts and other units always use Name. Recorder is
                        // matched by exact type and Camera with 'is', so camera subclasses follow
                        // the option too.
                        if (App.GetUseDeviceName())
                            unitModel.Name = (unit.GetType() == typeof(Layout)) ? ((Layout)unit).Name :
                                       (unit.GetType() == typeof(Recorder)) ? ((Recorder)unit).Name2 :
                                       (unit is Camera) ? ((Camera)unit).Name2 : ((BaseUnit)unit).Name;
                        else
                            unitModel.Name = (unit.GetType() == typeof(Layout)) ? ((Layout)unit).Name :
                                       (unit.GetType() == typeof(Recorder)) ? ((Recorder)unit).Name :
                                       (unit is Camera) ? ((Camera)unit).Name : ((BaseUnit)unit).Name;

                        unitModel.UpdateTreeViewItemHeaderImageStrings();
                    }

                }
            }
        }

        public void UpdateDeviceAndCameraNameByUseDeviceNameOption()
        {
            // Every root is refreshed by CMCommUtil, so RootUnits must already be set.
            for (int i = 0; i < this.RootUnits.Count; i++)
            {
                var root = (UnitModel)this.RootUnits[i];
                CMCommUtil.RefreshDeviceAndCameraName(root);
            }
        }

        /// <summary>
        /// Ordering by UID command
        /// </summary>
        public ICommand OrderByUIDCommand
        {
            // A new RelayCommand is created on each read of this property.
            get { return new RelayCommand(OrderByUIDExecute); }
        }
        /// <summary>
        /// Ordering by Name command
        /// </summary>
        public ICommand OrderByNameCommand
        {
            get { return new RelayCommand(OrderByNameExecute); }
        }


        public void OrderByUIDExecute()
        {
            // Sorts with order type 1, by OrderingNumber and then CreateTime, starting from the
            // first root only.
            SortEnhancedTree(this.RootUnits[0], 1);
        }
        public void OrderByNameExecute()
        {
            // Sorts with order type 0, devices by Name, starting from the first root only.
            SortEnhancedTree(this.RootUnits[0], 0);
        }

        /// <summary>
        /// Recursive function for sorting the TreeView
        /// </summary>
        /// <param name="rootItem"></param>
        /// <param name="orderType"></param>
        public void SortEnhancedTree(EnhancedTreeViewItem rootItem, int orderType)
        {
            // Recursion stops at any node that is neither a Site nor a FederationSiteInfo, so
            // device and channel levels are never reordered here.
            if (((UnitModel)rootItem).Unit is Site == false && (!(((UnitModel)rootItem).Unit is CommonLib.Channels.FederationSiteInfo)))
            {
                return;
            }

            if (rootItem.Children != null)
            {


                // Each order type rebuilds the child list as sites and federation sites first,
                // then recorder devices, and drops any other child. Types 0 and 1 compare exact
                // types for the site check.
                if (orderType == 0) //name으로 정렬
                {
                    ObservableCollection<EnhancedTreeViewItem> tempItems = new ObservableCollection<EnhancedTreeViewItem>(
                    rootItem.Children.Where(x => ((UnitModel)x).Unit.GetType() == typeof(Site) || ((UnitModel)x).Unit.GetType() == typeof(FederationSiteInfo))
                        .Concat(rootItem.Children.Where(x => ((UnitModel)x).Unit is Recorder && ((UnitModel)x).Unit.ChannelType == CHANNEL_TYPE.DEVICE).OrderBy(x => ((UnitModel)x).Name)));
                    rootItem.Children = tempItems;


                }
                else if (orderType == 1)//같은 매체 내에서 장치인 경우 orderingnum 으로 정렬
                {
                    // Example: devices A (order 2, created first), B (order 1, created last) and C
                    // (order 1, created second) become C, B, A.
                    ObservableCollection<EnhancedTreeViewItem> tempItems = new ObservableCollection<EnhancedTreeViewItem>(
                    rootItem.Children.Where(x => ((UnitModel)x).Unit.GetType() == typeof(Site) || ((UnitModel)x).Unit.GetType() == typeof(FederationSiteInfo))
                    .Concat(rootItem.Children.Where(x => ((UnitModel)x).Unit is Recorder && ((UnitModel)x).Unit.ChannelType == CHANNEL_TYPE.DEVICE).OrderBy(x => ((UnitModel)x).OrderingNumber).ThenBy(y => ((UnitModel)y).CreateTime)));
                    rootItem.Children = tempItems;
                }
                else if (orderType == 2) //create time 으로 정렬
                {
                    // Type 2 sorts sites by name, then federation sites by name, then devices by
                    // CreateTime. Any other order value leaves this level as it is but still
                    // recurses.
                    ObservableCollection<EnhancedTreeViewItem> tempItems = new ObservableCollection<EnhancedTreeViewItem>(
                    rootItem.Children.Where(x => ((UnitModel)x).Unit is Site).OrderBy(y => ((UnitModel)y).Name)
                       .Concat(rootItem.Children.Where(x => ((UnitModel)x).Unit is  FederationSiteInfo).OrderBy(a => ((UnitModel)a).Name)) 
                       .Concat(rootItem.Children.Where(x => ((UnitModel)x).Unit is Recorder && ((UnitModel)x).Unit.ChannelType == CHANNEL_TYPE.DEVICE).OrderBy(x => ((UnitModel)x).CreateTime)));
                    rootItem.Children = tempItems;

                }

                // Recursion into site and federation children happens after this level's list has
                // been replaced.
                for (int i = 0; i < rootItem.Children.Count; i++)
                {
                    UnitModel child = (UnitModel)rootItem.Children[i];
                    if (child.Unit.GetType() == typeof(Site) || child.Unit.GetType() == typeof(FederationSiteInfo))
                    {
                        SortEnhancedTree(child, orderType);
                    }


                }
            }
        }

        /// <summary>
        /// Find object command
        /// </summary>
        public ICommand FindObjectCommand
        {
            get { return new RelayCommand(FindObjectExecute); }
        }

        public void FindObjectExecute()
        {
            // The hosting view model is matched by exact type, so at most one branch runs and an
            // unlisted type does nothing. baseViewModel must be non-null here.
            if (this.baseViewModel.GetType() == typeof(DeviceToSiteViewModel))
            {
                DeviceToSiteViewModel deviceToSiteViewModel = (DeviceToSiteViewModel)this.baseViewModel;
                deviceToSiteViewModel.FindSiteObjectExcute();
            }

            if (this.baseViewModel.GetType() == typeof(SiteToUserGroupViewModel))
            {

                SiteToUserGroupViewModel siteToUserGroup = (SiteToUserGroupViewModel)this.baseViewModel;
                siteToUserGroup.FindSiteObjectExcute();
            }

            


            if (this.baseViewModel.GetType() == typeof(PresetViewModel))
            {

                PresetViewModel presetViewModel = (PresetViewModel)this.baseViewModel;
                presetViewModel.FindObjectExcute();
            }

            if (this.baseViewModel.GetType() == typeof(EditLayoutViewModel))
            {

                EditLayoutViewModel editLayoutViewModel = (EditLayoutViewModel)this.baseViewModel;
                editLayoutViewModel.FindObjectExcute();
            }

            if (this.baseViewModel.GetType() == typeof(LivePanoramaManagementViewModel))
            {

                LivePanoramaManagementViewModel livePanoramaManagementViewModel = (LivePanoramaManagementViewModel)this.baseViewModel;
                livePanoramaManagementViewModel.FindObjectExcute();
            }
            if (this.baseViewModel.GetType() == typeof(GMapManagementViewModel))
            {

                GMapManagementViewModel gMapManagementViewModel = (GMapManagementViewModel)this.baseViewModel;
                gMapManagementViewModel.FindObjectExcute();
            }
        }



    }
}
