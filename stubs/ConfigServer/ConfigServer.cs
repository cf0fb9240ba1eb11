// Stand-in of the management server the configuration tool (003) talks to; that server is not in
// this repository, and its request kinds (unit edits, site tables, tool options) are not the
// gateway's. It keeps the registered units and configuration records, answers the tool's
// requests in process and tells every connected tool of units added, deleted and updated.
// Objects cross it as copies and replies come on its own thread, in order, as they would over a
// wire (the tool hands them to its pages on its UI thread).
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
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
                    break;
                default:
                    res.m_nResCode = RES_CODE.ERR_NOT_SUPPORT_PROTOCOL;
                    break;
            }
            res.m_lstData = res.m_lstData.Select(obj => obj.Copy()).ToList();
            m_Outbox.Add(res);
            if (res.m_nResCode == RES_CODE.CMD_SUCCESS && req.m_nCommand != REQ_TYPE.GET_OBJECT && req.m_nCommand != REQ_TYPE.CONFIG_COMMON
                && req.m_nCommand != REQ_TYPE.SITE_TABLE_UPDATE)
                Notify(REQ_TYPE.UPDATE_OBJECT, req.m_lstData);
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
