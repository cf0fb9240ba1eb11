// VNP reply record of CMD_GET_MONITORING_INFO: the load of the media server (CPU, memory, network), of
// its applications, disks and recording cameras.
using System.Collections.Generic;

namespace DataManMS.Structs
{
    /// <summary>
    /// Server-wide figures sit in the scalar fields, and the three lists hold one entry per
    /// application, disk and camera; each list starts empty, so a reply with no entries of a kind
    /// leaves an empty list, not null.
    /// </summary>
    public class VNPMonitoringInfo
    {
        public int m_nCpu;
        public int m_nOccurenceTime;
        public uint m_nTotalMenory;
        public uint m_nMenory;
        public double m_nNetworkBytesSent;
        public double m_nNetworkBytesReceived;
        public double m_nNetworkUsage;
        public List<VNPMonitoringAppInfo> m_lstMonitoringAppInfo = new List<VNPMonitoringAppInfo>();
        public List<VNPMonitoringDiskInfo> m_lstMonitoringDiskInfo = new List<VNPMonitoringDiskInfo>();
        public List<VNPMonitoringCameraInfo> m_lstMonitoringCameraInfo = new List<VNPMonitoringCameraInfo>();
    }

    /// <summary>
    /// One entry of m_lstMonitoringAppInfo, told apart by m_strName; its m_nCpu is the
    /// application's own figure, separate from the server-wide m_nCpu.
    /// </summary>
    public class VNPMonitoringAppInfo
    {
        public string m_strName;
        public int m_nCpu;
        public uint m_nVirtualBytes;
        public uint m_nWorkingSetPrivate;
    }

    /// <summary>
    /// One entry of m_lstMonitoringDiskInfo: the space figures are uint, the rate, queue and time
    /// averages double.
    /// </summary>
    public class VNPMonitoringDiskInfo
    {
        public string m_strName;
        public uint m_nTotalSpace, m_nFreeSpace, m_nRsUseSpace, m_nOtherUseSpace;
        public double m_nAvgDiskBytesRead, m_nAvgDiskBytesWrite, m_nAvgDiskReadQueueLength, m_nAvgDiskWriteQueueLength;
        public double m_nAvgDiskSecRead, m_nAvgDiskSecWrite;
    }

    /// <summary>
    /// One entry of m_lstMonitoringCameraInfo, identified by m_nUID rather than by a name.
    /// </summary>
    public class VNPMonitoringCameraInfo
    {
        public uint m_nUID;
        public int m_nDiskStatus, m_nRecordHeight, m_nRecordWidth, m_nRecordFramerate, m_nRecordBitrate, m_nRecAutodelDuration;
    }
}
