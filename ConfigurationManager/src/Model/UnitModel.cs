using System;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using CommonLib;
using CommonLib.Channels;

namespace ConfigurationManager.Model
{
    /// <summary>
    /// A node of the tool's trees.
    /// </summary>
    public class EnhancedTreeViewItem : Infrastructure.ObservableObject
    {
        private ObservableCollection<EnhancedTreeViewItem> children = new ObservableCollection<EnhancedTreeViewItem>();

        public ObservableCollection<EnhancedTreeViewItem> Children
        {
            get { return children; }
            set
            {
                children = value;
                RaisePropertyChanged("Children");
            }
        }

        public EnhancedTreeViewItem Parent { get; set; }

        public virtual Guid UID { get { return Guid.Empty; } }

        public virtual Type UnitType { get { return null; } }
    }

    /// <summary>
    /// A tree node that shows one unit (gateway, recorder, channel, site) or configuration record
    /// (user group, layout, federation site).
    /// </summary>
    public class UnitModel : EnhancedTreeViewItem
    {
        private string name;
        private bool isEnabled = true;
        private bool isEmphasized = false;

        /// <summary>
        /// The shown object: a BaseUnit or a BaseConfig (callers cast it to the kind they expect).
        /// </summary>
        public dynamic Unit { get; private set; }

        public UnitModel(BaseObj unit)
        {
            Unit = unit;
            name = UnitName(unit);
            NameWithoutIP = name;
        }

        public UnitModel(BaseObj unit, ObservableCollection<EnhancedTreeViewItem> children) : this(unit)
        {
            Children = children;
        }

        /// <summary>
        /// The name a unit shows: recorders and cameras show their device's name (Name2) while
        /// the tool uses device names.
        /// </summary>
        public static string UnitName(BaseObj unit)
        {
            if (unit is BaseConfig)
                return ((BaseConfig)unit).Name;
            BaseUnit bu = (BaseUnit)unit;
            return App.GetUseDeviceName() && (bu is Recorder || bu is Camera) ? bu.Name2 : bu.Name;
        }

        public BaseUnit BaseUnit { get { return Unit as BaseUnit; } }

        public override Guid UID { get { return ((BaseObj)Unit).Uuid; } }

        public Guid ParentUuid { get { return ((BaseObj)Unit).ParentUuid; } }

        public override Type UnitType { get { return ((BaseObj)Unit).GetType(); } }

        /// <summary>
        /// The shown name; a new name is also the unit's, so a request sent with the unit
        /// carries it.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                Unit.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string NameWithoutIP { get; set; }

        /// <summary>
        /// The device's control address and port and its login, as an edit sends them ("" and 0
        /// for a unit reached at no address).
        /// </summary>
        public string Address
        {
            get { return BaseUnit is BaseComponent ? ((BaseComponent)BaseUnit).NetInfo.GetAddress(ADDRESS_TYPE.DEVICE_CONTROL) : ""; }
            set { if (BaseUnit is BaseComponent) ((BaseComponent)BaseUnit).NetInfo.SetAddress(ADDRESS_TYPE.DEVICE_CONTROL, value, Port); }
        }

        public ushort Port
        {
            get { return BaseUnit is BaseComponent ? ((BaseComponent)BaseUnit).NetInfo.GetPort(ADDRESS_TYPE.DEVICE_CONTROL) : (ushort)0; }
            set { if (BaseUnit is BaseComponent) ((BaseComponent)BaseUnit).NetInfo.SetAddress(ADDRESS_TYPE.DEVICE_CONTROL, Address, value); }
        }

        public string LoginID
        {
            get { return BaseUnit is BaseComponent ? ((BaseComponent)BaseUnit).NetInfo.m_strID : ""; }
            set { if (BaseUnit is BaseComponent) ((BaseComponent)BaseUnit).NetInfo.m_strID = value; }
        }

        public string Password
        {
            get { return BaseUnit is BaseComponent ? ((BaseComponent)BaseUnit).NetInfo.m_strPassword : ""; }
            set { if (BaseUnit is BaseComponent) ((BaseComponent)BaseUnit).NetInfo.m_strPassword = value; }
        }

        public DateTime CreateTime { get { return BaseUnit != null ? BaseUnit.CreateTime : DateTime.MinValue; } }

        public int OrderingNumber { get; set; }

        public string MacAddress { get { return BaseUnit is BaseComponent ? ((BaseComponent)BaseUnit).NetInfo.m_strMacAddress : ""; } }

        public RECORDER_SUBTYPE RecorderSubType { get { return BaseUnit is Recorder ? ((Recorder)BaseUnit).RecorderSubType : RECORDER_SUBTYPE.NONE; } }

        public bool IsParentTransactionServer { get { return Parent is UnitModel && ((UnitModel)Parent).Unit is TransactionServer; } }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; RaisePropertyChanged("IsEnabled"); }
        }

        public bool IsEmphasized
        {
            get { return isEmphasized; }
            set { isEmphasized = value; RaisePropertyChanged("IsEmphasized"); }
        }

        public void AddChild(UnitModel child)
        {
            child.Parent = this;
            Children.Add(child);
        }

        /// <summary>
        /// An editable copy: its own copy of the unit, the same parent and children.
        /// </summary>
        public UnitModel Copy()
        {
            UnitModel copy = this is MediaGatewayModel ? new MediaGatewayModel((BaseObj)Unit.Copy()) : new UnitModel((BaseObj)Unit.Copy());
            copy.name = name;
            copy.NameWithoutIP = NameWithoutIP;
            copy.OrderingNumber = OrderingNumber;
            copy.Parent = Parent;
            copy.Children = Children;
            if (this is MediaGatewayModel)
                ((MediaGatewayModel)copy).IsCheckedDDNS = ((MediaGatewayModel)this).IsCheckedDDNS;
            return copy;
        }

        /// <summary>
        /// Shows the server's new state of the unit.
        /// </summary>
        public void Update(BaseObj unit)
        {
            Unit = unit;
            RefreshName();
        }

        /// <summary>
        /// Shows the name the device-name option gives, without touching the unit.
        /// </summary>
        public void RefreshName()
        {
            name = NameWithoutIP = UnitName((BaseObj)Unit);
            RaisePropertyChanged("Name");
        }

        /// <summary>
        /// Tells the tree that the header (name) changed.
        /// </summary>
        public void UpdateTreeViewItemHeaderImageStrings()
        {
            RaisePropertyChanged("Name");
        }
    }

    /// <summary>
    /// A media gateway node: its DDNS check box and the last DDNS test's result.
    /// </summary>
    public class MediaGatewayModel : UnitModel
    {
        private string ddnsStatus = "";

        public MediaGatewayModel(BaseObj unit) : base(unit)
        {
            IsCheckedDDNS = ((MediaGateway)unit).NetInfo.m_bUseDdns;
        }

        public bool IsCheckedDDNS { get; set; }

        public string DDNSStatus
        {
            get { return ddnsStatus; }
            set { ddnsStatus = value; RaisePropertyChanged("DDNSStatus"); }
        }
    }

    /// <summary>
    /// A media server's system settings as the recorder panel shows them.
    /// </summary>
    public class SystemSettingInfoModel : Infrastructure.ObservableObject
    {
        public SystemSettingInfo Info { get; private set; }

        /// <summary>
        /// The server's time zone bias (minutes).
        /// </summary>
        public int Bias { get; set; }

        public SystemSettingInfoModel(SystemSettingInfo info)
        {
            Info = info;
        }
    }

    /// <summary>
    /// A media server's object list (XmlLib's) with the devices it lists.
    /// </summary>
    [XmlRoot("ObjectList", Namespace = "", IsNullable = false)]
    public class ObjectList : XmlLib.ObjectList
    {
        [XmlElement("MsDevice")]
        public MsDevice[] MsDevice { get; set; }
    }
}
