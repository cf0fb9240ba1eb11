/*
 * Builds and maintains a tree view of user groups for assignment screens. SetUnits calls
 * SortUnitListAsUnitModel, which reads user groups, site tables, units and layout tables from the
 * DataCenter singleton. For each user group it builds a tree of system, sites, devices and
 * channels, and optionally the group's layouts. It then sorts the tree and flattens it into
 * linearDevices, so UpdateUnitList can later rename every node that shows a given object. Sorting
 * commands re-run SortEnhancedTree on the existing roots. The find command is forwarded to
 * whichever owning view model baseViewModel holds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using ConfigurationManager.Infrastructure;
using ConfigurationManager.Interface;
using ConfigurationManager.Model;
using CommonLib.Channels;
using LogLib;
using CommonLib;
using Unity;
/// <summary>
/// Sort modes are passed to SortEnhancedTree as plain ints and compared against these values, so
/// the numbers must stay distinct.
/// </summary>
public enum SortMethod : int
{
    ByName = 0,
    ByUID = 1,
    ByCameraSiteFirstThenName = 2
};
namespace ConfigurationManager.ViewModel
{
    /// <summary>
    /// Keeps the tree roots, the current selection and several lookup maps that
    /// SortUnitListAsUnitModel rebuilds from scratch on every call.
    /// </summary>
    public class AssignmentUserGroupViewModel : ObservableObject
    {
        /// <summary>
        /// Told about every assignment to SelectedUnit, including the automatic first-root
        /// selection made by the RootUnits setter.
        /// </summary>
        private readonly IMessengerService messenger;
        private IDialogService dialog = null;
        /// <summary>
        /// FindObjectExcute dispatches on the exact runtime type of this field, so it must be set
        /// before FindObjectCommand runs.
        /// </summary>
        public ConfigViewModel baseViewModel;
        /// <summary>
        /// Resolved from the container when the field is initialized; it turns each Uuid from the
        /// site and layout tables into the config or unit object wrapped by a UnitModel.
        /// </summary>
        private IConfigurationMan configMan = App.GetContainer().Resolve<IConfigurationMan>();

        /// <summary>
        /// The source of the user groups, site tables, the full unit list, channels and layout
        /// tables that the tree is built from.
        /// </summary>
        private readonly CommonLib.Channels.DataCenter m_DataCenter = CommonLib.Channels.DataCenter.GetInstance();

        private Window findDialog = null;
        public Window FindDialog
        {
            get { return findDialog; }
            set { findDialog = value; }
        }

        private FindObjectViewModel findViewModel;
        /// <summary>
        /// After SetUnits this holds one top-level item per user group, ordered by name.
        /// </summary>
        private ObservableCollection<EnhancedTreeViewItem> rootUnits;
        private UnitModel selectedUnit;
        private ObservableCollection<UnitModel> selectedUnits;


        private bool showFederationInfo = false;

        /// <summary>
        /// These three maps are cleared at the start of every rebuild. Their lists come only from
        /// what is assigned through the matching public properties.
        /// </summary>
        protected Dictionary<Guid, List<UnitModel>> cameraSiteListDictionary;
        protected Dictionary<Guid, List<UnitModel>> siteUserGroupDictionary;
        protected Dictionary<Guid, List<UnitModel>> layoutUserGroupDictionary;

        /// <summary>
        /// Maps a channel Uuid to the site UnitModel that lists it as a direct child. It is cleared
        /// once per rebuild, not once per user group. Each group's pass writes its entries before
        /// it reads them, so lookups inside a pass see that group's site models.
        /// </summary>
        public ConcurrentDictionary<Guid, UnitModel> cameraSiteDictionary = new ConcurrentDictionary<Guid, UnitModel>();
        
        /// <summary>
        /// Maps an object Uuid to every tree node built for it, because one object can appear under
        /// several groups or sites. SetUnits recreates it, and UpdateUnitList reads it.
        /// </summary>
        public ConcurrentDictionary<Guid, List<UnitModel>> linearDevices;

        /// <summary>
        /// Maps a site Uuid to its direct non-site children. It is cleared at the start of each
        /// user group so that it only describes the group being built.
        /// </summary>
        public Dictionary<Guid, List<SiteTable.ChannelNode>> siteTableChannelsDictionary = new Dictionary<Guid, List<SiteTable.ChannelNode>>();

        private bool isMultiSelectTree = false;

        private bool isVisibleLayout = true;
        /// <summary>
        /// These flags raise no change notification. SortUnitListAsUnitModel reads IsVisibleLayout
        /// and IsDisableLayoutNoOwnerShip while it builds, so a change takes effect only on the
        /// next SetUnits.
        /// </summary>
        public bool IsVisibleLayout
        {
            get { return isVisibleLayout; }
            set { isVisibleLayout = value; }
        }

        private bool isDisableLayoutNoOwnerShip = false;
        public bool IsDisableLayoutNoOwnerShip
        {
            get { return isDisableLayoutNoOwnerShip; }
            set { isDisableLayoutNoOwnerShip = value; }
        }

        private bool rootItemIsUserGroup = false;
        public bool RootItemIsUserGroup
        {
            get { return rootItemIsUserGroup; }
            set { rootItemIsUserGroup = value; }
        }

        /// <summary>
        /// Creates the empty maps and the selection list so that properties and the first rebuild
        /// never see null collections. The dialog service is resolved from the application
        /// container.
        /// </summary>
        public AssignmentUserGroupViewModel(IMessengerService messenger, bool isMultiSelectTree = false, bool isVisibleLayout = true, bool isDisableLayoutNoOwnerShip = false, bool rootItemIsUserGroup = false)
        {
            cameraSiteListDictionary = new Dictionary<Guid, List<UnitModel>>();
            siteUserGroupDictionary = new Dictionary<Guid, List<UnitModel>>();
            layoutUserGroupDictionary = new Dictionary<Guid, List<UnitModel>>();
            selectedUnits = new ObservableCollection<UnitModel>();
            this.isMultiSelectTree = isMultiSelectTree;

            this.messenger = messenger;
            this.IsVisibleLayout = isVisibleLayout;
            this.IsDisableLayoutNoOwnerShip = isDisableLayoutNoOwnerShip;
            this.RootItemIsUserGroup = rootItemIsUserGroup;

            dialog = App.GetContainer().Resolve<IDialogService>();
        }

        public ObservableCollection<EnhancedTreeViewItem> RootUnits
        {
            get { return rootUnits; }
            // The value must not be null, because Count is read. When nothing is selected yet, the
            // first root is selected before the RootUnits change is raised, so the messenger hears
            // about that selection first.
            set
            {
                rootUnits = value;

                if (SelectedUnit == null && rootUnits.Count > 0)
                {
                    // The cast requires the first root item to be a UnitModel; the roots built by
                    // SortUnitListAsUnitModel are.
                    SelectedUnit = (UnitModel)rootUnits[0];
                }

                RaisePropertyChanged("RootUnits");
            }
        }

        public UnitModel SelectedUnit
        {
            get { return selectedUnit; }
            // The change is raised and the messenger is notified on every assignment, even when
            // the value is unchanged or null.
            set
            {
                selectedUnit = value;
                RaisePropertyChanged("SelectedUnit");
                messenger.AfterSelectedUnitFromAssignUserGroupTree(selectedUnit);
            }
        }

        public ObservableCollection<UnitModel> SelectedUnits
        {
            get { return selectedUnits;}
            set
            {
                selectedUnits = value;
                RaisePropertyChanged("SelectedUnits");
            }
        }

        /// <summary>
        /// This property exposes cameraSiteListDictionary, not the concurrent cameraSiteDictionary
        /// field, despite the name.
        /// </summary>
        public Dictionary<Guid, List<UnitModel>> CameraSiteDictionary
        {
            get { return cameraSiteListDictionary; }
            set
            {
                cameraSiteListDictionary = value;
                RaisePropertyChanged("CameraSiteDictionary");
            }
        }

        public Dictionary<Guid, List<UnitModel>> SiteUserGroupDictionary
        {
            get { return siteUserGroupDictionary; }
            set
            {
                siteUserGroupDictionary = value;
                RaisePropertyChanged("SiteUserGroupDictionary");
            }
        }


        /// <summary>
        /// This is stored only and raises no change notification.
        /// </summary>
        public bool ShowfederationInfo
        {
            get { return showFederationInfo; }
            set { this.showFederationInfo = value; }
        }



        public Dictionary<Guid, List<UnitModel>> LayoutUserGroupDictionary
        {
            get { return layoutUserGroupDictionary; }
            set
            {
                layoutUserGroupDictionary = value;
                RaisePropertyChanged("LayoutUserGroupDictionary");
            }
        }

        public bool IsMultiSelectTree
        {
            get
            {
                return isMultiSelectTree;
            }
            set
            {
                isMultiSelectTree = value;
                RaisePropertyChanged("IsMultiSelectTree");
            }
        }

        /// <summary>
        /// 매개 변수로 받은 구분 ID(계층, 사용자그룹)에 레이아웃이 속하는지 검사하여 true or false를 리턴한다.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="layoutID"></param>
        /// <returns>속하면 true, 속하지 않으면 false</returns>
        public bool IsUserGroupContainsLayout(Guid groupID, Guid layoutID)
        {
            // The map is keyed by layout, and its value lists the groups holding that layout. The
            // group is found by a linear scan of UIDs. For example, layout L mapped to groups [G1,
            // G2] returns true for G2 and false for G3. An unknown layout returns false.
            if (LayoutUserGroupDictionary.ContainsKey(layoutID))
            {
                foreach (UnitModel unitModel in LayoutUserGroupDictionary[layoutID])
                {
                    if (unitModel.UID == groupID)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 사용자가 변경할만한 Config 객체들을 TreeView에 세팅하기 위해 계층 구조를 만들며 순서를 정렬한다.
        /// </summary>
        /// <param name="units"></param>
        /// <returns></returns>
        public void SetUnits(IEnumerable<BaseObj> units)
        {
            // A new map is created before the rebuild because the flattening call fills it through
            // ref. UpdateUnitList relies on the result. Assigning RootUnits also raises its change
            // and may select the first root.
            this.linearDevices = new ConcurrentDictionary<Guid, List<UnitModel>>();
            // The tree is assembled from the DataCenter lists, and SortUnitListAsUnitModel does
            // not read the units argument.
            this.RootUnits = SortUnitListAsUnitModel(units);
            CMCommUtil.GetLinearUnitModelsFromRootUnitModels(this.RootUnits, ref this.linearDevices);
        }

        /// <summary>
        /// 사용자가 변경할만한 Config/Unit 객체들을 TreeView에 세팅하기 위해 계층 구조를 만들며 순서를 정렬한다.
        /// ※ Config : 사이트, 사용자그룹, 레이아웃(소속된 채널 목록 포함)
        /// ※ Unit : 시스템, 장치, 채널
        /// </summary>
        /// <param name="units"></param>
        /// <returns></returns>
        public ObservableCollection<EnhancedTreeViewItem> SortUnitListAsUnitModel(IEnumerable<BaseObj> units)
        {
            // Timing log lines mark the start and end of each phase under the CALCTIME_DEBUG
            // sub-type.
            LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("----------------------------AssignmentUserGroupViewModel  [SortUnitListAsUnitModel] [function start] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.CALCTIME_DEBUG);

            ObservableCollection<EnhancedTreeViewItem> unitList = new ObservableCollection<EnhancedTreeViewItem>();

            Dictionary<Guid, Guid> layoutParentSitesDictionary = new Dictionary<Guid, Guid>();

            // All shared maps are reset so that entries from an earlier rebuild cannot leak into
            // this one.
            cameraSiteListDictionary.Clear();
            siteUserGroupDictionary.Clear();
            layoutUserGroupDictionary.Clear();
            cameraSiteDictionary.Clear();


            // Collects the group root nodes for the later layout pass. Add throws if two user
            // groups share a Uuid.
            Dictionary<Guid, UnitModel> userGroupDictionary = new Dictionary<Guid, UnitModel>(); // 사용자그룹 목록

            List<UserGroup> userGroups = this.m_DataCenter.GetConfigList(CONFIGURATION_TYPE.USERGROUP).Cast<UserGroup>().ToList(); // 사용자그룹 목록 구하기

            foreach (CommonLib.Channels.UserGroup userGroup in userGroups)   // CommonLib.Channels.UserGroup
            {
                ObservableCollection<EnhancedTreeViewItem> siteUnits = new ObservableCollection<EnhancedTreeViewItem>();
                
                // Only the current group's sites are kept, because the lookups below read this map
                // by site UID within the same pass.
                siteTableChannelsDictionary.Clear();
                UnitModel rootUserGroupUnit = new UnitModel(configMan.GetConfigWithUID(userGroup.Uuid));

                userGroupDictionary.Add(userGroup.Uuid, rootUserGroupUnit);                     // 사용자그룹 목록에 사용자 그룹 추가
                // The group root is added to the result before any site checks. A group with no
                // default site or no children still appears as a top-level item, holding only what
                // is attached before the continue.
                unitList.Add(rootUserGroupUnit as EnhancedTreeViewItem);                     // 사용자그룹 목록을 TreeView에 표시될 unitList에 추가


                #region 사용자그룹 > 상위 사이트 절에 대한 계층 목록 구하기
                // 사용자그룹 > 상위 사이트 절에 대한 계층 만들기
                SiteTable siteTable = this.m_DataCenter.GetSiteTable(userGroup.Uuid);           // 사용자그룹 내 계층 구하기

                // The default site has a fixed UID, and every group's hierarchy hangs from it.
                SiteTable.ChannelNode rootSite = siteTable.GetNode(DEF_VALUE.DEFAULT_SITE_UID);       // 사용자 그룹 내 계층에서 상위 사이트 불러오기(상위 사이트는 고정 GUID)
                if (rootSite == null)   // null인 경우는 생길 수 없지만 방어 코드 작성.
                {
                    continue;
                }

                // The descendants of the default site are used later to pick out the channel
                // nodes. An empty result skips the rest of this group, including its units.
                List<SiteTable.ChannelNode> allChildrenNodesOfDefaultSite = CMCommUtil.GetAllChildrenFromASite(rootSite);   // 하위 사이트 목록 가져온다

                if (allChildrenNodesOfDefaultSite == null || allChildrenNodesOfDefaultSite.Count == 0)
                {
                    continue;
                }

                List<SiteTable.ChannelNode> allChildrenNodeSitesOfDefaultSite = new List<SiteTable.ChannelNode>();
                // This takes every SITE node in the whole table, not only the descendants found
                // above.
                allChildrenNodeSitesOfDefaultSite = siteTable.List.Where(x => x.m_nChannelType == CHANNEL_TYPE.SITE) // x가 사이트인 항목만 모으고
                                                 .ToList();

                foreach (SiteTable.ChannelNode cn in allChildrenNodeSitesOfDefaultSite)
                {
                    // Each site keeps only its direct children that are not sites. For the same
                    // site UID, the first list stored is kept.
                    List<SiteTable.ChannelNode> channelsOfASite = cn.m_lstChild.Where(x => x.m_nChannelType != CHANNEL_TYPE.SITE)
                                                        .ToList();
                    if (channelsOfASite != null && siteTableChannelsDictionary.ContainsKey(cn.m_Uuid) == false)
                        siteTableChannelsDictionary[cn.m_Uuid] = channelsOfASite;
                }
                #endregion

                #region UnitList를 만들기 위한 준비 작업: DB의 UnitTable에서 서버, 장치의 정보를 불러와 목록 만들기
                // 실제 CommonLib.Channel.Unit 객체에서 필요한 정보만 발췌하여 UnitModle.Unit 객체에 담는다
                // 프로퍼티만 바인딩되며 실제 Unit 객체는 사라진다.
                List<UnitModel> unitModelList = m_DataCenter.GetConfigList(CONFIGURATION_TYPE.UNIT).Select(e => new UnitModel(e)).ToList();

                // UnitID를 키로 획득한 실제 Unit 객체(ID와 ParentID, isOnline, Type, Name 등 다수 값들을 가짐)를 만든 UnitModel.Unit 객체를 mapping
                Dictionary<Guid, UnitModel> unitModelDictionary = new Dictionary<Guid, UnitModel>();
                // Unit models are created fresh for each user group, so every group's subtree
                // holds its own node objects. Parents are found by a nested scan, which is
                // quadratic: 500 units cost about 250,000 comparisons.
                foreach (UnitModel unitModel in unitModelList)
                {
                    // Add throws if the unit list holds a duplicate Uuid. That uniqueness also
                    // means each unit can match at most one parent below.
                    unitModelDictionary.Add(unitModel.Unit.Uuid, unitModel);

                    // 로컬 시스템(서버)의 경우
                    if (unitModel.Unit.Uuid == DEF_VALUE.LOCAL_SYSTEM_GUID)
                    {
                        // The local system is hung directly under the group root, and every other
                        // unit chains down from it through ParentUuid.
                        unitModel.Parent = rootUserGroupUnit;  // 로컬 서버는 사용자그룹 최상위에 부착하기 위해
                        rootUserGroupUnit.Children.Add(unitModel);      // 트리의 루트가 되는 사용자그룹의 하위로 해당 시스템(서버)추가
                    }
                    else
                    {
                        // 부모가 서버일 수도 있지만 장치일 수도 있다.
                        foreach (UnitModel umodel in unitModelList)
                        {
                            // 트리의 Unit의 부모Uuid와 실제 부모의 ID가 같으면
                            if (unitModel.ParentUuid == umodel.Unit.Uuid)
                            {
                                // A unit whose ParentUuid matches no unit Uuid is never attached,
                                // so it does not appear in this group's tree.
                                unitModel.Parent = umodel;  // ★트리 표시 순서를 정하려면 부모-자식의 관계가 좀 더 명확히 지정되어야 한다.
                                umodel.Children.Add(unitModel);
                            }
                        }
                    }
                }

                // 전체 서버 및 장치 목록이 들어있는 unitModelDictionary는 서버 및 장치를 관리하는 트리의 state들을 쉽게 판별하기 위해
                // TreeView의 visibility가 false인 상태에서도 사이트 아닌 매칭을 위해 사용한다.
                List<SiteTable.ChannelNode> nodes = allChildrenNodeSitesOfDefaultSite;
                // One model is made per site node, keyed by UID. ToDictionary throws if two site
                // nodes share a UID.
                Dictionary<Guid, UnitModel> siteUnitsDictionary = nodes.Select(e => new UnitModel(configMan.GetUnitWithUID(e.m_Uuid)))   // 사용자그룹에서 활동 가능한 사이트 목록(UnitModel) 만들고 
                                    .ToDictionary(x => x.UID, x => x);   // Dictionary<Guid, UnitModel> 형식으로 변환.

                #endregion

                #region 사용자그룹의 각 사이트 절에 대한 목록 구하기 : 상위 사이트 절의 정렬 완료
                // ★② DB의 CMS UnitTable(사이트 정보 관리 DB Master Table)로부터 GUID에 매칭되는 실제 Site 객체를 가진 UnitModel 객체를 가져온다.
                LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("----------------------------AssignmentUserGroupViewModel  [AssignChannelsOfASite for loop start] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.CALCTIME_DEBUG);

                // Hooks each site into the tree and records which site owns each of its channels.
                foreach (CommonLib.Channels.SiteTable.ChannelNode childSiteOfDefaultNode in nodes)
                {
                    /* siteTable.config에서 가져오는 정보는 실제 db에 attach되어 db연동 여부에 따라 정보 획득 가능/불가능
                     * Unit Query object로 해당 정보를 직접 가공하는 루틴 절차를 만들어야 한다. 
                     * 즉 Unit 클래스 객체의 생성을 가져와서 필요한 정보를 뽑아내서 ConfigurationManager의 UnitModel 클래스로 바꾼다.  
                    /* Site에서 site에 대한 정보를 갖는 것은 우선, UnitModel.Unit(CommonLib.Channels.Unit) 객체이다. */

                    CommonLib.Site configNode = configMan.GetUnitWithUID(childSiteOfDefaultNode.m_Uuid) as CommonLib.Site;
                    // The site node came from the same list the dictionary was built from, so this
                    // lookup is present.
                    UnitModel smodel = siteUnitsDictionary[childSiteOfDefaultNode.m_Uuid];      // 트리에서 표시될 사이트 객체

                    #region 사이트 하위에 자식 노드들을 Assign 하는 기능
                    // The indexer requires an entry for this site UID, and the loop over the site
                    // table above adds one for every SITE node.
                    List<SiteTable.ChannelNode> channelsOfASite = siteTableChannelsDictionary[smodel.UID];

                    if (channelsOfASite == null)    // null인 경우는 생길 수 없지만 방어
                        continue;

                    // ★④ 사용자그룹의 관리 범위에 들어오는 사이트들의 하위 절에 포함된 채널들을 사이트 UnitModel 객체에 매핑
                    foreach (SiteTable.ChannelNode childOfSiteNode in channelsOfASite)       // 사이트의 하위 절 노드들 중
                    {
                        // Each channel is mapped to its site's model, and a later site listing the
                        // same channel overwrites the entry. The device-grouping loop below reads
                        // these entries.
                        cameraSiteDictionary[childOfSiteNode.m_Uuid] = smodel;
                    }
                    
                    // A top site hangs under the system unit named by its SystemGuid. Any other
                    // site hangs under its parent site.
                    if (configNode.IsTopSite == true)
                    {
                        // 사이트의 상위계층(사이트가 속한 시스템)에 부착
                        // UnitModel.Unit.Name 이 이름을 표시하는데 쓰인다.

                        // ※구조체를 사용하므로 GUID 타입 변수는 null을 가질 수 없다.
                        UnitModel lsmodel = null;
                        // When no unit has that SystemGuid, the site stays unattached and does not
                        // show.
                        if (unitModelDictionary.TryGetValue(((CommonLib.Site)smodel.Unit).SystemGuid, out lsmodel))
                        {
                            lsmodel.Children.Add(smodel);   // 시스템의 자식노드로 사이트 등록
                            smodel.Parent = lsmodel;    // ★트리 표시 순서를 정하려면 UnitModel.Parent에도 부모-자식의 관계가 좀 더 명확히 지정되어야 한다.
                        }
                    }
                    else
                    {
                        UnitModel pmodel = null;
                        // When the parent site is not among this group's sites, the site stays
                        // unattached and its subtree is not shown.
                        if (siteUnitsDictionary.TryGetValue(smodel.ParentUuid, out pmodel)) // 분기 할 사이트
                        {
                            pmodel.Children.Add(smodel);     // 부모 사이트 노드의 자식 → 사이트(m_Uuid)
                            smodel.Parent = pmodel;
                        }
                    }
                    #endregion
                }
                LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("----------------------------AssignmentUserGroupViewModel  [AssignChannelsOfASite for loop end] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.CALCTIME_DEBUG);

                // ★⑤ 각 사용자 그룹 객체의 Children에 사이트 객체 부착
                foreach (EnhancedTreeViewItem childOfSite in siteUnits)
                {
                    childOfSite.Parent = rootUserGroupUnit;  // ★트리 표시 순서를 정하려면 EnhancedTreeViewItem.Parent에도 부모-자식의 관계가 좀 더 명확히 지정되어야 한다.
                    rootUserGroupUnit.AddChild((UnitModel)childOfSite); // 사용자그룹(m_Uuid)에 사이트(m_Uuid) 부착
                }
                #endregion

                #region 사이트 하위의 채널들을 장치 단위로 묶어 사이트에 부착
                // 사이트 객체(CommonLib.Site)의 m_lstOrdering 리스트에서 장치 UID(m_nDeviceID)와 매칭되는 항목의 순서 번호(m_nOrderingNumber)를 가져와 장치에 설정한다.
                // 장치 하위의 채널은 CreateTime 순으로 정렬된다.

                List<SiteTable.ChannelNode> channelsNodes = allChildrenNodesOfDefaultSite.Where(e => e.m_nChannelType != CHANNEL_TYPE.SITE).ToList();
                // The key is "siteUuid_deviceUuid", so one device node is made per site and device
                // pair. A device whose channel C1 sits in site S1 and whose channel C2 sits in S2
                // gets two nodes, S1_D and S2_D, one under each site.
                Dictionary<string, UnitModel> camerasitetoSiteModelDictionary = new Dictionary<string, UnitModel>();

                LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("----------------------------AssignmentUserGroupViewModel  [channelsNodes for loop start] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.CALCTIME_DEBUG);

                // Channels are grouped under device nodes that are created on demand beneath the
                // site owning each channel.
                foreach (SiteTable.ChannelNode childSiteNode in channelsNodes)
                {
                    // A new model is made for each channel node; nothing here reuses the unit
                    // models built earlier.
                    UnitModel channelModel = new UnitModel(configMan.GetUnitWithUID(childSiteNode.m_Uuid));

                    UnitModel siteModel = null;

                    // cameraSiteDictionary은 key가 채널 Guid, value가 사이트 UnitModel이다.
                    if (cameraSiteDictionary.TryGetValue(channelModel.UID, out siteModel))
                    {
                        #region 장치포인터 없으면 장치 생성
                        UnitModel deviceModel = null;

                        Guid deviceGuid = Guid.Empty;

                        string mapKey = siteModel.Unit.Uuid.ToString() + "_" + channelModel.ParentUuid.ToString(); // siteGUID _ deviceGuid

                        // The first channel for a site and device pair creates the device node
                        // from the DataCenter channel and hangs it under the site. Later channels
                        // for that pair reuse it.
                        if (camerasitetoSiteModelDictionary.TryGetValue(mapKey, out deviceModel) == false) // device ptr 없음.
                        {
                            deviceModel = new UnitModel(m_DataCenter.GetChannel(channelModel.ParentUuid));
                            camerasitetoSiteModelDictionary.Add(mapKey, deviceModel);

                            siteModel.Children.Add(deviceModel);
                            deviceModel.Parent = siteModel;
                        }

                        CommonLib.Site.Ordering orderModel = new CommonLib.Site.Ordering();
                        // The device's position comes from the site's ordering list. It is matched
                        // by device UID and is used later by the ByUID and
                        // ByCameraSiteFirstThenName sorts.
                        orderModel = ((CommonLib.Site)siteModel.Unit).m_lstOrdering.FirstOrDefault(x => x.m_nDeviceID == deviceModel.UID);

                        // With no matching ordering entry, OrderingNumber keeps whatever value the
                        // device model already has.
                        if (orderModel != null)
                            deviceModel.OrderingNumber = (int)orderModel.m_nOrderingNumber;

                        deviceModel.Children.Add(channelModel);
                        channelModel.Parent = deviceModel;

                        // The children are re-sorted by CreateTime after every insertion.
                        // Replacing the collection here means anything holding the old Children
                        // collection no longer sees updates.
                        deviceModel.Children = new ObservableCollection<EnhancedTreeViewItem>(deviceModel.Children.OrderBy(x => (x as UnitModel).CreateTime));
                        #endregion
                        
                    }
                    else
                    {
                        // A channel is skipped and logged when no site of this group lists it as a
                        // direct child.
                        LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("[SortUnitListAsUnitModel] [could not find Channel{0} 's parent Site ] : TIME({1})", channelModel.UID, DateTime.Now), SUB_LOG_TYPE.CALCTIME_DEBUG);
                    }
                }
                LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("----------------------------AssignmentUserGroupViewModel  [channelsNodes for loop end] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.CALCTIME_DEBUG);

                #endregion
            }

            // Layouts are added only when IsVisibleLayout is set. Each group's layouts are
            // attached to the same root nodes built above.
            if (IsVisibleLayout == true)
            {
                foreach (UnitModel userGroupModel in userGroupDictionary.Values) // 각 사용자 그룹 순회
                {
                    UnitModel rootUserGroupUnit = userGroupModel;

                    List<BaseObj> layoutsAttachedByChannels = new List<BaseObj>();

                    // 사용자그룹 단위로 접근하여 레이아웃 목록 가져오기(각 사용자그룹마다 레이아웃 목록을 가져온다)
                    LayoutTable layoutTable = m_DataCenter.GetLayoutList(rootUserGroupUnit.UID);

                    // A group with no layout table keeps only its site and unit subtree.
                    if (layoutTable == null)
                    {
                        continue;
                    }

                    Dictionary<Guid, UnitModel> layoutUnitModelsByUIDDictionary = new Dictionary<Guid, UnitModel>();
                    Dictionary<Guid, Guid> parentLayoutsDictionary = new Dictionary<Guid, Guid>();

                    // First pass: build every layout model and record its parent before linking,
                    // so a child can be attached even if it appears before its parent in the
                    // table. Add throws on a duplicate layout Uuid. A layout not found in config
                    // is left out, and its children are then dropped as well.
                    foreach (LayoutTable.LayoutNode node in layoutTable.List)
                    {
                        LayoutTable.LayoutNode lNode = node;

                        CommonLib.Channels.Layout layout = configMan.GetConfigWithUID(lNode.m_Uuid) as CommonLib.Channels.Layout;
                        if (layout == null)
                        {
                            LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("[SortUnitListAsUnitModel_IsVisibleLayout] [could not find Layout{0} 's parent Site ] : TIME({1})", lNode.m_Uuid, DateTime.Now), SUB_LOG_TYPE.CALCTIME_DEBUG);
                            continue;
                        }

                        UnitModel model = new UnitModel(layout as BaseConfig);
                        layoutUnitModelsByUIDDictionary.Add(lNode.m_Uuid, model);
                        parentLayoutsDictionary.Add(lNode.m_Uuid, lNode.m_parentUuid);
                    }

                    // userGroup에 속한 layout을 userGroup에 저장
                    foreach (LayoutTable.LayoutNode node in layoutTable.List)
                    {
                        // Second pass: link each built layout to the group root or to its parent
                        // layout.
                        LayoutTable.LayoutNode lNode = node;

                        UnitModel model = null;
                        layoutUnitModelsByUIDDictionary.TryGetValue(lNode.m_Uuid, out model);
                        if (model != null)
                        { 
                            if (IsDisableLayoutNoOwnerShip == true)
                            {
                                // Layouts owned by another user group are still shown but are
                                // disabled. The ownership check compares the layout's m_nOwnerShip
                                // with the login user group's Uuid.
                                Guid loginUseUuid = App.GetContainer().Resolve<IConfigurationMan>().GetLoginUserGroup().Uuid;
                                CommonLib.Channels.Layout findLayout = (CommonLib.Channels.Layout)App.GetContainer().Resolve<IConfigurationMan>().GetConfigWithUID(model.UID);
                                // When the config lookup fails, continue skips this layout
                                // entirely, so it is not attached anywhere.
                                if (findLayout == null)
                                    continue;

                                if (loginUseUuid != findLayout.m_nOwnerShip)
                                    model.IsEnabled = false;
                            }

                            // DEFAULT_MGMT_UID as the parent marks a top-level layout, which hangs
                            // directly under the user group.
                            if (lNode.m_parentUuid == DEF_VALUE.DEFAULT_MGMT_UID)
                            {
                                model.Parent = rootUserGroupUnit;
                                rootUserGroupUnit.Children.Add(model);
                            }
                            else
                            {
                                Guid outUuid = Guid.Empty;
                                // The parent comes from the map filled in the first pass. If that
                                // parent layout was not built, model2 stays null and this layout
                                // is not shown.
                                parentLayoutsDictionary.TryGetValue(lNode.m_Uuid, out outUuid);
                                
                                UnitModel model2 = null;
                                layoutUnitModelsByUIDDictionary.TryGetValue(outUuid, out model2);
                                if (model2 != null)
                                {
                                    model2.Children.Add(model);
                                    model.Parent = model2;

                                    // Children of a layout in VIDEOWALL screen mode are flagged as
                                    // emphasized.
                                    if (((CommonLib.Channels.Layout)model2.Unit).m_nScreenMode == CommonLib.SCREEN_MODE.VIDEOWALL)
                                        model.IsEmphasized = true;
                                }
                            }
                        }
                    }
                }
            }

            #region 소트함수 호출
            // The group roots are ordered by name, and each subtree is then sorted with the
            // default mode: groups and sites by name, MAREC recorders by ordering, then layouts.
            unitList = new ObservableCollection<EnhancedTreeViewItem>(unitList.OrderBy(x => (x as UnitModel).Name));
            foreach (EnhancedTreeViewItem root in unitList)
                SortEnhancedTree(root, (int)SortMethod.ByCameraSiteFirstThenName);

            #endregion

            LogManager.OutputDebugString(LOG_LEVEL.DEBUG, this, string.Format("----------------------------AssignmentUserGroupViewModel  [SortUnitListAsUnitModel] [function end] : TIME({0})", DateTime.Now), SUB_LOG_TYPE.CALCTIME_DEBUG);

            return unitList;
        }
        /// <summary>
        /// 매개변수로 받은 Config 객체들에 대한 이름을 UnitList에 갱신한다.
        /// </summary>
        /// <param name="updatedUnits"></param>
        public void UpdateUnitList(IEnumerable<CommonLib.BaseObj> updatedUnits)
        {
            // Renames every tree node that shows one of the given objects. linearDevices must
            // already be filled by SetUnits, because it is read without a null check. An object
            // with no nodes is skipped.
            foreach (BaseObj node in updatedUnits)
            {
                List<UnitModel> linearModels = new List<UnitModel>();

                if (this.linearDevices.ContainsKey(node.Uuid))
                    linearModels = this.linearDevices[node.Uuid];

                foreach (UnitModel item in linearModels)
                {
                    if (item != null)
                    {
                        // With the device-name option on, recorders and cameras show Name2 and
                        // everything else shows Name. Recorder and Layout match exact types only,
                        // while Camera also matches subclasses. Any other object must be a
                        // BaseUnit or the cast throws.
                        if(App.GetUseDeviceName())
                            item.Name = node.GetType() == typeof(Layout) ? ((Layout)node).Name
                                    : node.GetType() == typeof(Recorder) ? ((Recorder)node).Name2 
                                    : node is Camera ? ((Camera)node).Name2
                                    : ((BaseUnit)node).Name;
                        else
                            item.Name = node.GetType() == typeof(Layout) ? ((Layout)node).Name 
                                    : node.GetType() == typeof(Recorder) ? ((Recorder)node).Name 
                                    : node is Camera ? ((Camera)node).Name
                                    : ((BaseUnit)node).Name;

                        // The header images are refreshed after the name change so the displayed
                        // header matches the new state.
                        item.UpdateTreeViewItemHeaderImageStrings();
                    }
                }
            }
        }

        public void UpdateDeviceAndCameraNameByUseDeviceNameOption()
        {
            // Each root is handed to the shared helper, which re-reads device and camera names
            // down its subtree. rootUnits must already be set.
            for (int i = 0; i < rootUnits.Count; i++)
            {
                UnitModel rootUnit = (UnitModel)rootUnits[i];
                CMCommUtil.RefreshDeviceAndCameraName(rootUnit);
            }
        }

        public void FindObjectExcute()
        {
            // Types are compared exactly, so a subclass of these view models matches nothing and
            // the call does nothing.
            if (baseViewModel.GetType() == typeof(DeviceToSiteViewModel))
            {
                ((DeviceToSiteViewModel)baseViewModel).FindObjectExcute();
            }
            else if (baseViewModel.GetType() == typeof(SiteToUserGroupViewModel))
            {
                ((SiteToUserGroupViewModel)baseViewModel).FindUserGroupObjectExcute();
            }
            else if(baseViewModel.GetType() == typeof(LayoutToUserGroupViewModel))
            {
                ((LayoutToUserGroupViewModel)baseViewModel).FindUserGroupObjectExcute();
            }
        }

        /// <summary>
        /// 현재 계층구조의 트리뷰 아이템을 UID 순으로 정렬한다.
        /// </summary>
        public void OrderByUIDExecute()
        {
            // Each root is re-sorted with the ByUID mode. Despite its name, that mode orders
            // groups and sites by name, MAREC recorders by OrderingNumber then CreateTime, and
            // layouts by name.
            for (int i = 0; i < RootUnits.Count();  i++)
                SortEnhancedTree(RootUnits[i], (int)SortMethod.ByUID);

        }

        /// <summary>
        /// 현재 계층구조의 트리뷰 아이템을 이름 순으로 정렬한다.
        /// </summary>
        public void OrderByNameExecute()
        {
            // Each root is re-sorted with the ByName mode, which orders sites and groups by name,
            // then recorders and layouts by name.
            for (int i = 0; i < RootUnits.Count(); i++)
                SortEnhancedTree(RootUnits[i], (int)SortMethod.ByName);
        }

        /// <summary>
        /// Only items whose Unit is a Site, FederationSiteInfo or UserGroup are sorted. Their
        /// Children collection is rebuilt from filtered groups joined in a fixed order, so any
        /// child that fits none of the filters for the chosen mode is left out. Every item must be
        /// a UnitModel, because the casts are not checked before dereferencing.
        /// </summary>
        private void SortEnhancedTree(EnhancedTreeViewItem rootItem, int orderType)
        {
            // 사이트, fii, 사용자그룹이 아니면 무시
            if ((rootItem as UnitModel).Unit as CommonLib.Site == null                                                  // 사이트가 아니고
                && (rootItem as UnitModel).Unit as CommonLib.Channels.FederationSiteInfo == null                        // fii가 아니고
                && (rootItem as UnitModel).Unit as CommonLib.Channels.UserGroup == null)                               // 사용자그룹 아니면 무시
            { }
            else
            {
                if (rootItem.Children != null)
                {
                    if (orderType == (int)SortMethod.ByName)         // Sort Type에 따라 오름차순 정렬 처리.
                    {
                        // In ByName order, the site-like children come first by name, followed by
                        // recorders and layouts together by name. For example, children {Layout
                        // "A", Site "Z", Recorder "B"} become Z, A, B.
                        rootItem.Children = new ObservableCollection<EnhancedTreeViewItem>(
                            rootItem.Children.Where(x => (x as UnitModel).Unit as CommonLib.Channels.UserGroup != null
                                || (x as UnitModel).Unit as CommonLib.Site != null
                                || (x as UnitModel).Unit as CommonLib.Channels.FederationSiteInfo != null)
                                .OrderBy(y => (y as UnitModel).Name).Concat(       // 1. 사용자그룹, 사이트, FederationSite 이름순 정렬
                            rootItem.Children.Where(x => (x as UnitModel).Unit as CommonLib.Channels.Recorder != null
                                || (x as UnitModel).Unit as CommonLib.Channels.Layout != null)  // 2. 레코더, 레이아웃 이름순 정렬
                                .OrderBy(x => (x as UnitModel).Name)));
                    }
                    else if (orderType == (int)SortMethod.ByUID)     // Sort Type에 따라 오름차순 정렬 처리.
                    {
                        // In ByUID order, only recorders whose ChannelType is CHANNEL_MAREC are
                        // kept, and they are ordered by OrderingNumber and then by CreateTime.
                        // Layouts follow by name.
                        rootItem.Children = new ObservableCollection<EnhancedTreeViewItem>(
                            rootItem.Children.Where(x => (x as UnitModel).Unit as CommonLib.Channels.UserGroup != null
                                || (x as UnitModel).Unit as CommonLib.Site != null
                                || (x as UnitModel).Unit as CommonLib.Channels.FederationSiteInfo != null)
                                .OrderBy(y => (y as UnitModel).Name).Concat(
                            rootItem.Children.Where(x => (x as UnitModel).Unit as CommonLib.Channels.Recorder != null
                                && ((int)((x as UnitModel).Unit as CommonLib.Channels.Recorder).ChannelType == (int)CHANNEL_TYPE.CHANNEL_MAREC))
                                .OrderBy(x => (x as UnitModel).OrderingNumber).ThenBy(y => (y as UnitModel).CreateTime)).Concat(
                            rootItem.Children.Where(x => (x as UnitModel).Unit as CommonLib.Channels.Layout != null)
                                .OrderBy(y => (y as UnitModel).Name)));
                    }
                    else if (orderType == (int)SortMethod.ByCameraSiteFirstThenName)     // Sort Type에 따라 오름차순 정렬 처리.
                    {
                        // The groups are the same as in ByUID. For example, {Layout "A", Site "Z",
                        // Recorder order 2, Recorder order 1} becomes Site Z, Recorder 1, Recorder
                        // 2, Layout A.
                        rootItem.Children = new ObservableCollection<EnhancedTreeViewItem>(

                        // (1) 사용자그룹, 사이트, FederationSiteInfo 객체는 이름으로 정렬
                            rootItem.Children.Where(x => (x as UnitModel).Unit as CommonLib.Channels.UserGroup != null
                                || (x as UnitModel).Unit as CommonLib.Site != null
                                || (x as UnitModel).Unit as CommonLib.Channels.FederationSiteInfo != null)
                                .OrderBy(y => (y as UnitModel).Name).Concat(
                                    // (2) CHANNEL_MAREC 타입의 레코더는 OrderingNumber, CreateTime 순으로 정렬
                            rootItem.Children.Where(x => (x as UnitModel).Unit as CommonLib.Channels.Recorder != null
                                && ((int)((x as UnitModel).Unit as CommonLib.Channels.Recorder).ChannelType == (int)CHANNEL_TYPE.CHANNEL_MAREC))
                                    .OrderBy(x => (x as UnitModel).OrderingNumber).ThenBy(y => (y as UnitModel).CreateTime).Concat(
                                        // (3) 레이아웃은 이름으로 정렬
                                        rootItem.Children.Where(x => (x as UnitModel).Unit as CommonLib.Channels.Layout != null)
                                    .OrderBy(y => (y as UnitModel).Name))));

                        // One level deeper, recorder children are ordered by CreateTime and layout
                        // children by name. Each of those Children collections is replaced, not
                        // sorted in place.
                        ObservableCollection<EnhancedTreeViewItem> newChilds = rootItem.Children;

                        // 레코더의 하위는 CreateTime 순, 레이아웃의 하위는 이름 순으로 정렬
                        foreach (EnhancedTreeViewItem child in newChilds)
                        {

                            if ((child as UnitModel).Unit as CommonLib.Channels.Recorder != null)
                            {
                                child.Children = new ObservableCollection<EnhancedTreeViewItem>(child.Children.OrderBy(x => (x as UnitModel).CreateTime));
                            }
                            else if ((child as UnitModel).Unit as CommonLib.Channels.Layout != null)
                            {
                                child.Children = new ObservableCollection<EnhancedTreeViewItem>(child.Children.OrderBy(x => (x as UnitModel).Name));
                            }
                        }
                    }

                    // The sort then recurses into the group, site, federation and layout children
                    // of the rebuilt collection, using the same mode.
                    for (int i = 0; i < rootItem.Children.Count; i++)
                    {
                        EnhancedTreeViewItem item = rootItem.Children[i];

                        if ((item as UnitModel).Unit as CommonLib.Channels.UserGroup != null || (item as UnitModel).Unit as CommonLib.Site != null
                            || (item as UnitModel).Unit as CommonLib.Channels.FederationSiteInfo != null || (item as UnitModel).Unit as CommonLib.Channels.Layout != null)
                        {
                            SortEnhancedTree(item, orderType);
                        }
                    }
                }
            }
        }
        #region Property - RelayCommand

        /// <summary>
        /// Each read of these command properties returns a new RelayCommand, so bindings that
        /// re-read one get a fresh instance.
        /// </summary>
        public ICommand OrderByUIDCommand
        {
            get
            {
                return new RelayCommand(OrderByUIDExecute);
            }
        }

        public ICommand OrderByNameCommand
        {
            get
            {
                return new RelayCommand(OrderByNameExecute);
            }
        }

        public ICommand FindObjectCommand
        {
            get
            {
                return new RelayCommand(FindObjectExcute);
            }
        }


        #endregion
    }
}
