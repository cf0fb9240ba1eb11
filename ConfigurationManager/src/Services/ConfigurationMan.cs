using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using ConfigurationManager.Interface;
using ConfigurationManager.Model;

namespace ConfigurationManager.Services
{
    /// <summary>
    /// The tool's client of the management server (stubs/ConfigServer here): requests go to the
    /// server; the units it lists are kept in the tool's DataCenter and handed to the pages as
    /// messenger topics, with every other reply as "OnResponse", on the UI thread's dispatcher
    /// when one is given (the pages change their bound trees and open dialogs in their handlers).
    /// </summary>
    public class ConfigurationMan : IConfigurationMan
    {
        private readonly ConfigServer.ConfigServer m_Server;
        private readonly IMessengerService m_Messenger;
        private readonly DataCenter m_DataCenter = DataCenter.GetInstance();
        private readonly Dictionary<Guid, List<ObjectList>> m_lstMsObject = new Dictionary<Guid, List<ObjectList>>();
        private readonly Dispatcher m_Dispatcher;
        private bool m_bListed = false;

        public ConfigurationMan(ConfigServer.ConfigServer server, IMessengerService messenger, Dispatcher dispatcher = null)
        {
            m_Server = server;
            m_Messenger = messenger;
            m_Dispatcher = dispatcher;
            m_Server.OnResponse += res =>
            {
                if (m_Dispatcher == null)
                    OnServerResponse(res);
                else
                    m_Dispatcher.BeginInvoke(new Action(() => OnServerResponse(res)));
            };
        }

        /// <summary>
        /// Asks the server for all its units and records (the pages' "GetUnitList").
        /// </summary>
        public void Start()
        {
            RequestCall(REQ_TYPE.GET_OBJECT, 0, new List<BaseObj>());
        }

        public void RequestCall(RequestObj request)
        {
            m_Server.Request(request);
        }

        public void RequestCall(REQ_TYPE nCommand, SUB_REQ_TYPE nSubCommand, List<BaseObj> lstData)
        {
            RequestCall(new RequestObj(nCommand, nSubCommand) { m_lstData = lstData });
        }

        public BaseUnit GetUnitWithUID(Guid uuid)
        {
            return m_DataCenter.GetChannel(uuid);
        }

        public BaseConfig GetConfigWithUID(Guid uuid)
        {
            BaseConfig config;
            lock (m_DataCenter.m_lstConfig)
                return m_DataCenter.m_lstConfig.TryGetValue(uuid, out config) ? config : null;
        }

        public List<ObjectList> GetMSObjectList(Guid uuid)
        {
            List<ObjectList> list;
            lock (m_lstMsObject)
                return m_lstMsObject.TryGetValue(uuid, out list) ? list : new List<ObjectList>();
        }

        public bool IsDuplicatedDevice(Recorder recorder)
        {
            return m_DataCenter.IsDuplicatedRecorder(recorder);
        }

        /// <summary>
        /// True when another camera is reached at the same address and port.
        /// </summary>
        public bool IsDuplicatedCamera(Camera camera)
        {
            string strAddress;
            ushort nPort;
            return camera.NetInfo.GetAddress(ADDRESS_TYPE.DEVICE_CONTROL, out strAddress, out nPort) &&
                   m_DataCenter.GetChannelList(CHANNEL_TYPE.CAMERA).Exists(unit => unit.Uuid != camera.Uuid &&
                       ((Camera)unit).NetInfo.ContainAddress(ADDRESS_TYPE.DEVICE_CONTROL, strAddress, nPort));
        }

        /// <summary>
        /// The tool logs in as the administrator: the admin user group.
        /// </summary>
        public UserGroup GetLoginUserGroup()
        {
            return GetConfigWithUID(DEF_VALUE.DEFAULT_USER_GROUP_UID) as UserGroup;
        }

        private void OnServerResponse(RequestObj res)
        {
            switch (res.m_nCommand)
            {
                case REQ_TYPE.GET_OBJECT:
                    Store(res.m_lstData);
                    m_bListed = true;
                    m_Messenger.Messenger.Send("GetUnitList", res.m_lstData);
                    break;
                case REQ_TYPE.ADD_OBJECT:
                    Store(res.m_lstData);
                    m_Messenger.Messenger.Send("AddUnitList", res.m_lstData);
                    break;
                case REQ_TYPE.UPDATE_OBJECT:
                    Store(res.m_lstData);
                    m_Messenger.Messenger.Send("UpdateUnitList", res.m_lstData);
                    break;
                case REQ_TYPE.DELETE_OBJECT:
                    foreach (BaseObj obj in res.m_lstData)
                        m_DataCenter.DeleteChannel(obj.Uuid);
                    m_Messenger.Messenger.Send("DeleteUnitList", res.m_lstData);
                    break;
                case REQ_TYPE.CONFIG_COMMON:
                    // A change of the option renames the shown trees; before the unit list
                    // there is none, and the names are made under the option.
                    bool bChanged = App.GetUseDeviceName() != (res.m_nParam != 0);
                    App.SetUseDeviceName(res.m_nParam != 0);
                    if (bChanged && m_bListed)
                        m_Messenger.Messenger.Send("UseDevicesName", res.m_nParam != 0);
                    break;
                case REQ_TYPE.PASS_MEDIA_SERVER_CONFIG:
                    OnMediaServerConfig(res);
                    break;
                default:
                    m_Messenger.Messenger.Send("OnResponse", res);
                    break;
            }
        }

        /// <summary>
        /// A media server's reply: its system settings go to the recorder panel, an object list is
        /// kept for GetMSObjectList.
        /// </summary>
        private void OnMediaServerConfig(RequestObj res)
        {
            MediaServerConfig config = res.m_lstData.OfType<MediaServerConfig>().FirstOrDefault();
            if (res.m_nResCode != RES_CODE.CMD_SUCCESS || config == null)
                return;
            if (config.m_strXmlData.Contains("<ObjectList"))
            {
                lock (m_lstMsObject)
                    m_lstMsObject[config.Uuid] = new List<ObjectList> { XmlLib.XMLSerializeManager.DeserializeObject<ObjectList>(config.m_strXmlData) };
            }
            else
                m_Messenger.Messenger.Send("GetMSSystemSetting", XmlLib.XMLSerializeManager.DeserializeObject<SystemSettingInfo>(config.m_strXmlData));
        }

        private void Store(List<BaseObj> lstObj)
        {
            foreach (BaseObj obj in lstObj)
            {
                BaseUnit unit = obj as BaseUnit;
                if (unit != null)
                    m_DataCenter.AddChannel(ref unit);
                else if (obj is BaseConfig)
                    lock (m_DataCenter.m_lstConfig)
                        m_DataCenter.m_lstConfig[obj.Uuid] = (BaseConfig)obj;
            }
        }
    }

    public class MessengerService : IMessengerService
    {
        public Messenger Messenger { get; } = new Messenger();

        public void SelectedUnitChanged(UnitModel unit) { Messenger.Send("SelectedUnitChanged", unit); }

        public void DoLoading(bool bLoading) { Messenger.Send("DoLoading", bLoading); }

        public void ResCheckPopChangeMediaGateway(bool bChange) { Messenger.Send("ResCheckPopChangeMediaGateway", bChange); }

        public void AfterSelectedUnitFromAssignSiteTree(UnitModel unit) { Messenger.Send("AfterSelectedUnitFromAssignSiteTree", unit); }

        public void AfterSelectedUnitFromAssignUserGroupTree(UnitModel unit) { Messenger.Send("AfterSelectedUnitFromAssignUserGroupTree", unit); }
    }
}
