/*
 * Handles one client's control connection. Each packet on the wire is a fixed-size
 * CS_HEADER_PACKET, then a UTF-8 JSON body of nBodySize bytes, then an optional binary extension
 * of nExtBodySize bytes. IsDoneRecvPacket frames the byte stream and grows the receive buffer.
 * OnReceived and Request turn a complete packet into a RequestObj, storing any uploaded file under
 * a Temp folder, and pass it to the D_Request delegate. Results come back through OnResponse,
 * OnEvent and OnMedia, which serialize them with the Make*Packet helpers and queue them with
 * BeginSend. The session id and m_nCsPacketType are the state these paths share.
 */
namespace DllCsServerMan
{
    using CommonLib;
    using IManager = CommonLib.IManager;
    using CommonLib.Control;
    using CommonLib.Json;
    using CommonLib.Network;
    using LogLib;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Security;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.Text;

    internal class ControlSession : NetworkLib.BaseSession
    {
        /// <summary>
        /// Receives every parsed request, including the REQ_LOGOUT that OnDisConnected builds.
        /// Request checks it for null before calling it; OnDisConnected calls it without that
        /// check.
        /// </summary>
        private IManager.DeleRequest D_Request;
        /// <summary>
        /// Starts as JSON and is set to JSON again on login and on system-manager assignment.
        /// OnResponse and OnEvent only build a packet while it is JSON.
        /// </summary>
        private CS_PACKET_TYPE m_nCsPacketType = CS_PACKET_TYPE.CS_PACKET_JSON;
        // Largest body + extension a packet may announce (a firmware upload comes in one packet);
        // the receive buffer is grown to it before the bytes arrive.
        private const int MAX_BODY_SIZE = 256 * 1024 * 1024;

        /// <summary>
        /// Req_AssignSystemManager reads the peer address from m_Sock, so the plain TCP constructor
        /// assigns m_Sock itself.
        /// </summary>
        public ControlSession(IManager.DeleRequest _Request, Socket sock) : base(sock)
        {
            base.m_bThreadPool = false;
            base.m_Sock = sock;
            this.D_Request = _Request;
        }

        /// <summary>
        /// The SSL variant passes both the socket and the SslStream to the base and leaves m_Sock
        /// to it.
        /// </summary>
        public ControlSession(IManager.DeleRequest _Request, Socket sock, SslStream stream) : base(sock, stream, NetworkLib.PROTOCOL_TYPE.SSL)
        {
            base.m_bThreadPool = false;
            this.D_Request = _Request;
        }

        /// <summary>
        /// Returns true only once a whole packet is buffered, and sets PacketLength so the base
        /// knows where the packet ends. Example with header size H, nBodySize 100 and nExtBodySize
        /// 20: packetLength is H+120. With RecvLength H+50, Length is raised to H+120 and false is
        /// returned until the rest arrives.
        /// </summary>
        protected override bool IsDoneRecvPacket(NetworkLib.RecvPacket packet)
        {
            int size = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
            // With fewer bytes than one header, the sizes can't be read yet, so the method waits
            // for more data.
            if (packet.RecvLength < size)
            {
                return false;
            }
            try
            {
                CS_HEADER_PACKET header = CS_HEADER_PACKET.Read_BytesToHeader(packet.Buffer);
                // A wrong delimiter means the stream can't be resynchronized to a packet start, so
                // the connection is closed instead of waiting.
                if ((header.delimeter[0] != 'T') || (header.delimeter[1] != 'S') || (header.delimeter[2] != 'M') || (header.delimeter[3] != 0))
                {
                    LogManager.OutputDebugString(1, this, string.Format("[LOG] ConsoleSession::IsDoneRecvPacket() [IP:Port({0}:{1}), MgUID({2})] : Close by Error delimeter", base.strAddress, base.nPort, base.m_Uuid));
                    base.Close();
                    return false;
                }
                // Negative sizes, or a sum above MAX_BODY_SIZE, close the connection. The cast to
                // long keeps the sum of two ints from overflowing before the compare. Example: 200
                // MiB + 100 MiB = 300 MiB > 256 MiB closes.
                if ((header.nBodySize < 0) || (header.nExtBodySize < 0) || (((long)header.nBodySize + header.nExtBodySize) > MAX_BODY_SIZE))
                {
                    LogManager.OutputDebugString(1, this, string.Format("[LOG] ConsoleSession::IsDoneRecvPacket() [IP:Port({0}:{1}), MgUID({2})] : Close by Error body size({3}+{4})", base.strAddress, base.nPort, base.m_Uuid, header.nBodySize, header.nExtBodySize));
                    base.Close();
                    return false;
                }
                // The check above keeps this sum within MAX_BODY_SIZE plus the header, so it can't
                // overflow an int.
                int packetLength = size + header.nBodySize + header.nExtBodySize;
                if (packet.RecvLength < packetLength)
                {
                    // The buffer only grows, never shrinks, so the remaining bytes of a large
                    // packet fit as they arrive.
                    if (packet.Length < packetLength)
                    {
                        packet.Length = packetLength;
                    }
                    return false;
                }
                packet.PacketLength = packetLength;
            }
            catch (Exception exception)
            {
                // A parse exception only logs and returns false. The connection stays open and the
                // check runs again on the next read.
                string msg = "[EXCEPTION] RemoteSession.IsDoneRecvPacket() : " + exception.Message;
                LogManager.OutputDebugString(msg, SUB_LOG_TYPE.ERROR);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Packs a manager result for this client according to its command and queues it
        /// asynchronously. The method returns 0 whether or not anything was sent; exceptions are
        /// logged and swallowed.
        /// </summary>
        public int OnResponse(RequestObj ResObj)
        {
            byte[] buffer = null;
            NetworkLib.SendPacket packet = null;
            try
            {
                // The header built from ResObj carries this session's id, whatever id the manager
                // left on the object.
                ResObj.m_nSessID = base.m_nSessID;
                if (this.m_nCsPacketType == CS_PACKET_TYPE.CS_PACKET_JSON)
                {
                    switch (ResObj.m_nCommand)
                    {
                        // A refused login ID is sent with the synchronous Send, so the refusal is
                        // on the wire before Close ends the session. Any other login result goes
                        // out through the shared BeginSend below.
                        case REQ_TYPE.REQ_LOGIN:
                            buffer = this.MakeResponsePacket(ResObj, MessageType.CSCommJsonPacket);
                            if (ResObj.m_nResCode == RES_CODE.RES_INVALID_LOGIN_ID)
                            {
                                // The refusal is sent before the session is closed.
                                base.Send(new NetworkLib.SendPacket(base.Client, buffer));
                                base.Close();
                                return 0;
                            }
                            break;

                        case REQ_TYPE.REQ_GET_STATUS:
                        case REQ_TYPE.REQ_GET_CAPABILITY:
                            // The data list is replaced on ResObj itself, keeping only node,
                            // device and channel items. Any other data the manager attached is not
                            // serialized.
                            ResObj.m_lstData = ResObj.m_lstData.FindAll(obj => ((obj.DataType == DATA_TYPE.DATA_NODE) || (obj.DataType == DATA_TYPE.DATA_DEVICE)) || (obj.DataType == DATA_TYPE.DATA_CHANNEL));
                            // The four live-open, play-open and talk sub commands use the
                            // node-channel-list message type. Every other sub command uses the
                            // container type.
                            if (((ResObj.m_nSubCommand == SUB_REQ_TYPE.SUB_LIVE_OPEN_PAI) || (ResObj.m_nSubCommand == SUB_REQ_TYPE.SUB_LIVE_OPEN_PU)) || ((ResObj.m_nSubCommand == SUB_REQ_TYPE.SUB_PLAY_OPEN) || (ResObj.m_nSubCommand == SUB_REQ_TYPE.SUB_LIVE_TALK)))
                            {
                                buffer = this.MakeResponsePacket(ResObj, MessageType.CSNodeChannelListPacket);
                            }
                            else
                            {
                                buffer = this.MakeResponsePacket(ResObj, MessageType.CSContainer);
                            }
                            break;

                        case REQ_TYPE.REQ_LIVE_GET_SOURCE:
                        case REQ_TYPE.REQ_PLAYBACK_GET_SOURCE:
                        case REQ_TYPE.REQ_GET_NODE_STATUS:
                            ResObj.m_lstData = ResObj.m_lstData.FindAll(obj => ((obj.DataType == DATA_TYPE.DATA_NODE) || (obj.DataType == DATA_TYPE.DATA_DEVICE)) || (obj.DataType == DATA_TYPE.DATA_CHANNEL));
                            buffer = this.MakeResponsePacket(ResObj, MessageType.CSContainer);
                            break;

                        case REQ_TYPE.REQ_ACTIVATE_OFFLINE_EVENT:
                            // Only the activate sub command gets the offline-events message type;
                            // other sub commands fall back to the container type.
                            if (ResObj.m_nSubCommand == SUB_REQ_TYPE.SUB_ACTIVATE_OFFLINE_EVENT)
                            {
                                buffer = this.MakeResponsePacket(ResObj, MessageType.CSActive_OfflineEvents);
                            }
                            else
                            {
                                buffer = this.MakeResponsePacket(ResObj, MessageType.CSContainer);
                            }
                            break;

                        case REQ_TYPE.REQ_GET_NODE_CHANNEL_INFO:
                            buffer = this.MakeResponsePacket(ResObj, MessageType.CSNodeChannelListPacket);
                            break;

                        case REQ_TYPE.REQ_GET_NODE_DEVICE_CHANNEL_INFO:
                        case REQ_TYPE.REQ_ASSIGN_SYSTEM_MANAGER:
                            // Filtered like the status case, but always serialized as a
                            // node-channel list, whatever the sub command.
                            ResObj.m_lstData = ResObj.m_lstData.FindAll(obj => ((obj.DataType == DATA_TYPE.DATA_NODE) || (obj.DataType == DATA_TYPE.DATA_DEVICE)) || (obj.DataType == DATA_TYPE.DATA_CHANNEL));
                            buffer = this.MakeResponsePacket(ResObj, MessageType.CSNodeChannelListPacket);
                            break;

                        // This group gets the same generic JSON packing as the default branch.
                        case REQ_TYPE.REQ_DEACTIVATE_OFFLINE_EVENT:
                        case REQ_TYPE.REQ_LIVE_TRANSCODE:
                        case REQ_TYPE.REQ_RESET_PASSWORD:
                        case REQ_TYPE.REQ_SAVE_USER_FORMAT_FILTER:
                        case REQ_TYPE.REQ_GET_LOG:
                        case REQ_TYPE.REQ_TALK_SESSION_START:
                     // case REQ_TYPE.REQ_TALK_SESSION_END:   (the same command as START: CMD_MEDIA_TALK)
                        case REQ_TYPE.REQ_PTZ_CONTROL:
                        case REQ_TYPE.REQ_IO_CONTROL:
                        case REQ_TYPE.REQ_SEARCH_PLAY:
                        case REQ_TYPE.REQ_DIGITAL_ZOOM:
                        case REQ_TYPE.REQ_PTZ_AUTO_PATROL:
                        case REQ_TYPE.REQ_PTZ_GET_POSITION:
                        case REQ_TYPE.REQ_PTZ_SET_POSITION:
                        case REQ_TYPE.REQ_PTZ_PRESET_CONTROL:
                        case REQ_TYPE.REQ_PTZ_PRIVACYMASK_CONTROL:
                        case REQ_TYPE.REQ_BACKUP_START:
                        case REQ_TYPE.REQ_BKUP_GET_PROGRESS:
                        case REQ_TYPE.REQ_PAI_SAVE:
                        case REQ_TYPE.REQ_GET_USER_FORMAT_FILTER:
                        case REQ_TYPE.REQ_BACKUPVIEW_START:
                        case REQ_TYPE.REQ_BACKUPVIEW_STOP:
                        case REQ_TYPE.REQ_CONFIG_CHANGED:
                        case REQ_TYPE.REQ_GET_ASSIGN_SYSTEM_MANAGER:
                        case REQ_TYPE.REQ_PAI_START:
                        case REQ_TYPE.REQ_PAI_STOP:
                        case REQ_TYPE.REQ_TIME_SYNC:
                        case REQ_TYPE.REQ_CHANGE_RECORDING_MODE:
                        case REQ_TYPE.REQ_PU_PROFILELIST_SAVE:
                        case REQ_TYPE.REQ_GET_LOGGED_LOG_FILTER:
                        case REQ_TYPE.REQ_PU_PAPROFILE_CHANGED:
                        case REQ_TYPE.REQ_LIVE_PLAYER_OPTION_CHANGED:
                        case REQ_TYPE.REQ_PAI_PROFILE_SAVE:
                        case REQ_TYPE.REQ_LIVE_OPEN_PU:
                        case REQ_TYPE.REQ_LIVE_OPEN_PAI:
                        case REQ_TYPE.REQ_PLAY_OPEN:
                        case REQ_TYPE.REQ_PLAY_CLOSE:
                        case REQ_TYPE.REQ_CLOSE_PLAY_LIVE:
                        case REQ_TYPE.REQ_GET_USER_INFO:
                        case REQ_TYPE.REQ_GET_SITE_MAKER_INFO:
                        case REQ_TYPE.REQ_GET_SITE_MODEL_INFO:
                        case REQ_TYPE.REQ_IMPORT_NODE_INFO:
                        case REQ_TYPE.REQ_SITE_LOGIN:
                        case REQ_TYPE.REQ_GET_AUTOMAPPING_FAIL:
                        case REQ_TYPE.REQ_GET_METASERVERDB_INFO:
                        case REQ_TYPE.REQ_GET_CONFIGHISTORY_INFO:
                        case REQ_TYPE.REQ_GET_CONFIGHISTORY_LAST_INFO:
                        case REQ_TYPE.REQ_GET_LIVE_VIEW_LAST_CH:
                        case REQ_TYPE.REQ_GET_NODE_STATUS_LIGHT:
                        case REQ_TYPE.REQ_GET_SERVER_STATUS:
                            buffer = this.MakeResponsePacket(ResObj, MessageType.CSCommJsonPacket);
                            break;

                        case REQ_TYPE.REQ_GET_THUMBNAIL:
                        {
                            // The image becomes the binary extension after the JSON. The cast
                            // expects a Thumbnail as the first data item; if it isn't one, the
                            // catch logs the error and nothing is sent.
                            byte[] btImage = ((Thumbnail) ResObj.m_lstData[0]).m_btImage;
                            buffer = this.MakeResponsePacket(ResObj, btImage, MessageType.CSCommJsonPacket);
                            break;
                        }
                        case REQ_TYPE.REQ_GET_CONFIG_IMPORT:
                        case REQ_TYPE.REQ_UPGRADE_SM:
                            buffer = this.MakeResponsePacket(ResObj, MessageType.CSCommJsonPacket);
                            break;

                        // On failure only the JSON is returned. On success the exported file is
                        // appended as the extension.
                        case REQ_TYPE.REQ_GET_CONFIG_EXPORT:
                        {
                            CfgExport export = (CfgExport) ResObj.m_lstData[0];
                            if (ResObj.m_nResCode == RES_CODE.RES_FAILED)
                            {
                                buffer = this.MakeResponsePacket(ResObj, MessageType.CSCommJsonPacket);
                            }
                            else
                            {
                                if ((export.m_strFileName != null) && File.Exists(export.m_strFileName))
                                {
                                    using (FileStream stream = new FileStream(export.m_strFileName, FileMode.Open, FileAccess.Read))
                                    {
                                        // The size is stored before MakeResponseFilePacket
                                        // serializes the data list, so the JSON announces the same
                                        // length that the extension has.
                                        export.m_nFileSize = (uint) stream.Length;
                                        stream.Close();
                                    }
                                }
                                buffer = this.MakeResponseFilePacket(ResObj, export.m_strFileName, MessageType.CSCommJsonPacket);
                            }
                            break;
                        }
                        case REQ_TYPE.REQ_GET_MEDIA_CONFIG:
                        {
                            MediaServerConfig config = (MediaServerConfig) ResObj.m_lstData[0];
                            // A null binary part becomes an empty array, which MakeResponsePacket
                            // treats as no extension.
                            byte[] btData = (config.m_btMsBinaryData == null) ? new byte[0] : config.m_btMsBinaryData;
                            buffer = this.MakeResponsePacket(ResObj, btData, MessageType.CSCommJsonPacket);
                            break;
                        }
                        default:
                            buffer = this.MakeResponsePacket(ResObj, MessageType.CSCommJsonPacket);
                            break;
                    }
                    // A null buffer sends nothing. The client then gets no reply for that request.
                    if (buffer != null)
                    {
                        packet = new NetworkLib.SendPacket(base.Client, buffer);
                        base.BeginSend(packet, true);
                    }
                    return 0;
                }
                if (buffer != null)
                {
                    packet = new NetworkLib.SendPacket(base.Client, buffer);
                    base.BeginSend(packet, true);
                }
            }
            catch (Exception exception)
            {
                string msg = "[EXCEPTION] RemoteSession.OnResponse : " + exception.Message + exception.StackTrace;
                LogManager.OutputDebugString(msg, SUB_LOG_TYPE.ERROR);
            }
            return 0;
        }

        public CommonLib.RequestObj Req_AssignSystemManager(CS_HEADER_PACKET header, string strJson)
        {
            CommonLib.RequestObj obj2 = this.MakeRequestObject(header, strJson);
            // Casts the first data item. An empty list or another type throws here, out of
            // Request.
            SmAssignInfo info = (SmAssignInfo) obj2.m_lstData[0];
            if ((info.m_strAddress == "127.0.0.1") || info.m_strAddress.StartsWith("169.254", StringComparison.Ordinal))
            {
                string str = string.Format("Req_AssignSystemManager : SM Address is ({0}),", info.m_strAddress);
                info.m_strAddress = ((IPEndPoint) this.m_Sock.RemoteEndPoint).Address.ToString();
                str = str + string.Format("Read from socket IP is {0}. It is changed.", info.m_strAddress);
                LogManager.OutputDebugString(1, this, str);
            }
            LogManager.OutputDebugString(1, this, string.Format("Req_AssignSystemManager : SM Address({0}), Port({1}), SiteUuid({2})", info.m_strAddress, info.m_nPort, info.m_nSiteGuid));
            return obj2;
        }

        /// <summary>
        /// Sets the export file's path in Temp under the configured Path, or directly under c:\
        /// when Path is empty. It returns null, so the request is dropped, when the data isn't a
        /// CfgExport or the name leads outside that folder.
        /// </summary>
        public CommonLib.RequestObj Req_ConfigExport(CS_HEADER_PACKET header, string strJson)
        {
            CommonLib.RequestObj obj2 = this.MakeRequestObject(header, strJson);
            if ((obj2.m_lstData.Count == 0) || (obj2.m_lstData[0].GetType() != typeof(CfgExport)))
            {
                return null;
            }
            CfgExport export = (CfgExport) obj2.m_lstData[0];
            string str = CommonLib.SystemConfig.GetValue("Path", "");
            if (str.Length > 0)
            {
                if (!Directory.Exists(str + @"\Temp"))
                {
                    Directory.CreateDirectory(str + @"\Temp");
                }
                export.m_strFileName = string.Format(@"{0}\Temp\{1}", str, export.FileName);
            }
            else
            {
                export.m_strFileName = string.Format(@"c:\{0}", export.FileName);
            }
            // Rejects names that resolve outside the folder. Example: Path D:\App and FileName
            // ..\..\x.ini give D:\x.ini, which doesn't start with D:\App\Temp\, so null is
            // returned.
            if (!IsInFolder((str.Length > 0) ? (str + @"\Temp") : @"c:\", export.m_strFileName))
            {
                return null;
            }
            return obj2;
        }

        /// <summary>
        /// Copies the extension bytes into btData and sets the import path; the fallback is c:\Temp
        /// here, unlike export's c:\. The data is returned null, as for export, when it isn't a
        /// CfgImport or escapes the folder.
        /// </summary>
        public CommonLib.RequestObj Req_ConfigImport(CS_HEADER_PACKET header, NetworkLib.RecvPacket packet, string strJson)
        {
            byte[] btData = new byte[0];
            CommonLib.RequestObj obj2 = this.MakeRequestObject(header, packet.Buffer, strJson, ref btData);
            if ((obj2.m_lstData.Count == 0) || (obj2.m_lstData[0].GetType() != typeof(CfgImport)))
            {
                return null;
            }
            CfgImport import = (CfgImport) obj2.m_lstData[0];
            string str = CommonLib.SystemConfig.GetValue("Path", "");
            if (str.Length > 0)
            {
                if (!Directory.Exists(str + @"\Temp"))
                {
                    Directory.CreateDirectory(str + @"\Temp");
                }
                import.m_strFileName = string.Format(@"{0}\Temp\{1}", str, import.FileName);
            }
            else
            {
                import.m_strFileName = string.Format(@"c:\Temp\{0}", import.FileName);
            }
            if (!IsInFolder((str.Length > 0) ? (str + @"\Temp") : @"c:\Temp", import.m_strFileName))
            {
                return null;
            }
            // The file is written only when the announced size matches the received bytes.
            // Example: m_nFileSize 1000 with 1000 extension bytes is saved; 1000 with an empty
            // extension is not, yet the request is still forwarded.
            if ((long) import.m_nFileSize == btData.Length)
            {
                CommonLib.CommUtil.SaveFile(import.m_strFileName, btData, 0, btData.Length);
            }
            return obj2;
        }

        /// <summary>
        /// Heartbeats of type 0 end here: null is returned, so the manager never sees them and no
        /// reply is built. Any other type is forwarded.
        /// </summary>
        public CommonLib.RequestObj Req_HeartBeat(CS_HEADER_PACKET header, string strJson)
        {
            CommonLib.RequestObj obj2 = this.MakeRequestObject(header, strJson);
            HeartBeat beat = (HeartBeat) obj2.m_lstData[0];
            if (beat.m_nHeartbeatType != 0)
            {
                return obj2;
            }
            return null;
        }

        /// <summary>
        /// Places the upgrade file in Temp, with the same type and folder checks as config import.
        /// </summary>
        public CommonLib.RequestObj Req_SwUpdate(CS_HEADER_PACKET header, NetworkLib.RecvPacket packet, string strJson)
        {
            byte[] btData = new byte[0];
            CommonLib.RequestObj obj2 = this.MakeRequestObject(header, packet.Buffer, strJson, ref btData);
            if ((obj2.m_lstData.Count == 0) || (obj2.m_lstData[0].GetType() != typeof(SwUpgrade)))
            {
                return null;
            }
            SwUpgrade upgrade = (SwUpgrade) obj2.m_lstData[0];
            string str = CommonLib.SystemConfig.GetValue("Path", "");
            if (str.Length > 0)
            {
                if (!Directory.Exists(str + @"\Temp"))
                {
                    Directory.CreateDirectory(str + @"\Temp");
                }
                upgrade.m_strFileName = string.Format(@"{0}\Temp\{1}", str, upgrade.FileName);
            }
            else
            {
                upgrade.m_strFileName = string.Format(@"c:\Temp\{0}", upgrade.FileName);
            }
            if (!IsInFolder((str.Length > 0) ? (str + @"\Temp") : @"c:\Temp", upgrade.m_strFileName))
            {
                return null;
            }
            // With m_bIsSendFile set, an existing file of that name is kept and not overwritten,
            // and a size mismatch skips the write. Without it, the file must already exist, or the
            // request carries RES_NO_FILE to the manager.
            if (upgrade.m_bIsSendFile)
            {
                if (!CommonLib.CommUtil.IsExistsFile(upgrade.m_strFileName) && ((long) upgrade.m_nFileSize == btData.Length))
                {
                    CommonLib.CommUtil.SaveFile(upgrade.m_strFileName, btData, 0, btData.Length);
                }
            }
            else if (!CommonLib.CommUtil.IsExistsFile(upgrade.m_strFileName))
            {
                obj2.m_nResCode = RES_CODE.RES_NO_FILE;
            }
            return obj2;
        }

        /// <summary>
        /// Both paths are normalized with GetFullPath so that .. segments are resolved before the
        /// prefix test. The added separator stops C:\Temp2\a from matching base C:\Temp; C:\Temp\a
        /// matches C:\Temp\. The compare ignores case, and any exception from a malformed path
        /// counts as outside.
        /// </summary>
        private static bool IsInFolder(string strFolder, string strFileName)
        {
            try
            {
                string strBase = Path.GetFullPath(strFolder);
                if (!strBase.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    strBase += Path.DirectorySeparatorChar;
                }
                string strFull = Path.GetFullPath(strFileName);
                return strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends on the caller's thread, then lets OnSent dispose the packet.
        /// </summary>
        private int SendEx(NetworkLib.SendPacket packet)
        {
            int retVal = base.Send(packet);
            this.OnSent(packet);
            return retVal;
        }

        /// <summary>
        /// The bytes must already form a complete header-plus-body packet; they are queued
        /// unchanged. The method always returns 0.
        /// </summary>
        public int SendPacket(byte[] btPacket)
        {
            NetworkLib.SendPacket packet = new NetworkLib.SendPacket(base.Client, btPacket);
            base.BeginSend(packet, true);
            return 0;
        }

        /// <summary>
        /// Packs a manager event like OnResponse does. An event type not listed in the switch
        /// leaves buffer null and sends nothing.
        /// </summary>
        public int OnEvent(EventObj EvtObj)
        {
            byte[] buffer = null;
            NetworkLib.SendPacket packet = null;
            try
            {
                EvtObj.m_nSessID = base.m_nSessID;
                if (this.m_nCsPacketType == CS_PACKET_TYPE.CS_PACKET_JSON)
                {
                    switch (EvtObj.m_nCommand)
                    {
                        case EVENT_TYPE.EVENT_NODE_STATE:
                        case EVENT_TYPE.EVENT_CHANNEL_STATE:
                        case EVENT_TYPE.EVENT_RECORD_STATE:
                            // Filters the event's own list in place to node, device and channel
                            // items.
                            EvtObj.m_lstData = EvtObj.m_lstData.FindAll(obj => ((obj.DataType == DATA_TYPE.DATA_NODE) || (obj.DataType == DATA_TYPE.DATA_DEVICE)) || (obj.DataType == DATA_TYPE.DATA_CHANNEL));
                            buffer = this.MakeEventPacket(EvtObj, MessageType.CSContainer);
                            break;

                        case EVENT_TYPE.EVENT_OFFLINE_TIME_RULE_EVENT:
                        case EVENT_TYPE.EVENT_CONFIG_CHANGED:
                        case EVENT_TYPE.CHANNEL_INFO_UPDATED:   // devices found by a scan, channels changed at connect
                            buffer = this.MakeEventPacket(EvtObj, MessageType.CSCommJsonPacket);
                            break;

                        case EVENT_TYPE.EVENT_ALARM_IN:
                        case EVENT_TYPE.EVENT_ALARM_OUT:
                            buffer = this.MakeEventPacket(EvtObj, MessageType.CSEventContainer);
                            break;

                        case EVENT_TYPE.RES_TIME_SYNC:
                        case EVENT_TYPE.RES_CHANGE_RECORDING_MODE:
                        case EVENT_TYPE.RES_SERVER_STATE_CHANGED:
                        case EVENT_TYPE.RES_MEDIA_CONFIG_DELETED:
                        case EVENT_TYPE.RES_MEDIA_SERVER_CONNECTED:
                        case EVENT_TYPE.RES_MEDIA_SERVER_DISCONNECTED:
                        case EVENT_TYPE.RES_MEDIA_SERVER_STATE:
                            buffer = this.MakeEventPacket(EvtObj, MessageType.CSCommJsonPacket);
                            break;

                        case EVENT_TYPE.RES_MEDIA_CONFIG_CHANGED:
                        {
                            // The configuration's binary part becomes the extension; when it is
                            // null, an empty array means JSON only.
                            MediaServerConfig config = (MediaServerConfig) EvtObj.m_lstData[0];
                            byte[] btExtData = (config.m_btMsBinaryData == null) ? new byte[0] : config.m_btMsBinaryData;
                            buffer = this.MakeEventPacket(EvtObj, btExtData, MessageType.CSCommJsonPacket);
                            break;
                        }
                        case EVENT_TYPE.RES_MEDIA_CONFIG_SYNC_START:
                        case EVENT_TYPE.RES_MEDIA_CONFIG_SYNC_END:
                            buffer = this.MakeEventPacket(EvtObj, MessageType.CSEventContainer);
                            break;
                    }
                    if (buffer != null)
                    {
                        packet = new NetworkLib.SendPacket(base.Client, buffer);
                        base.BeginSend(packet, true);
                    }
                    return 0;
                }
                packet = new NetworkLib.SendPacket(base.Client, buffer);
                base.BeginSend(packet, true);
            }
            catch (Exception exception)
            {
                string msg = "[EXCEPTION] RemoteSession.OnEvent : " + exception.Message;
                LogManager.OutputDebugString(msg, SUB_LOG_TYPE.ERROR);
            }
            return 0;
        }

        /// <summary>
        /// Marshals the whole MediaObj with this session's id into one packet. A null result
        /// returns -1; otherwise the method returns 0.
        /// </summary>
        public int OnMedia(MediaObj MedObj)
        {
            byte[] buffer = null;
            NetworkLib.SendPacket packet = null;
            try
            {
                if ((buffer = CS_HEADER_PACKET.Marshal_ObjectToBytes(MedObj, typeof(MediaObj), base.m_nSessID)) == null)
                {
                    return -1;
                }
                packet = new NetworkLib.SendPacket(base.Client, buffer);
            }
            catch (Exception exception)
            {
                string msg = "[EXCEPTION] RemoteSession.OnMedia : " + exception.Message;
                LogManager.OutputDebugString(msg, SUB_LOG_TYPE.ERROR);
            }
            base.BeginSend(packet, false);
            return 0;
        }

        /// <summary>
        /// Builds a RequestObj for the command. Commands that carry binary data get the extension
        /// bytes copied out of the packet; file commands go through the Req_* helpers. Whatever
        /// object is not null goes to the manager.
        /// </summary>
        public void Request(CS_HEADER_PACKET header, NetworkLib.RecvPacket packet, string strJson)
        {
            CommonLib.RequestObj reqObj = null;
            switch (((REQ_TYPE) header.nCommand))
            {
                case REQ_TYPE.REQ_LOGIN:
                    // Login resets the session to JSON handling before the request is built.
                    this.m_nCsPacketType = CS_PACKET_TYPE.CS_PACKET_JSON;
                    reqObj = this.MakeRequestObject(header, strJson);
                    break;

                case REQ_TYPE.REQ_GET_NODE_CHANNEL_INFO:
                case REQ_TYPE.REQ_LIVE_GET_SOURCE:
                case REQ_TYPE.REQ_GET_NODE_DEVICE_CHANNEL_INFO:
                case REQ_TYPE.REQ_ACTIVATE_OFFLINE_EVENT:
                case REQ_TYPE.REQ_GET_STATUS:
                case REQ_TYPE.REQ_PLAYBACK_GET_SOURCE:
                case REQ_TYPE.REQ_GET_SERVER_CONFIG:
                case REQ_TYPE.REQ_GET_SITE_INFO:
                case REQ_TYPE.REQ_GET_CAPABILITY:
                case REQ_TYPE.REQ_GET_NODE_STATUS:
                    reqObj = this.MakeRequestObject(header, strJson);
                    break;

                case REQ_TYPE.REQ_ASSIGN_SYSTEM_MANAGER:
                    this.m_nCsPacketType = CS_PACKET_TYPE.CS_PACKET_JSON;
                    reqObj = this.Req_AssignSystemManager(header, strJson);
                    break;

                case REQ_TYPE.REQ_RESET_PASSWORD:
                case REQ_TYPE.REQ_SAVE_USER_FORMAT_FILTER:
                case REQ_TYPE.REQ_PAI_SAVE:
                case REQ_TYPE.REQ_GET_USER_FORMAT_FILTER:
                    reqObj = this.MakeRequestObject(header, strJson);
                    break;

                case REQ_TYPE.REQ_TALK_SESSION_START:
             // case REQ_TYPE.REQ_TALK_SESSION_END:   (the same command as START: CMD_MEDIA_TALK)
                {
                    byte[] destinationArray = new byte[0];
                    // The extension carries the talk audio frame. It is attached to the
                    // MediaTalkCtrl only when the JSON produced an object.
                    reqObj = this.MakeRequestObject(header, packet.Buffer, strJson, ref destinationArray);
                    if (reqObj != null)
                    {
                        MediaTalkCtrl ctrl = (MediaTalkCtrl) reqObj.m_lstData[0];
                        ctrl.m_btFrameData = destinationArray;
                    }
                    break;
                }
                case REQ_TYPE.REQ_DEACTIVATE_OFFLINE_EVENT:
                case REQ_TYPE.REQ_LIVE_TRANSCODE:
                case REQ_TYPE.REQ_GET_LOG:
                case REQ_TYPE.REQ_PTZ_CONTROL:
                case REQ_TYPE.REQ_IO_CONTROL:
                case REQ_TYPE.REQ_SEARCH_PLAY:
                case REQ_TYPE.REQ_DIGITAL_ZOOM:
                case REQ_TYPE.REQ_PTZ_AUTO_PATROL:
                case REQ_TYPE.REQ_PTZ_GET_POSITION:
                case REQ_TYPE.REQ_PTZ_SET_POSITION:
                case REQ_TYPE.REQ_PTZ_PRESET_CONTROL:
                case REQ_TYPE.REQ_PTZ_PRIVACYMASK_CONTROL:
                case REQ_TYPE.REQ_BACKUP_START:
                case REQ_TYPE.REQ_BKUP_GET_PROGRESS:
                case REQ_TYPE.REQ_BACKUPVIEW_START:
                case REQ_TYPE.REQ_BACKUPVIEW_STOP:
                case REQ_TYPE.REQ_CONFIG_CHANGED:
                case REQ_TYPE.REQ_PAI_START:
                case REQ_TYPE.REQ_PAI_STOP:
                case REQ_TYPE.REQ_TIME_SYNC:
                case REQ_TYPE.REQ_CHANGE_RECORDING_MODE:
                case REQ_TYPE.REQ_PU_PROFILELIST_SAVE:
                case REQ_TYPE.REQ_GET_LOGGED_LOG_FILTER:
                case REQ_TYPE.REQ_PU_PAPROFILE_CHANGED:
                case REQ_TYPE.REQ_LIVE_PLAYER_OPTION_CHANGED:
                case REQ_TYPE.REQ_PAI_PROFILE_SAVE:
                case REQ_TYPE.REQ_LIVE_OPEN_PU:
                case REQ_TYPE.REQ_LIVE_OPEN_PAI:
                case REQ_TYPE.REQ_PLAY_OPEN:
                case REQ_TYPE.REQ_PLAY_CLOSE:
                case REQ_TYPE.REQ_CLOSE_PLAY_LIVE:
                case REQ_TYPE.REQ_GET_USER_INFO:
                case REQ_TYPE.REQ_GET_SITE_MAKER_INFO:
                case REQ_TYPE.REQ_GET_SITE_MODEL_INFO:
                case REQ_TYPE.REQ_IMPORT_NODE_INFO:
                case REQ_TYPE.REQ_SITE_LOGIN:
                case REQ_TYPE.REQ_GET_AUTOMAPPING_FAIL:
                case REQ_TYPE.REQ_GET_METASERVERDB_INFO:
                case REQ_TYPE.REQ_GET_CONFIGHISTORY_INFO:
                case REQ_TYPE.REQ_GET_CONFIGHISTORY_LAST_INFO:
                case REQ_TYPE.REQ_GET_LIVE_VIEW_LAST_CH:
                case REQ_TYPE.REQ_GET_THUMBNAIL:
                case REQ_TYPE.REQ_GET_NODE_STATUS_LIGHT:
                case REQ_TYPE.REQ_GET_SERVER_STATUS:
                    reqObj = this.MakeRequestObject(header, strJson);
                    break;

                case REQ_TYPE.REQ_UPGRADE_SM:
                    reqObj = this.Req_SwUpdate(header, packet, strJson);
                    break;

                case REQ_TYPE.REQ_GET_CONFIG_IMPORT:
                    reqObj = this.Req_ConfigImport(header, packet, strJson);
                    break;

                case REQ_TYPE.REQ_GET_CONFIG_EXPORT:
                    reqObj = this.Req_ConfigExport(header, strJson);
                    break;

                case REQ_TYPE.REQ_GET_MEDIA_CONFIG:
                {
                    byte[] btMsData = new byte[0];
                    // The binary media-server data travels as the extension and is attached to the
                    // parsed MediaServerConfig.
                    reqObj = this.MakeRequestObject(header, packet.Buffer, strJson, ref btMsData);
                    if (reqObj != null)
                    {
                        MediaServerConfig config = (MediaServerConfig) reqObj.m_lstData[0];
                        config.m_btMsBinaryData = btMsData;
                    }
                    break;
                }
                case REQ_TYPE.REQ_HEARTBEAT:
                    reqObj = this.Req_HeartBeat(header, strJson);
                    break;

                default:
                    reqObj = this.MakeRequestObject(header, strJson);
                    break;
            }
            // Null results are not forwarded: a rejected file path, a type-0 heartbeat, or a JSON
            // body of null.
            if ((reqObj != null) && (this.D_Request != null))
            {
                this.D_Request(ref reqObj);
            }
        }

        /// <summary>
        /// Called when the send buffer is blocked. The session is closed, not left to queue more,
        /// and the pending queue count is logged.
        /// </summary>
        public override void OnBlockSendBuffer()
        {
            LogManager.OutputDebugString(1, this, string.Format("ControlSession::OnBlockSendBuffer : SessID{0}, SendQueueCount{1},Socket wiil be disconnected!", base.m_nSessID, base.m_SendQueue.Count), SUB_LOG_TYPE.ERROR);
            base.Close();
        }

        public override void OnConnected(int nErrCode, object state)
        {
            // Both socket buffers are set to 0x10000, that is 65536 bytes.
            base.nSendSockBufferSize = 0x10000;
            base.nRecvSockBufferSize = 0x10000;
        }

        public override void OnDisConnected()
        {
            // Reports a logout with this session's id, so the manager hears of every disconnect
            // even without a logout request.
            CommonLib.RequestObj obj2 = new CommonLib.RequestObj(REQ_TYPE.REQ_LOGOUT);
            obj2.m_nSessID = base.m_nSessID;
            this.D_Request(ref obj2);
        }

        public override void OnReceived(NetworkLib.RecvPacket packet)
        {
            string str;
            CS_HEADER_PACKET header = CS_HEADER_PACKET.Read_BytesToHeader(packet.Buffer);
            int size = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
            // Only JSON body types are handled; other packets are dropped without a log.
            // Encoding.GetString never returns null, so only the body type decides. The body is
            // read from right after the header, for nBodySize bytes.
            if ((header.nBodyType == CS_PACKET_TYPE.CS_PACKET_JSON) && ((str = Encoding.UTF8.GetString(packet.Buffer, size, header.nBodySize)) != null))
            {
                this.Request(header, packet, str);
            }
        }

        /// <summary>
        /// Packets shorter than a header are left undisposed; all others are disposed once sent.
        /// </summary>
        public override void OnSent(NetworkLib.SendPacket packet)
        {
            int size = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
            if (packet.Length < size)
            {
                return;
            }
            packet.Dispose();
        }

        private byte[] MakeEventPacket(EventObj EvtObj, MessageType msgtype)
        {
            return this.MakeEventPacket(EvtObj, null, msgtype);
        }

        /// <summary>
        /// Lays out header, JSON, then extension. Example: header H, JSON 300 bytes and an
        /// extension of 50 give a buffer of H+350, with the extension copied at H+300. The copy
        /// offset uses the header's nBodySize, so it must match the JSON length that SetHeader was
        /// given.
        /// </summary>
        private byte[] MakeEventPacket(EventObj EvtObj, byte[] btExtData, MessageType msgtype)
        {
            CS_HEADER_PACKET cs_header_packet;
            cs_header_packet = new CS_HEADER_PACKET();
            byte[] buffer = null;
            int size = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
            // A message type of 0xffff serializes the list with default settings. Any other type
            // is indented and goes through a JsonContractResolver built for that type.
            string s = ((int) msgtype == 0xffff) ? JsonConvert.SerializeObject(EvtObj.m_lstData) : JsonConvert.SerializeObject(EvtObj.m_lstData, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { ContractResolver = new JsonContractResolver(msgtype) });
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            if ((btExtData == null) || (btExtData.Length == 0))
            {
                cs_header_packet.SetHeader(EvtObj.m_nSessID, CS_PACKET_TYPE.CS_PACKET_EVENT, EvtObj, bytes.Length);
                buffer = CS_HEADER_PACKET.Binary_StructuresToBytes(cs_header_packet, bytes);
            }
            else
            {
                cs_header_packet.SetHeader(EvtObj.m_nSessID, CS_PACKET_TYPE.CS_PACKET_EVENT, EvtObj, bytes.Length, btExtData.Length);
                buffer = CS_HEADER_PACKET.Binary_StructuresToBytes(cs_header_packet, bytes);
                Array.Resize<byte>(ref buffer, buffer.Length + btExtData.Length);
                Buffer.BlockCopy(btExtData, 0, buffer, size + cs_header_packet.nBodySize, btExtData.Length);
            }
            return buffer;
        }

        /// <summary>
        /// Header fields are copied to the request, and nParam only for commands 8, 12 and
        /// CMD_MEDIA_TALK. A JSON body of null returns null. A parse error is logged and the object
        /// is still returned with an empty data list, so it reaches the manager.
        /// </summary>
        private CommonLib.RequestObj MakeRequestObject(CS_HEADER_PACKET header, string strJson)
        {
            CommonLib.RequestObj obj2 = new CommonLib.RequestObj((REQ_TYPE) header.nCommand, (SUB_REQ_TYPE) header.nSubCommand);
            obj2.m_nSessID = base.m_nSessID;
            obj2.m_nSeqID = header.nSeqID;
            if ((header.nCommand == 8) || (header.nCommand == 12) || (header.nCommand == (ushort)REQ_TYPE.CMD_MEDIA_TALK))
            {
                obj2.m_nParam = header.nParam;
            }
            try
            {
                List<BaseObj> list = JsonConvert.DeserializeObject<List<BaseObj>>(strJson, new JsonObjectConverter());
                if (list == null)
                {
                    return null;
                }
                obj2.m_lstData.AddRange(list);
            }
            catch (Exception exception)
            {
                string msg = string.Format("[EXCEPTION] ConsoleSession.MakeRequestObject() [[CMD({0}/{1}), IP:Port({2}:{3}), MgUUID({4})] : Error JsonConvert.DeserializeObject\n{5}", new object[] { obj2.m_nCommand, obj2.m_nSubCommand, base.strAddress, base.nPort, base.m_Uuid, exception.Message });
                LogManager.OutputDebugString(1, this, msg);
                return obj2;
            }
            return obj2;
        }

        /// <summary>
        /// Copies the extension, which starts at header size plus nBodySize, into btData, sized to
        /// nExtBodySize. With no extension, btData stays as the caller passed it, an empty array
        /// here. Example: H=32, nBodySize 100 and nExtBodySize 8 copy bytes 132 to 139.
        /// </summary>
        private CommonLib.RequestObj MakeRequestObject(CS_HEADER_PACKET header, byte[] btPacket, string strJson, ref byte[] btData)
        {
            CommonLib.RequestObj obj2 = this.MakeRequestObject(header, strJson);
            int size = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
            if (header.nExtBodySize > 0)
            {
                if (btData == null)
                {
                    btData = new byte[header.nExtBodySize];
                }
                else if (btData.Length != header.nExtBodySize)
                {
                    Array.Resize<byte>(ref btData, header.nExtBodySize);
                }
                Buffer.BlockCopy(btPacket, size + header.nBodySize, btData, 0, header.nExtBodySize);
            }
            return obj2;
        }

        /// <summary>
        /// Writes the extension directly to strFileName, at the same offset, without keeping it in
        /// memory.
        /// </summary>
        private CommonLib.RequestObj MakeRequestFileObject(CS_HEADER_PACKET header, byte[] btPacket, string strJson, string strFileName)
        {
            CommonLib.RequestObj obj2 = this.MakeRequestObject(header, strJson);
            int size = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
            if (header.nExtBodySize > 0)
            {
                CommonLib.CommUtil.SaveFile(strFileName, btPacket, size + header.nBodySize, header.nExtBodySize);
            }
            return obj2;
        }

        private byte[] MakeResponsePacket(CommonLib.RequestObj ResObj, MessageType msgtype)
        {
            return this.MakeResponsePacket(ResObj, null, msgtype);
        }

        /// <summary>
        /// Same header, JSON and extension layout as MakeEventPacket, but typed as a JSON reply
        /// carrying the request's fields.
        /// </summary>
        private byte[] MakeResponsePacket(CommonLib.RequestObj ResObj, byte[] btExtData, MessageType msgtype)
        {
            CS_HEADER_PACKET cs_header_packet;
            cs_header_packet = new CS_HEADER_PACKET();
            int size = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
            byte[] buffer = null;
            string s = ((int) msgtype == 0xffff) ? JsonConvert.SerializeObject(ResObj.m_lstData) : JsonConvert.SerializeObject(ResObj.m_lstData, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { ContractResolver = new JsonContractResolver(msgtype) });
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            if ((btExtData == null) || (btExtData.Length == 0))
            {
                cs_header_packet.SetHeader(ResObj.m_nSessID, CS_PACKET_TYPE.CS_PACKET_JSON, ResObj, bytes.Length);
                buffer = CS_HEADER_PACKET.Binary_StructuresToBytes(cs_header_packet, bytes);
            }
            else
            {
                cs_header_packet.SetHeader(ResObj.m_nSessID, CS_PACKET_TYPE.CS_PACKET_JSON, ResObj, bytes.Length, btExtData.Length);
                buffer = CS_HEADER_PACKET.Binary_StructuresToBytes(cs_header_packet, bytes);
                Array.Resize<byte>(ref buffer, buffer.Length + btExtData.Length);
                Buffer.BlockCopy(btExtData, 0, buffer, size + cs_header_packet.nBodySize, btExtData.Length);
            }
            return buffer;
        }

        /// <summary>
        /// A null or empty file name gives a packet with no extension. Otherwise the file's length,
        /// cast to int, becomes nExtBodySize, and the contents are read straight into the buffer
        /// after the JSON.
        /// </summary>
        private byte[] MakeResponseFilePacket(CommonLib.RequestObj ResObj, string strFileName, MessageType msgtype)
        {
            FileStream stream = null;
            if ((strFileName != null) && (strFileName != ""))
            {
                stream = new FileStream(strFileName, FileMode.Open, FileAccess.Read);
            }
            int num = (stream != null) ? ((int) stream.Length) : 0;
            CS_HEADER_PACKET cs_header_packet;
            cs_header_packet = new CS_HEADER_PACKET();
            int size = Marshal.SizeOf(typeof(CS_HEADER_PACKET));
            string s = ((int) msgtype == 0xffff) ? JsonConvert.SerializeObject(ResObj.m_lstData) : JsonConvert.SerializeObject(ResObj.m_lstData, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { ContractResolver = new JsonContractResolver(msgtype) });
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            cs_header_packet.SetHeader(base.m_nSessID, CS_PACKET_TYPE.CS_PACKET_JSON, ResObj, bytes.Length, num);
            byte[] pBody = CS_HEADER_PACKET.Binary_StructuresToBytes(cs_header_packet, bytes);
            if (num > 0)
            {
                Array.Resize<byte>(ref pBody, pBody.Length + num);
                stream.Read(pBody, size + cs_header_packet.nBodySize, num);
                stream.Close();
            }
            return pBody;
        }

        /// <summary>
        /// The base stores a uint, while the getter keeps only its low 16 bits through the ushort
        /// cast. Example: a stored 0x10003 reads back as 3.
        /// </summary>
        public CommonLib.STREAM_TYPE nSessType
        {
            get
            {
                return (CommonLib.STREAM_TYPE) ((ushort) base.m_nSessType);
            }
            set
            {
                base.m_nSessType = (uint) value;
            }
        }
    }
}
