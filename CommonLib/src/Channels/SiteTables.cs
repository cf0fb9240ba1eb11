using System;
using System.Collections.Generic;
using CommonLib.Control;

namespace CommonLib
{
    /// <summary>
    /// A site of the site tree: devices are placed in it in the order of m_lstOrdering.
    /// </summary>
    [Serializable]
    public class Site : BaseUnit
    {
        [Serializable]
        public class Ordering
        {
            public Guid m_nDeviceID;
            public uint m_nOrderingNumber;
        }

        public List<Ordering> m_lstOrdering = new List<Ordering>();

        /// <summary>
        /// The system (federation member) the site belongs to.
        /// </summary>
        public Guid SystemGuid = DEF_VALUE.LOCAL_SYSTEM_GUID;

        /// <summary>
        /// A top site of its system (placed right under the system).
        /// </summary>
        public bool IsTopSite = false;

        public Site(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CommonLib.CHANNEL_TYPE.SITE)
        {
        }

        public new Site Copy()
        {
            return (Site)base.Copy();
        }
    }
}

namespace CommonLib.Channels
{
    [Serializable]
    public class TransactionServer : BaseComponent
    {
        public TransactionServer(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CommonLib.CHANNEL_TYPE.TRANSACTION_SERVER)
        {
        }
    }

    [Serializable]
    public class UserGroup : BaseConfig
    {
        public UserGroup(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CONFIGURATION_TYPE.USERGROUP)
        {
        }
    }

    [Serializable]
    public class Layout : BaseConfig
    {
        /// <summary>
        /// The user group that owns the layout.
        /// </summary>
        public Guid m_nOwnerShip;

        public SCREEN_MODE m_nScreenMode = SCREEN_MODE.NORMAL;

        public Layout(Guid uuid, Guid parent_uuid)
            : base(uuid, parent_uuid, CONFIGURATION_TYPE.LAYOUT)
        {
        }
    }

    /// <summary>
    /// The site tree of its owner (ParentUuid: the default site for the whole system, or a user
    /// group): sites and the channels granted in them. List holds every node.
    /// </summary>
    [Serializable]
    public class SiteTable : BaseConfig
    {
        [Serializable]
        public class ChannelNode
        {
            public Guid m_Uuid;
            public Guid m_LParentUuid;
            public CommonLib.CHANNEL_TYPE m_nChannelType;
            public List<ChannelNode> m_lstChild = new List<ChannelNode>();
        }

        public List<ChannelNode> List = new List<ChannelNode>();

        public SiteTable(Guid owner)
            : base(Guid.NewGuid(), owner, CONFIGURATION_TYPE.SITE_TABLE)
        {
        }

        public ChannelNode GetNode(Guid uuid)
        {
            return List.Find(node => node.m_Uuid == uuid);
        }

        /// <summary>
        /// Adds a node under the node of parent_uuid (a root when there is none).
        /// </summary>
        public ChannelNode AddNode(Guid uuid, Guid parent_uuid, CommonLib.CHANNEL_TYPE nType)
        {
            ChannelNode node = new ChannelNode { m_Uuid = uuid, m_LParentUuid = parent_uuid, m_nChannelType = nType };
            List.Add(node);
            GetNode(parent_uuid)?.m_lstChild.Add(node);
            return node;
        }
    }

    /// <summary>
    /// The layouts of a user group (ParentUuid), each under its parent layout or at the top
    /// (DEF_VALUE.DEFAULT_MGMT_UID).
    /// </summary>
    [Serializable]
    public class LayoutTable : BaseConfig
    {
        [Serializable]
        public class LayoutNode
        {
            public Guid m_Uuid;
            public Guid m_parentUuid;
        }

        public List<LayoutNode> List = new List<LayoutNode>();

        public LayoutTable(Guid owner)
            : base(Guid.NewGuid(), owner, CONFIGURATION_TYPE.LAYOUT_TABLE)
        {
        }
    }

    /// <summary>
    /// A change of a site table: channels granted under the node ParentNodeGuid of the table of Uuid.
    /// </summary>
    [Serializable]
    public class SiteTableInfo : BaseCommand
    {
        public enum OPERATION : uint
        {
            ADD,
            EDIT,
            DELETE,
        }

        [Serializable]
        public class ChannelAssignInfo
        {
            public Guid ChannelNodeGuid;
            public CommonLib.CHANNEL_TYPE ChannelType;
        }

        public OPERATION Operation;
        public Guid ParentNodeGuid;
        public List<ChannelAssignInfo> ChannelNodeList = new List<ChannelAssignInfo>();
    }
}

namespace CommonLib.Control
{
    /// <summary>
    /// The move of a device to another media gateway (its panel fills it).
    /// </summary>
    [Serializable]
    public class ChangeMediagatewayInfo : BaseCommand
    {
    }

    /// <summary>
    /// A media server's get request (XML in MediaServerConfig.m_strXmlData): the kind of object asked for.
    /// </summary>
    [Serializable]
    public class ReqGetObject
    {
        public new enum GetType : uint
        {
            MS_SYSTEM_CONFIGURATION = 40,
        }

        public uint Type;
    }
}
