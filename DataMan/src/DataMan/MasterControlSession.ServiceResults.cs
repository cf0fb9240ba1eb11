/*
 * Turns device replies to service, backup, recording-delete, disk-distribution, connection and
 * heartbeat requests into DeviceEventArgs and hands each one to FireResponse. Each reply is a
 * VNP_CMD_HEADER followed by its payload. The handlers copy the request's sequence number and pick
 * a ResponseCode from header.rescode, where zero or RESULT_CODE_SUCCESS is the success case and
 * some nonzero codes also set a Description or a special code. Most handlers also attach the
 * command, the sub-command and the raw payload bytes. The disk-distribution and device-connection
 * handlers instead parse the payload into object and video-info lists and merge them into the
 * session's object state before firing. The utility methods keep that state in _objList and
 * _videoInfoList and change it under _thisLock, using the add, delete and update event type
 * carried on each object.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using DataMan.Enumerations;
using DataMan.Structs;
using DataMan.EventArgs;
using System.Runtime.InteropServices;
using DataMan.Network;
using DataMan.Utility;

namespace DataMan
{
    internal sealed partial class MasterControlSession : ControlSession
    {

        #region Event Handler

        #region NTP

        /// <summary>
        /// Handles the NTP service reply. A rescode of 0 becomes NTP_OK and any other value becomes
        /// NTP_Failed. The event carries only Seq and ResponseCode.
        /// </summary>
        private void OnResultNtpService(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            byte[] data;
            DeviceEventArgs e;

            // The payload starts right after the marshalled header and is header.length bytes
            // long. Array.Copy throws ArgumentException if PacketStream holds fewer than header
            // size plus length bytes. For example, a length of 16 needs at least header size + 16
            // bytes in the stream. A length of 0 gives an empty array.
            data = new byte[header.length];
            Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

            e = new DeviceEventArgs();
            e.Seq = header.sequence;
            e.ResponseCode = (header.rescode == 0 ? ResponseCode.NTP_OK : ResponseCode.NTP_Failed);

            FireResponse(e);
        }

        #endregion

        #region Request Windows Logon

        /// <summary>
        /// Handles the Windows logon reply. A rescode of 0 becomes WindowsLogon_OK and anything
        /// else becomes WindowsLogon_Failed. The event also carries the command, the sub-command
        /// and the copied payload, so a listener can read the reply body in either case.
        /// </summary>
        private void OnResultToRequestWindowsLogon(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            byte[] data;
            DeviceEventArgs e;

            // This uses the same header-then-payload layout as the NTP reply, and a short stream
            // throws here before any event is fired.
            data = new byte[header.length];
            Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

            e = new DeviceEventArgs();
            e.Seq = header.sequence;
            e.ResponseCode = (header.rescode == 0 ? ResponseCode.WindowsLogon_OK : ResponseCode.WindowsLogon_Failed);
            e.Command = header.command;
            e.SubCommand = header.command_sub;
            e.Data = data;

            FireResponse(e);
        }

        #endregion

        #region Test Email

        /// <summary>
        /// Handles the test-email reply with the same payload copy as the logon reply. Zero maps to
        /// TestEmail_OK and any nonzero code maps to TestEmail_Failed.
        /// </summary>
        private void OnResultToTestEmail(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            byte[] data;
            DeviceEventArgs e;

            data = new byte[header.length];
            Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

            e = new DeviceEventArgs();
            e.Seq = header.sequence;
            e.Command = header.command;
            e.SubCommand = header.command_sub;
            e.Data = data;

            // The response code is chosen after the other fields are set. Nothing reaches
            // listeners until FireResponse, so the order of these assignments does not matter.
            if (header.rescode == 0)
                e.ResponseCode = ResponseCode.TestEmail_OK;
            else
                e.ResponseCode = ResponseCode.TestEmail_Failed;

            FireResponse(e);
        }

        #endregion

        #region Test DDNS

        /// <summary>
        /// Handles the DDNS test reply. Every branch copies the payload and fires exactly one event
        /// with Seq, Data, Command and SubCommand. The branches differ only in ResponseCode and
        /// Description. Success gives TestDDNS_OK, each listed error code gives TestDDNS_Failed
        /// with a matching Description, and any other code gives TestDDNS_Failed with no
        /// Description set.
        /// </summary>
        private void OnResultToTestDDNS(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            byte[] data;
            DeviceEventArgs e;

            // The codes are compared as UInt32 values cast from enum members, in this order, and
            // the first match decides the event.
            if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_SUCCESS)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestDDNS_OK;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)NTPErrorCode.CONNECTION_REFUSED)
            {
                // The connection-refused case reuses the generic payload copy.
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestDDNS_Failed;
                // Listeners can tell this failure from the other TestDDNS_Failed cases only by its
                // Description.
                e.Description = Description.DDNSConnectionRefused;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)NTPErrorCode.FAILED_TO_SEND)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestDDNS_Failed;
                // A send failure gets its own description, distinct from the receive failure
                // handled next.
                e.Description = Description.FailedToSend;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)NTPErrorCode.FAILED_TO_RECEIVE)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestDDNS_Failed;
                // A receive failure is likewise reported only through this Description.
                e.Description = Description.FailedToReceive;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if(header.rescode == (UInt32)DDNSErrorCode.USER_ERROR)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestDDNS_Failed;
                // This is the same UnauthorizedUserAccount description that the device-connection
                // handler uses for its own unauthorized-account result code.
                e.Description = Description.UnauthorizedUserAccount;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)DDNSErrorCode.BANNED_ERROR)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestDDNS_Failed;
                // A banned-account code gets its own Description, separate from the plain user
                // error above.
                e.Description = Description.BannedUserAccount;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)DDNSErrorCode.NOT_FIND)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestDDNS_Failed;
                // The not-found code maps to the IPOLISDDNSIDNotFound description.
                e.Description = Description.IPOLISDDNSIDNotFound;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else
            {
                // Any code not matched above, including values added to the device later, still
                // fires TestDDNS_Failed with the payload attached.
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestDDNS_Failed;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
        }

        #endregion

        #region Test FTPBackup

        /// <summary>
        /// Handles the FTP backup test reply. RESULT_CODE_SUCCESS maps to TestFTPBackup_OK and
        /// every other code maps to TestFTPBackup_Failed. Both branches attach the copied payload
        /// and the command fields.
        /// </summary>
        private void OnResultToTestFTPBackup(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            byte[] data;
            DeviceEventArgs e;

            if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_SUCCESS)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestFTPBackup_OK;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.TestFTPBackup_Failed;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
        }

        #endregion

        #region Calculate Manual Backup Size

        /// <summary>
        /// Handles the manual-backup size reply. On success the payload is XML, which is parsed
        /// into a VNP_BACKUP_MANUAL, then marshalled back to a fixed-size byte array. Listeners
        /// therefore receive struct bytes, not the XML text. On any other code the event carries no
        /// Data.
        /// </summary>
        private void OnResultToCalculateManualBackupSize(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            byte[] data;
            DeviceEventArgs e;

            if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_SUCCESS)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                XMLHelper xml;
                VNP_BACKUP_MANUAL backup;
                List<XMLHelper> cameraXmlList;

                // The XML parse starts at offset 0 of the copied payload. XmlToObj fills the
                // struct fields that map from the document.
                xml = new XMLHelper(data, 0);
                backup = xml.XmlToObj<VNP_BACKUP_MANUAL>();

                // Camera uids come from every CAMERA element's uid attribute, stored in document
                // order from index 0. Three CAMERA elements fill slots 0, 1 and 2. More elements
                // than cam_uid has slots throws IndexOutOfRangeException, and a non-numeric uid
                // throws FormatException from Convert.ToUInt32.
                cameraXmlList = xml.GetXmlsByNames("CAMERA");
                int index = 0;
                foreach (XMLHelper cameraXml in cameraXmlList)
                {
                    backup.cam_uid[index] = Convert.ToUInt32(cameraXml.GetAttribute("uid"));
                    index++;
                }

                // The buffer is sized to the marshalled struct so ObjectToByteArray can write the
                // whole layout into it.
                byte[] backupByte = new byte[Marshal.SizeOf(typeof(VNP_BACKUP_MANUAL))];
                ObjectByteArrayConverter.ObjectToByteArray(backup, ref backupByte);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.CalculateManualBackupSize_OK;
                e.Data = backupByte;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else
            {
                // On failure the payload is never read, so a reply whose length exceeds the stream
                // does not throw here.
                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.CalculateManualBackupSize_Failed;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
        }

        #endregion

        #region Request Manual Backup

        /// <summary>
        /// Handles the manual-backup start reply. Zero gives ManualBackup_OK. The specific codes
        /// 4611 and 4617 get their own response codes, 4619 adds a Description, and 4616 and every
        /// other code give plain ManualBackup_Failed. Each branch copies the payload first.
        /// </summary>
        private void OnResultToRequestManualBackup(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            byte[] data;
            DeviceEventArgs e;

            if (header.rescode == 0)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ManualBackup_OK,
                    Data = data,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if(header.rescode == 4611) // Already Exist
            {
                // This code is reported with its own ManualBackup_InProgress response code rather
                // than ManualBackup_Failed.
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ManualBackup_InProgress,
                    Data = data,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if(header.rescode == 4617) // Canceled
            {
                // This code is reported as ManualBackup_Canceled, separate from both success and
                // failure.
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ManualBackup_Canceled,
                    Data = data,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if(header.rescode == 4619) // Not Enough Disk Space
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                // This is the only failure in this handler that carries a Description, so
                // listeners can single out the disk-space case.
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ManualBackup_Failed,
                    Description = Description.NotEnoughDiskSpace,
                    Data = data
                });
            }
            else if (header.rescode == 4616) // Manual Backup Failed
            {
                // This branch and the final else fire identical events, so listeners cannot tell
                // code 4616 from an unlisted code.
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ManualBackup_Failed,
                    Data = data,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.ManualBackup_Failed,
                    Data = data,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        #endregion

        #region Cancel Manual Backup

        /// <summary>
        /// Handles the reply to cancelling a manual backup. Zero gives CancelManualBackup_OK and
        /// every other code gives CancelManualBackup_Failed. Only code 4618 adds a Description, and
        /// all branches attach the payload.
        /// </summary>
        private void OnResultToCancelManualBackup(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;
            byte[] data;
            DeviceEventArgs e;

            if (header.rescode == 0)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.CancelManualBackup_OK,
                    Data = data,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if(header.rescode == 4618) // Request Denied
            {
                // RequestDenied is the only description this handler sets.
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.CancelManualBackup_Failed,
                    Description = Description.RequestDenied,
                    Data = data,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else if (header.rescode == 4616) // Manual Backup Failed
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.CancelManualBackup_Failed,
                    Data = data,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
            else
            {
                // Unlisted codes fail the same way as code 4616.
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.CancelManualBackup_Failed,
                    Data = data,
                    Command = header.command,
                    SubCommand = header.command_sub
                });
            }
        }

        #endregion

        #region Delete Recording Files

        /// <summary>
        /// Handles the recording-file deletion reply. RESULT_CODE_SUCCESS gives
        /// DeleteRecordingFiles_OK with the payload attached. Any other code gives
        /// DeleteRecordingFiles_Failed without Data.
        /// </summary>
        private void OnResultToDeleteRecordingFiles(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header;
            byte[] data;
            DeviceEventArgs e;

            header = packet.PacketHeader;
            if (header.rescode == (uint)ResultCodeEnum.RESULT_CODE_SUCCESS)
            {
                data = new byte[header.length];
                Array.Copy(packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), data, 0, data.Length);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeleteRecordingFiles_OK;
                e.Data = data;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else
            {
                // The failure path skips the payload copy, so header.length is not used here.
                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeleteRecordingFiles_Failed;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
        }

        #endregion

        #region Auto Disk Distribution

        /// <summary>
        /// Handles the automatic disk distribution reply. On success the objects in the payload are
        /// parsed, merged into the session's object state, and sent as the event's Data. On failure
        /// nothing is parsed or merged and no Data is attached.
        /// </summary>
        private void OnResultToRequestAutoDiskDistribution(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header;
            List<VNP_BASE_UNIT> objList;
            List<VideoInfo> videoInfoList;
            byte[] data;
            DeviceEventArgs e;

            header = packet.PacketHeader;

            if (header.rescode == (uint)ResultCodeEnum.RESULT_CODE_SUCCESS)
            {
                objList = new List<VNP_BASE_UNIT>();
                videoInfoList = new List<VideoInfo>();

                // The parse length comes from PacketStreamLength minus the header size, not from
                // header.length. For a 300-byte stream with an H-byte header, ParseList reads 300
                // − H bytes starting at offset H.
                ParseList(ref objList, ref videoInfoList, packet.PacketStream,
                    Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));
                // The merge runs before FireResponse and is keyed by the sub-command.
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.AutoDiskDistribution_OK;
                // Data here is the parsed List of VNP_BASE_UNIT rather than a byte array, so
                // listeners must cast it accordingly.
                e.Data = objList;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else
            {
                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.AutoDiskDistribution_Failed;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
        }

        #endregion

        #region Request Device Connection

        /// <summary>
        /// Handles the device connection reply. Unlike the other handlers, this one parses the
        /// object list before looking at rescode. Every branch, failures included, therefore merges
        /// the parsed objects into the session state and sends them as Data. The branches differ in
        /// ResponseCode and Description.
        /// </summary>
        private void OnResultToRequestDeviceConnection(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header;
            List<VNP_BASE_UNIT> objList;
            List<VideoInfo> videoInfoList;
            DeviceEventArgs e;

            header = packet.PacketHeader;

            objList = new List<VNP_BASE_UNIT>();
            videoInfoList = new List<VideoInfo>();
            // The parse length is the stream length minus the header size, as in the
            // disk-distribution handler. A malformed list affects every outcome because the parse
            // happens first.
            ParseList(ref objList, ref videoInfoList,
                packet.PacketStream, Marshal.SizeOf(typeof(VNP_CMD_HEADER)), packet.PacketStreamLength - Marshal.SizeOf(typeof(VNP_CMD_HEADER)));

            // Zero is the only success code here. Each listed ResultCodeEnum value below maps to
            // DeviceConnection_Failed with its own Description.
            if (header.rescode == 0)
            {
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_OK;
                e.Data = objList;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_USER_NOT_FOUND)
            {
                // Even on a failed login, objects the device returned are still merged.
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.UserNotFound;
                e.Data = objList;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_PASSWORD_INVALID)
            {
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.PasswordInvalid;
                e.Data = objList;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_USER_COUNT_EXCEEDED)
            {
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.UserCountExceeded;
                e.Data = objList;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_USER_ALREADY_CONNECTED)
            {
                // The already-connected case merges the returned objects and attaches them like
                // the other failures.
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.UserAlreadyConnected;
                e.Data = objList;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_OBJECT_NOT_EXIST)
            {
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.ObjectNotExist;
                e.Data = objList;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_NOT_CONNECTED)
            {
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.NotConnected;
                e.Data = objList;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_NETWORK_ERROR)
            {
                // A network error is reported with the NetworkError description while the returned
                // objects are still applied.
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.NetworkError;
                e.Data = objList;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_PARAMETER_INVALID)
            {
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.ParameterInvalid;
                e.Data = objList;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_MAC_ADDRESS_MISMATCH)
            {
                // A MAC address mismatch maps to the MacMismatch description.
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.MacMismatch;
                e.Data = objList;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if (header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_DB_ERROR)
            {
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.DBError;
                e.Data = objList;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
            else if(header.rescode == (UInt32)ResultCodeEnum.RESULT_CODE_UNAUTHORIZED_USER_ACCOUNT)
            {
                // The unauthorized-account code reuses the UnauthorizedUserAccount description,
                // which the DDNS handler also sets.
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Description = Description.UnauthorizedUserAccount;
                e.Data = objList;

                FireResponse(e);
            }
            else
            {
                // An unlisted code still merges the objects and fires DeviceConnection_Failed with
                // no Description.
                UpdateObjectList(objList, videoInfoList, header.command_sub);

                e = new DeviceEventArgs();
                e.Seq = header.sequence;
                e.ResponseCode = ResponseCode.DeviceConnection_Failed;
                e.Data = objList;
                e.Command = header.command;
                e.SubCommand = header.command_sub;

                FireResponse(e);
            }
        }

        #endregion

        #region Heartbeat

        /// <summary>
        /// The heartbeat reply only has its header read; no event is fired and no state changes.
        /// </summary>
        private void OnResultToHeartbeat(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header;

            header = packet.PacketHeader;
        }

        #endregion

        #endregion

        #region Utility Methods

        // Record파일 삭제 및 수동 백업 시, 이벤트 타입이 DELETE로 오기 때문에, UpdateObjectList()로 수정해도 문제없음
        // (방어코드이며 사실상 Unused임)
        private List<VNP_BASE_UNIT> UpdateRecordObjectList(List<VNP_BASE_UNIT> objList)
        {
            // Looks up each incoming object in _objList by uid, type and sub_type. It copies the
            // incoming status onto the stored entry, and for cameras also current_disk. It returns
            // the stored entries that matched, in input order. Objects with no match are skipped,
            // so an empty or fully unknown input returns an empty list.
            List<VNP_BASE_UNIT> list = new List<VNP_BASE_UNIT>();
            VNP_BASE_UNIT temp;
            int index;

            // Holding _thisLock keeps the index lookup and the writes to that index together, so
            // _objList cannot shift between them.
            lock (_thisLock)
            {
                foreach (var obj in objList)
                {
                    index = GetObjectIndex(obj.uid, obj.type, obj.sub_type);
                    if (index >= 0)
                    {
                        // This writes to the stored instance in place. Assigning a field through
                        // the list indexer only compiles for a reference type, so every holder of
                        // that object sees the change.
                        _objList[index].status = obj.status;

                        // The casts go through object to reach the VNP_CAMERA field; current_disk
                        // is copied only when the type is VNP_TYPE_CAMERA.
                        if (obj.type == (uint)ObjectType.VNP_TYPE_CAMERA)
                        {
                            ((VNP_CAMERA)(object)_objList[index]).current_disk = ((VNP_CAMERA)(object)obj).current_disk;
                        }

                        // The returned list holds the session's own stored objects, not the
                        // incoming copies.
                        list.Add(_objList[index]);
                    }
                }
            }

            return list;
        }

        // VideoManager API 응답 시 이벤트타입은 ADD, DEL, UPDATE 만 온다.
        // but NTP에서는 특별하게 VNP_COL_DELETE 이벤트타입으로 응답이 온다.
        // VNP_COL_DELETE 이벤트타입의 구조체는 uid만 유효하고 나머지 필드는 무시해도되는걸로 보임.

        private void UpdateObjectList(List<VNP_BASE_UNIT> objList, List<VideoInfo> videoInfoList)
        {
            // Applies a batch of object events to _objList and _videoInfoList. Each object's
            // event_type selects ADD, DELETE or UPDATE handling, and any other event type is
            // ignored. Objects are applied in list order, so a DELETE after an ADD in the same
            // batch removes the object just added.
            int index;
            // One lock covers the whole batch, so no other holder of _thisLock sees a partly
            // applied update across the two lists.
            lock (_thisLock)
            {
                foreach (var obj in objList)
                {
                    // The lambdas below capture currentObj and match children and video infos by
                    // this object's uid.
                    VNP_BASE_UNIT currentObj = obj;

                    // An ADD is appended without checking for an existing entry, so receiving the
                    // same ADD twice leaves two entries.
                    if (currentObj.event_type == (uint)ObjectEventType.VNP_COL_ADD)
                    {
                        _objList.Add(currentObj);

                        // Add Video Info
                        if (currentObj.type == (uint)ObjectType.VNP_TYPE_VIDEO)
                        {
                            // For a video object, every VideoInfo in the batch with a matching
                            // VideoID is copied into the session list. A video with no matching
                            // info adds none.
                            var temp = videoInfoList.FindAll(item => item.VideoID == currentObj.uid);
                            if (temp.Count > 0)
                                _videoInfoList.AddRange(temp);
                        }
                    }
                    else if (currentObj.event_type == (uint)ObjectEventType.VNP_COL_DELETE)
                    {
                        // The lookup uses the whole object, and only the uid is expected to be
                        // meaningful on a delete. If no entry is found, nothing is removed,
                        // including child channels or video infos.
                        index = GetObjectIndex(currentObj);
                        if (index >= 0)
                        {
                            _objList.RemoveAt(index);

                            if (currentObj.type == (uint)ObjectType.VNP_TYPE_CAMERA)
                            {
                                // Deleting a camera also removes every channel whose parent_l_uid
                                // equals the camera's uid.
                                _objList.RemoveAll(item => (item.parent_l_uid == currentObj.uid) && (item.type == (uint)ObjectType.VNP_TYPE_CHANNEL));
                            }
                            // Delete Video Info
                            else if (currentObj.type == (uint)ObjectType.VNP_TYPE_VIDEO)
                            {
                                // Deleting a video removes all of its VideoInfo entries.
                                _videoInfoList.RemoveAll(item => item.VideoID == currentObj.uid);
                            }
                        }
                    }
                    else if (currentObj.event_type == (uint)ObjectEventType.VNP_COL_UPDATE)
                    {
                        // The index is taken before the status check so both branches below can
                        // use it.
                        index = GetObjectIndex(currentObj);

                        // 웹뷰어 정지(402776064) 이벤트 발생
                        // WebViewer 가 서버에 로그인 되었으나 Monitoring 과 WebLookUp 관련 주소로 HTTP Request 가 오지 않는 경우 (웹뷰어 기능 정지), 카메라는 삭제되고 채널은 삭제되지 않는 버그로 인한 방어 코드 추가
                        if (((currentObj.status & (long)ObjectStatusFlag.CAMERA_STATUS_DELETED) != 0) && (currentObj.type == (uint)ObjectType.VNP_TYPE_CAMERA))
                        {
                            // An UPDATE whose status has the CAMERA_STATUS_DELETED bit, on a
                            // camera, acts as a delete of the camera and its channels. If the
                            // camera is unknown, the update is dropped rather than added.
                            if (index >= 0)
                            {
                                _objList.RemoveAt(index);
                                _objList.RemoveAll(item => (item.parent_l_uid == currentObj.uid) && (item.type == (uint)ObjectType.VNP_TYPE_CHANNEL));
                            }
                        }
                        else
                        {
                            // Any other UPDATE is an upsert. A known entry is replaced by the
                            // incoming object as a whole, and an unknown one is appended.
                            if (index >= 0)
                                _objList[index] = currentObj;
                            else
                                _objList.Add(currentObj);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
