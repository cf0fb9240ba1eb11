/*
 * Copies fields of the gateway's camera, IP scan, IP install, schedule and holiday objects into
 * new media-server message objects, one field at a time. Every method is static, creates and
 * returns a fresh object, and shares no state with the others, so they can be called in any order.
 * A schedule and its holidays are converted by two separate calls, which the caller pairs up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using DataCenterLib;
using DataManMS;
using XmlLib;

namespace ConvertLib
{
    /// <summary>
    /// Turns the gateway's objects into the XML message classes the media server reads.
    /// </summary>
    public static class MediaServerConverter
    {
        /// <summary>
        /// The camera as the media server keeps it: its identity, switches and the stream number
        /// of each profile slot.
        /// </summary>
        public static MsCamera ConvertCameraMS(Camera camera)
        {
            MsCamera msCamera = new MsCamera();
            msCamera.MsUnit = new MsUnit();
            msCamera.MsUnit.Name = camera.Name;
            msCamera.MsUnit.Status = (uint)camera.Status;
            // The camera and parent GUIDs are sent as the default string form that Guid.ToString
            // gives.
            msCamera.DbGuid = camera.Uuid.ToString();
            msCamera.DbParentGuid = camera.ParentUuid.ToString();
            string strOID;
            // A camera with no OID entry in its temporary parameters gets an empty OID, not null.
            msCamera.OID = camera.m_lstTempParam.TryGetValue(TEMP_PARAM_KEY.OID, out strOID) ? strOID : "";
            // Each boolean switch becomes an unsigned 1 or 0. For example, video on, audio off and
            // covert off send VideoOn 1, AudioOn 0 and CovertOn 0.
            msCamera.VideoOn = camera.m_bVideoOn ? 1u : 0u;
            msCamera.AudioOn = camera.m_bAudioOn ? 1u : 0u;
            msCamera.CovertOn = camera.m_bCovert ? 1u : 0u;
            msCamera.PtzCap = camera.m_nPtzCap;
            // The five source slots are filled in a fixed order. The high and medium profiles go
            // to the two live sources, the low profile to the mobile source, and the primary and
            // secondary record profiles to the two recording sources.
            msCamera.LiveVideoSource1 = camera.GetVideoProfile(PROFILE_TYPE.HIGH);
            msCamera.LiveVideoSource2 = camera.GetVideoProfile(PROFILE_TYPE.MEDIUM);
            msCamera.MobileVideoSource = camera.GetVideoProfile(PROFILE_TYPE.LOW);
            msCamera.RecordVideoSource = camera.GetVideoProfile(PROFILE_TYPE.RECORD);
            msCamera.RecordVideoSource2 = camera.GetVideoProfile(PROFILE_TYPE.RECORD_SECONDARY);
            return msCamera;
        }

        public static AutoScan ConvDeviceIpScanMS(DeviceIpScan scan)
        {
            AutoScan autoScan = new AutoScan();
            // Only the scan wait time is carried over; the rest of the new AutoScan keeps the
            // values it starts with.
            autoScan.ScanWaitTime = scan.m_nScanWaitTime;
            return autoScan;
        }

        public static MsDeviceIpInstall ConvertMsDeviceIpInstall(DeviceIpInstall install)
        {
            // Copies the ten fields of the install request across unchanged, the strings and port
            // numbers alike.
            MsDeviceIpInstall msInstall = new MsDeviceIpInstall();
            msInstall.VendorName = install.m_strVendorName;
            msInstall.ModelName = install.m_strModelName;
            msInstall.DeviceName = install.m_strDeviceName;
            msInstall.MacAddr = install.m_strMacAddress;
            msInstall.IpAddr = install.m_strIPAddress;
            msInstall.SubnetAddr = install.m_strSubnetMask;
            msInstall.GatewayAddr = install.m_strGateway;
            msInstall.Port = install.m_nPort;
            msInstall.HttpPort = install.m_nHttpPort;
            msInstall.Password = install.m_strPassword;
            return msInstall;
        }

        /// <summary>
        /// The schedule under its own GUID and revision; the holidays go separately
        /// (ConvertHoliday).
        /// </summary>
        public static MsSchedule ConvertSchedule(RecordSchedule schedule, List<BaseConfig> lstHoliday)
        {
            MsSchedule msSchedule = new MsSchedule();
            // The schedule is keyed by its GUID string and revision number, and its name goes into
            // a new MsUnit.
            msSchedule.GUID = schedule.Uuid.ToString();
            msSchedule.RevisionNumber = schedule.m_nRevisionNumber;
            msSchedule.MsUnit = new MsUnit();
            msSchedule.MsUnit.Name = schedule.Name;
            return msSchedule;
        }

        public static List<Holiday> ConvertHoliday(List<BaseConfig> lstHoliday)
        {
            // Each holiday config becomes one Holiday with the same GUID string and name, kept in
            // list order, so an empty list gives an empty list.
            return lstHoliday.Select(config => new Holiday { GUID = config.Uuid.ToString(), Name = config.Name }).ToList();
        }
    }
}
