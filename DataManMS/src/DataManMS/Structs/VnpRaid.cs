// VNP reply records of the master server that are not objects of the list: the RAID state of a
// storage server's disk groups.
using System.Collections.Generic;
using DataManMS.Enumerations;

namespace DataManMS.Structs
{
    public class RaidDriveGroupInfo
    {
        public int m_nIndex;
        public RAID_CONTROLLER_VENDOR m_nDeviceVendor;
        public List<PhysicalDiskInfo> m_lstPhysicalDisk = new List<PhysicalDiskInfo>();
        public List<VirtualDiskInfo> m_lstVirtualDisk = new List<VirtualDiskInfo>();
    }

    public class PhysicalDiskInfo
    {
        public int m_nSlotNumber;
        public INTEL_RAID_PHYSICAL_STATUS m_nStatus;
    }

    public class VirtualDiskInfo
    {
        public string m_strName;
        public int m_nTargetID;
        public INTEL_RAID_VIRTUAL_STATUS m_nStatus;
        public int m_nTotalSpace;
        public int m_nUsedSpace;
        public int m_nFreeSpace;
        public int m_nUsedRatio;
    }
}
