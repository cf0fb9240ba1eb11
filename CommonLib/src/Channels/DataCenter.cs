using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib.Channels.Entities;

namespace CommonLib.Channels
{
    /// <summary>
    /// Register of units (channels and components) and of their entities, keyed by uuid. Every
    /// table is locked on itself.
    /// </summary>
    public class DataCenter
    {
        /// <summary>
        /// One row of the channel table.
        /// </summary>
        public class ChannelItem
        {
            public BaseUnit m_Unit;

            public ChannelItem(BaseUnit unit)
            {
                m_Unit = unit;
            }
        }

        protected Dictionary<Guid, ChannelItem> m_lstChannel = new Dictionary<Guid, ChannelItem>();

        protected Dictionary<Guid, BaseEntity> m_lstEntity = new Dictionary<Guid, BaseEntity>();

        /// <summary>
        /// Configuration records (federation sites ...) by uuid.
        /// </summary>
        public Dictionary<Guid, BaseConfig> m_lstConfig = new Dictionary<Guid, BaseConfig>();

        public EventTable EvtTable = new EventTable();

        public SystemInfo SysInfo = new SystemInfo();

        private static DataCenter m_Instance = null;

        /// <summary>
        /// The register of the client process, made on first use.
        /// </summary>
        public static DataCenter GetInstance()
        {
            lock (typeof(DataCenter))
            {
                if (m_Instance == null)
                    m_Instance = new DataCenter();
                return m_Instance;
            }
        }

        /// <summary>
        /// The federation site of that uuid; null when there is none.
        /// </summary>
        public BaseConfig GetFederationUnit(Guid uuid)
        {
            BaseConfig config;
            lock (m_lstConfig)
                return m_lstConfig.TryGetValue(uuid, out config) && config.ConfigType == CONFIGURATION_TYPE.FEDERATION_SITE ? config : null;
        }

        public List<BaseConfig> GetConfigList(CONFIGURATION_TYPE nType)
        {
            lock (m_lstConfig)
                return m_lstConfig.Values.Where(config => config.ConfigType == nType).ToList();
        }

        /// <summary>
        /// The site table of that owner (the default site or a user group); null when there is none.
        /// </summary>
        public SiteTable GetSiteTable(Guid owner)
        {
            return (SiteTable)GetConfigList(CONFIGURATION_TYPE.SITE_TABLE).Find(table => table.ParentUuid == owner);
        }

        /// <summary>
        /// The layouts of that user group; null when there are none.
        /// </summary>
        public LayoutTable GetLayoutList(Guid owner)
        {
            return (LayoutTable)GetConfigList(CONFIGURATION_TYPE.LAYOUT_TABLE).Find(table => table.ParentUuid == owner);
        }

        /// <summary>
        /// Adds the unit, or replaces the one stored under its uuid.
        /// </summary>
        public virtual void AddChannel(ref BaseUnit unit)
        {
            lock (m_lstChannel)
                m_lstChannel[unit.Uuid] = new ChannelItem(unit);
        }

        /// <summary>
        /// Replaces the stored unit of that uuid; an unknown uuid is not added.
        /// </summary>
        public virtual void UpdateChannel(BaseUnit unit)
        {
            lock (m_lstChannel)
            {
                if (m_lstChannel.ContainsKey(unit.Uuid))
                    m_lstChannel[unit.Uuid].m_Unit = unit;
            }
        }

        public virtual void DeleteChannel(Guid uuid)
        {
            lock (m_lstChannel)
                m_lstChannel.Remove(uuid);
        }

        /// <summary>
        /// Updates the stored unit and tells whether its attributes (name, description, order,
        /// disable, capability) or its status changed.
        /// </summary>
        public void UpdateChannel(BaseUnit unit, out bool bAttrChanged, out bool bStatusChanged)
        {
            BaseUnit old = GetChannel(unit.Uuid);
            bAttrChanged = old == null || old.Name != unit.Name || old.Description != unit.Description ||
                           old.Order != unit.Order || old.Disable != unit.Disable || old.Capability != unit.Capability;
            bStatusChanged = old == null || old.Status != unit.Status;
            UpdateChannel(unit);
        }

        public void AddChannels(ref List<BaseUnit> lstUnit)
        {
            for (int i = 0; i < lstUnit.Count; i++)
            {
                BaseUnit unit = lstUnit[i];
                AddChannel(ref unit);
            }
        }

        public void AddEntities(ref List<BaseEntity> lstEntity)
        {
            for (int i = 0; i < lstEntity.Count; i++)
            {
                BaseEntity entity = lstEntity[i];
                AddEntity(ref entity);
            }
        }

        /// <summary>
        /// The unit and every unit below it, the unit first.
        /// </summary>
        public List<BaseUnit> GetChannelWithSubChannels(Guid uuid)
        {
            List<BaseUnit> lstUnit = new List<BaseUnit>();
            BaseUnit unit = GetChannel(uuid);
            if (unit == null)
                return lstUnit;
            lstUnit.Add(unit);
            for (int i = 0; i < lstUnit.Count; i++)
                GetSubChannels(lstUnit[i].Uuid, ref lstUnit);
            return lstUnit;
        }

        /// <summary>
        /// Deletes the unit, every unit below it and their entities.
        /// </summary>
        public void DeleteChannelWithSubChannels(Guid uuid)
        {
            foreach (BaseUnit unit in GetChannelWithSubChannels(uuid))
            {
                foreach (Guid entityUuid in unit.m_lstEntity.Keys)
                    DeleteEntity(entityUuid);
                DeleteChannel(unit.Uuid);
            }
        }

        public List<BaseUnit> GetChannelList(CHANNEL_TYPE nType)
        {
            return GetAllChannelList().FindAll(unit => unit.ChannelType == nType);
        }

        /// <summary>
        /// True when another recorder is reached at the same device address and port.
        /// </summary>
        public bool IsDuplicatedRecorder(Recorder recorder)
        {
            string strAddress;
            ushort nPort;
            if (!recorder.NetInfo.GetAddress(ADDRESS_TYPE.DEVICE_CONTROL, out strAddress, out nPort))
                return false;
            return GetChannelList(CHANNEL_TYPE.RECORDER).Exists(unit => unit.Uuid != recorder.Uuid &&
                ((Recorder)unit).NetInfo.ContainAddress(ADDRESS_TYPE.DEVICE_CONTROL, strAddress, nPort));
        }

        public BaseUnit GetChannel(Guid uuid)
        {
            ChannelItem item;
            lock (m_lstChannel)
                return m_lstChannel.TryGetValue(uuid, out item) ? item.m_Unit : null;
        }

        /// <summary>
        /// Uuid of the unit's parent; Guid.Empty when the unit is unknown.
        /// </summary>
        public Guid GetParentUuid(Guid uuid)
        {
            BaseUnit unit = GetChannel(uuid);
            return unit == null ? Guid.Empty : unit.ParentUuid;
        }

        /// <summary>
        /// The unit's parent (a camera's recorder); null when either is unknown.
        /// </summary>
        public BaseUnit GetParentChannel(Guid uuid)
        {
            BaseUnit unit = GetChannel(uuid);
            return unit == null ? null : GetChannel(unit.ParentUuid);
        }

        public List<BaseUnit> GetAllChannelList()
        {
            lock (m_lstChannel)
                return m_lstChannel.Values.Select(item => item.m_Unit).ToList();
        }

        /// <summary>
        /// Appends to lstChannel the units whose parent is uuid.
        /// </summary>
        public void GetSubChannels(Guid uuid, ref List<BaseUnit> lstChannel)
        {
            lock (m_lstChannel)
                lstChannel.AddRange(m_lstChannel.Values.Select(item => item.m_Unit).Where(unit => unit.ParentUuid == uuid));
        }

        /// <summary>
        /// Adds or replaces the entity and lists it in its parent channel's entity map.
        /// </summary>
        public virtual void AddEntity(ref BaseEntity entity)
        {
            lock (m_lstEntity)
                m_lstEntity[entity.Uuid] = entity;

            BaseUnit channel = GetChannel(entity.ParentUuid);
            if (channel != null)
                channel.m_lstEntity[entity.Uuid] = entity.Type;
        }

        /// <summary>
        /// Replaces the stored entity of that uuid; an unknown uuid is not added.
        /// </summary>
        public virtual void UpdateEntity(BaseEntity entity)
        {
            lock (m_lstEntity)
            {
                if (m_lstEntity.ContainsKey(entity.Uuid))
                    m_lstEntity[entity.Uuid] = entity;
            }
        }

        public virtual void DeleteEntity(Guid uuid)
        {
            lock (m_lstEntity)
                m_lstEntity.Remove(uuid);
        }

        public BaseEntity GetEntity(Guid uuid)
        {
            BaseEntity entity;
            lock (m_lstEntity)
                return m_lstEntity.TryGetValue(uuid, out entity) ? entity : null;
        }
    }
}
