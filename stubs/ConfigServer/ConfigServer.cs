// Stand-in of the management server the configuration tool talks to; that server is not in
// this repository, and its request kinds (unit edits, site tables, tool options) are not the
// gateway's. It keeps the registered units and configuration records, answers the tool's
// requests in process and tells every connected tool of units added, deleted and updated (of
// an edit's units before it answers the edit). Objects cross it as copies and replies come on its
// own thread, in order, as they would over a wire (the tool hands them to its pages on its UI
// thread). The units and records it starts with are read from a data file (Load).
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using CommonLib;
using CommonLib.Channels;

namespace ConfigServer
{
    public class ConfigServer
    {
        private readonly DataCenter m_Store = new DataCenter();
        private readonly BlockingCollection<RequestObj> m_Outbox = new BlockingCollection<RequestObj>();

        public ConfigServer()
        {
            new Thread(() =>
            {
                foreach (RequestObj res in m_Outbox.GetConsumingEnumerable())
                    OnResponse?.Invoke(res);
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Replies to requests and the notices of changed units (ADD_OBJECT, DELETE_OBJECT,
        /// UPDATE_OBJECT with the units), to every connected tool.
        /// </summary>
        public event Action<RequestObj> OnResponse;

        /// <summary>
        /// The tool-wide option: recorders and cameras are shown under their device's name.
        /// </summary>
        public bool UseDeviceName = false;

        /// <summary>
        /// Registers the units and records of a data file (ConfigServerUnits.txt, beside the tool)
        /// and takes its option; the file tells its line format. The local system (system) is
        /// recorded as a federation entry among the unit records: the user-group tree looks the
        /// top sites' system up among the unit records and keeps only such an entry under a user
        /// group.
        /// </summary>
        public void Load(string strPath)
        {
            foreach (string strLine in File.ReadAllLines(strPath))
            {
                string[] f = strLine.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 3 || f[0].StartsWith("#"))
                    continue;
                if (f[0] == "option")
                {
                    UseDeviceName = f[1] == "usedevicename" ? f[2] == "1" : UseDeviceName;
                    continue;
                }
                Guid uuid = Id(f[1]), parent = Id(f[2]);
                if (f[0] == "node")
                {
                    ((SiteTable)m_Store.m_lstConfig[uuid]).AddNode(parent, Id(f[3]), (CHANNEL_TYPE)Enum.Parse(typeof(CHANNEL_TYPE), f[4], true));
                    continue;
                }
                int nName = f[0] == "gateway" || f[0] == "recorder" ? 5 : 3;
                string[] names = string.Join(" ", f.Skip(nName)).Split('|');
                BaseObj obj = f[0] == "system" ? new FederationSiteInfo(uuid, parent) { ConfigType = CONFIGURATION_TYPE.UNIT }
                            : f[0] == "gateway" ? new MediaGateway(uuid, parent)
                            : f[0] == "recorder" ? new Recorder(uuid, parent, RECORDER_TYPE.NVR)
                            : f[0] == "camera" ? new Camera(uuid, parent)
                            : f[0] == "sensor" ? new Sensor(uuid, parent)
                            : f[0] == "site" ? new Site(uuid, parent) { IsTopSite = parent == DEF_VALUE.LOCAL_SYSTEM_GUID }
                            : f[0] == "usergroup" ? new UserGroup(uuid, parent)
                            : f[0] == "sitetable" ? new SiteTable(parent) { Uuid = uuid }
                            : (BaseObj)null;
                if (obj == null)
                    throw new FormatException(strLine);
                if (obj is BaseUnit)
                {
                    ((BaseUnit)obj).Name = names[0];
                    ((BaseUnit)obj).Name2 = names[names.Length - 1];
                }
                else
                    ((BaseConfig)obj).Name = names[0];
                if (nName == 5)
                    ((BaseComponent)obj).NetInfo.SetAddress(ADDRESS_TYPE.DEVICE_CONTROL, f[3], ushort.Parse(f[4]));
                Store(obj);
            }
        }

        /// <summary>
        /// A uuid as the data file writes it: in full, or a number n for 00000000-0000-0000-0000-00000000000n.
        /// </summary>
        private static Guid Id(string strId)
        {
            return strId.Contains("-") ? Guid.Parse(strId) : Guid.Parse(strId.PadLeft(32, '0'));
        }

        /// <summary>
        /// Registers units and records (as another tool or the auto-registration would) and tells the tools.
        /// </summary>
        public void AddObjects(List<BaseObj> lstObj)
        {
            foreach (BaseObj obj in lstObj)
                Store(obj.Copy());
            Notify(REQ_TYPE.ADD_OBJECT, lstObj);
        }

        /// <summary>
        /// Deletes the units with their sub units and tells the tools (the sub units first).
        /// </summary>
        public void DeleteUnits(List<Guid> lstUuid)
        {
            List<BaseObj> lstDeleted = new List<BaseObj>();
            foreach (Guid uuid in lstUuid)
                lstDeleted.AddRange(m_Store.GetChannelWithSubChannels(uuid).AsEnumerable().Reverse());
            foreach (BaseObj obj in lstDeleted)
                m_Store.DeleteChannel(obj.Uuid);
            Notify(REQ_TYPE.DELETE_OBJECT, lstDeleted);
        }

        public void Request(RequestObj req)
        {
            req = req.Copy();
            req.m_lstData = req.m_lstData.Select(obj => obj.Copy()).ToList();
            RequestObj res = req.Copy();
            res.m_nResCode = RES_CODE.CMD_SUCCESS;
            switch (req.m_nCommand)
            {
                case REQ_TYPE.GET_OBJECT:
                    lock (m_Store.m_lstConfig)
                        res.m_lstData = m_Store.GetAllChannelList().Cast<BaseObj>().Concat(m_Store.m_lstConfig.Values).ToList();
                    break;
                case REQ_TYPE.CONFIG_COMMON:
                    res.m_nParam = UseDeviceName ? 1 : 0;
                    break;
                case REQ_TYPE.EDIT_UNITS:
                case REQ_TYPE.REQ_SET_DEVICE_INFO:
                    res.m_nResCode = Edit(req);
                    break;
                case REQ_TYPE.SITE_TABLE_UPDATE:
                    res.m_nResCode = UpdateSiteTables(req);
                    break;
                default:
                    res.m_nResCode = RES_CODE.ERR_NOT_SUPPORT_PROTOCOL;
                    break;
            }
            if (res.m_nResCode == RES_CODE.CMD_SUCCESS && req.m_nCommand != REQ_TYPE.GET_OBJECT && req.m_nCommand != REQ_TYPE.CONFIG_COMMON)
                Notify(REQ_TYPE.UPDATE_OBJECT, req.m_lstData);
            res.m_lstData = res.m_lstData.Select(obj => obj.Copy()).ToList();
            m_Outbox.Add(res);
        }

        /// <summary>
        /// Applies site-table changes: a SiteTableInfo grants its channels under the node
        /// ParentNodeGuid of the table its Uuid owns (under the table's default site when the
        /// table has no such node), moving those already granted, or takes them away (DELETE); a
        /// site replaces the stored one (its device order). A table the server does not hold is
        /// refused. The tools are told of the changed tables and sites.
        /// </summary>
        private RES_CODE UpdateSiteTables(RequestObj req)
        {
            if (req.m_lstData.OfType<SiteTableInfo>().Any(info => m_Store.GetSiteTable(info.Uuid) == null))
                return RES_CODE.ERR_UID_IS_ZERO;
            List<BaseObj> lstChanged = new List<BaseObj>();
            foreach (BaseObj obj in req.m_lstData)
            {
                SiteTableInfo info = obj as SiteTableInfo;
                if (info == null)
                {
                    Store(obj);
                    lstChanged.Add(obj);
                    continue;
                }
                SiteTable table = m_Store.GetSiteTable(info.Uuid);
                foreach (SiteTableInfo.ChannelAssignInfo assign in info.ChannelNodeList)
                {
                    SiteTable.ChannelNode node = table.GetNode(assign.ChannelNodeGuid);
                    if (node != null)
                    {
                        table.List.Remove(node);
                        table.GetNode(node.m_LParentUuid)?.m_lstChild.Remove(node);
                    }
                    if (info.Operation != SiteTableInfo.OPERATION.DELETE)
                        table.AddNode(assign.ChannelNodeGuid, table.GetNode(info.ParentNodeGuid) != null ? info.ParentNodeGuid : DEF_VALUE.DEFAULT_SITE_UID, assign.ChannelType);
                }
                lstChanged.Add(table);
            }
            req.m_lstData = lstChanged;
            return RES_CODE.CMD_SUCCESS;
        }

        /// <summary>
        /// Stores edited units. A unit the server does not hold is refused, and so is a recorder
        /// at another recorder's address unless the edit overwrites.
        /// </summary>
        private RES_CODE Edit(RequestObj req)
        {
            foreach (BaseUnit unit in req.m_lstData.OfType<BaseUnit>())
            {
                if (m_Store.GetChannel(unit.Uuid) == null)
                    return RES_CODE.ERR_UID_IS_ZERO;
                if (unit is Recorder && req.m_nSubCommand != SUB_REQ_TYPE.EDIT_DEVICE_INFO_OVERWRITE && m_Store.IsDuplicatedRecorder((Recorder)unit))
                    return RES_CODE.ERR_DUPLICATE_ADDRESS;
            }
            foreach (BaseUnit unit in req.m_lstData.OfType<BaseUnit>())
                m_Store.UpdateChannel(unit);
            return RES_CODE.CMD_SUCCESS;
        }

        private void Store(BaseObj obj)
        {
            BaseUnit unit = obj as BaseUnit;
            if (unit != null)
                m_Store.AddChannel(ref unit);
            else
                lock (m_Store.m_lstConfig)
                    m_Store.m_lstConfig[obj.Uuid] = (BaseConfig)obj;
        }

        private void Notify(REQ_TYPE nCommand, List<BaseObj> lstObj)
        {
            m_Outbox.Add(new RequestObj(nCommand) { m_lstData = lstObj.Select(obj => obj.Copy()).ToList() });
        }
    }
}
