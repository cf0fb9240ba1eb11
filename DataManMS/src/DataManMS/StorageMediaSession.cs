/*
 * Receives media from a remote peer over TCP, UDP or multicast, picked by MediaProtocol, and
 * requests a media link once the socket connects. Connect creates and wires the connection once.
 * OnConnect then triggers Authenticate, and OnResponse handles the reply. Incoming media packets
 * go through OnMedia under a per-instance lock. There they are either raised at once or
 * reassembled per media session into ordered frames before being raised. Static counters shared by
 * every instance feed a single five-second timer that logs throughput, and the send methods split
 * outgoing audio or metadata frames into chunks. MediaProtocol and MediaType must be set before
 * Connect.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using DataManMS.Diagnostics;
using DataManMS.Enumerations;
using DataManMS.EventArgs;
using DataManMS.Network;
using DataManMS.Structs;

namespace DataManMS
{
    internal sealed class StorageMediaSession : MediaSession
    {
        /// <summary>
        /// Shared by SendAudioFrame, SendAudioFrameBroadcast and SendMetaFrame, so each sent frame
        /// takes the next number whatever its kind; as a ushort it wraps from 65535 back to 0.
        /// </summary>
        private ushort _frameSequence;

        /// <summary>
        /// One list per media session, found by MediaID in the reassembly methods; 1024 is only the
        /// initial capacity, not a limit.
        /// </summary>
        private readonly List<VideoStreamList> _videoStreamLists = new List<VideoStreamList>(1024);
        private readonly List<AudioStreamList> _audioStreamLists = new List<AudioStreamList>(1024);
        private readonly List<MetadataStreamList> _metaStreamLists = new List<MetadataStreamList>(1024);

        /// <summary>
        /// Taken by OnMedia around all reassembly and Fire calls, so the stream lists are never
        /// changed by two callbacks at once and subscriber handlers run while it is held.
        /// </summary>
        private object _thisLock = new object();
        /// <summary>
        /// Starts true, so the first time the search threshold in OnVideo is crossed
        /// EndReceiveSearch is called; the flag keeps Start/End calls from repeating.
        /// </summary>
        private bool _receiveSearch = true;


        /// <summary>
        /// Static, so the counts sum frames from every session in the process; OnTimer logs and
        /// zeroes them.
        /// </summary>
        private static double videoFrameCount;
        private static double audioFrameCount;
        private static double metadataFrameCount;

        /// <summary>
        /// Byte totals, built by adding each packet's PacketStreamLength, and cleared together with
        /// the counts.
        /// </summary>
        private static double vidoeFrameLength;
        private static double audioFrameLength;
        private static double metadataFrameLength;
        /// <summary>
        /// A single timer serves all instances; it is guarded by timerLock in the constructor and
        /// in Disconnect.
        /// </summary>
        private static Timer timer;
        private static readonly object timerLock = new object();

        #region :: Properties

        public bool IsConnected
        {
            // False before Connect has created a connection, as well as when the connection
            // reports it is not connected.
            get { return ((_socketConnection != null) && (_socketConnection.IsConnection)); }
        }

        /// <summary>
        /// Connect accepts 1 (TCP), 2 (UDP) and 3 (multicast) and throws ArgumentException for any
        /// other value; the send methods also use 1 to pick a TransferSize of 0 instead of 1024.
        /// </summary>
        public byte MediaProtocol { get; set; }
        /// <summary>
        /// Cast to VNP_MREQ_MTYPE for the TCP connection and sent as mtype in the media link
        /// request; a value of 4 turns on the search throttle in OnVideo.
        /// </summary>
        public byte MediaType { get; set; }

        #endregion

        #region :: Constructor

        public StorageMediaSession(string address, int port, int sslPort, bool useSsl)
            : base(address, port, sslPort, useSsl)
        {
            Address = address;

            // Creates the timer if none exists, either for the first session or after a Disconnect
            // set it to null; every constructor then restarts the 5000 ms schedule, pushing back
            // the next log line.
            lock (timerLock)
            {
                if (timer == null)
                {
                    timer = new Timer(OnTimer);
                }

                timer.Change(5000, 5000);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Example: 120 video, 40 audio and 0 metadata frames in the
        /// window give a total of 160 and one log line; a window with no frames logs nothing, and
        /// all six values are zeroed either way.
        /// </summary>
        private void OnTimer(object state)
        {
            double total = videoFrameCount + audioFrameCount + metadataFrameCount;
            if (total > 0)
            {
                NiwDebug.WriteLine(string.Format("[All] [5 sec] {0} images received. (Video({1}, {4} bytes), Audio({2}, {5} bytes), (Metadata({3}, {6} bytes))", total, videoFrameCount, audioFrameCount, metadataFrameCount, vidoeFrameLength, audioFrameLength, metadataFrameLength));
            }
            videoFrameCount = 0;
            audioFrameCount = 0;
            metadataFrameCount = 0;
            vidoeFrameLength = 0;
            audioFrameLength = 0;
            metadataFrameLength = 0;
        }
        #endregion

        #region :: Authentication

        /// <summary>
        /// An existing connection is reused, so a later call only reconnects it; MediaProtocol is
        /// still checked and throws for an unknown value even then.
        /// </summary>
        public void Connect(VNP_SSL_CONFIG sslInfo)
        {
            if (MediaProtocol == 1)
            {
                if (_socketConnection == null)
                {
                    _socketConnection = new TCPConnection((VNP_MREQ_MTYPE)MediaType, 524288);

                    _socketConnection.Connect_Callback += OnConnect;
                    _socketConnection.Disconnect_Callback += OnDisconnect;
                    _socketConnection.Send_Callback += OnSend;
                    _socketConnection.Response_Callback += OnResponse;
                    _socketConnection.Media_Callback += OnMedia;
                }
            }
            else if (MediaProtocol == 2)
            {
                if (_socketConnection == null)
                {
                    _socketConnection = new UDPConnection();
                    _socketConnection.Connect_Callback += OnConnect;
                    _socketConnection.Disconnect_Callback += OnDisconnect;
                    _socketConnection.Send_Callback += OnSend;
                    _socketConnection.Response_Callback += OnResponse;
                    _socketConnection.Media_Callback += OnMedia;
                }
            }
            else if (MediaProtocol == 3)
            {
                if (_socketConnection == null)
                {
                    _socketConnection = new MulticastConnection();
                    _socketConnection.Connect_Callback += OnConnect;
                    _socketConnection.Disconnect_Callback += OnDisconnect;
                    _socketConnection.Send_Callback += OnSend;
                    _socketConnection.Response_Callback += OnResponse;
                    _socketConnection.Media_Callback += OnMedia;
                }
            }
            else
            {
                throw new ArgumentException();
            }

            // Only an address whose first character is an ASCII letter is resolved through DNS,
            // and the first IPv4 entry is used; if DNS returns no IPv4 address the name itself is
            // passed on. An empty Address makes address[0] throw IndexOutOfRangeException.
            var address = Address;

            if ((address[0] >= 'A' && address[0] <= 'Z') ||
                (address[0] >= 'a' && address[0] <= 'z'))
            {
                var hostEntry = Dns.GetHostEntry(address);

                for (var i = 0; i < hostEntry.AddressList.Length; i++)
                {
                    if (hostEntry.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        address = hostEntry.AddressList[i].ToString();
                        break;
                    }
                }
            }


            // use_ssl of zero means a plain connect; any other value uses ConnectSSL with
            // host_name from the same config.
            if (sslInfo.use_ssl == 0)
            {
                _socketConnection.Connect(address, GetConnectPort());
            }
            else
            {
                _socketConnection.ConnectSSL(address, GetConnectPort(), sslInfo.host_name);
            }
        }

        /// <summary>
        /// Called from OnConnect after Connect_OK. length is the marshalled size of the
        /// VNP_MEDIA_LINK body that follows, and session carries SessionID.
        /// </summary>
        private void Authenticate(Description desc)
        {
            var cmd_header = new VNP_CMD_HEADER
                             {
                                 majorversion = 2,
                                 minorversion = 0,
                                 type = 1,
                                 command = 28,
                                 length = (uint)Marshal.SizeOf(typeof(VNP_MEDIA_LINK)),
                                 session = SessionID
                             };

            // When the connect event carried InvalidPacket, command_sub is set to 59; OnResponse
            // later withholds MediaLink_OK for a reply whose command_sub is 59.
            if (desc == Description.InvalidPacket)
            {
                cmd_header.command_sub = 59;
            }

            var media_link = new VNP_MEDIA_LINK()
            {
                mtype = MediaType
            };

            _socketConnection.BeginSend(cmd_header, media_link);
        }

        #endregion

        #region :: Disconnect

        /// <summary>
        /// Does nothing if Connect was never called; the connection object is kept, so a later
        /// Connect reuses it.
        /// </summary>
        public void Disconnect()
        {
            if (_socketConnection == null)
            {
                return;
            }

            _socketConnection.Disconnect();

            // Disconnecting any instance stops the shared statistics timer for all instances. The
            // next constructor creates it again.
            // Taken from the field under the lock, so two sessions disconnecting together stop it
            // only once.
            lock (timerLock)
            {
                Timer stopped = timer;
                timer = null;
                if (stopped != null)
                {
                    // Dispose(WaitHandle) signals the event once queued callbacks have finished,
                    // and WaitOne(-1) blocks until then, so no OnTimer run is still in progress
                    // when Disconnect returns.
                    WaitHandle waitHandle = new AutoResetEvent(false);
                    stopped.Change(-1, -1);
                    stopped.Dispose(waitHandle);
                    waitHandle.WaitOne(-1, false);
                    waitHandle.Close();
                }
            }

        }
        #endregion

        #region :: Handle Socket-Events

        /// <summary>
        /// The event goes to subscribers first; only Connect_OK leads to the media link request,
        /// and the Description is passed along so Authenticate can mark an InvalidPacket retry.
        /// </summary>
        private void OnConnect(StateObject state)
        {
            FireResponse(state.EventArgs);

            if (state.EventArgs.ResponseCode == ResponseCode.Connect_OK)
            {
                Authenticate(state.EventArgs.Description);
            }
        }

        private void OnDisconnect(StateObject state)
        {
            FireResponse(state.EventArgs);
        }

        private void OnSend(StateObject state)
        {

        }

        private void OnResponse(StateObject state)
        {
            // Packets of any other type are ignored here.
            var packet = state.Packet as Packet<VNP_CMD_HEADER>;
            if (packet != null)
            {
                var packetHeader = packet.PacketHeader;

                // Command 50 is only logged, at level 5, and is not answered here.
                if (packetHeader.command == 50)
                {
                    NiwDebug.WriteLine(5, "++3++ [" + Address + ":" + GetConnectPort() + "]   Req.SCS : cmd = CMD_HEARTBEAT, seq = " + packetHeader.sequence);
                }
                else
                {
                    var cmd = (VNPE_COMMAND_ID)packetHeader.command;

                    if (cmd == VNPE_COMMAND_ID.CMD_MEDIA_LINK)
                    {
                        // Subscribers always receive Authenticate_OK or Authenticate_Failed before
                        // any MediaLink_OK from the same reply.
                        OnResultToAuthenticate(packet);

                        if (packetHeader.command_sub != 59 && packetHeader.rescode == 0)
                        {
                            FireResponse(new DeviceEventArgs() { Seq = packetHeader.sequence, ResponseCode = ResponseCode.MediaLink_OK, Command = packetHeader.command, SubCommand = packetHeader.command_sub });
                        }
                    }
                    // Every response except command 50 is logged, including the media link reply.
                    NiwDebug.WriteLine(string.Format("[{0}:{1}] OnRes.SMS : cmd = {2}, sub_cmd = {3}, res = {4}, len = {5}, seq = {6}", Address, GetConnectPort(), ((VNPE_COMMAND_ID)packetHeader.command).ToString(), packetHeader.command_sub, ((VNPE_RESPONSE_CODE)packetHeader.rescode).ToString(), packetHeader.length, packetHeader.sequence));
                }
            }
        }

        /// <summary>
        /// rescode 0 reports success and calls ChangeNetworkEndPoint. 0x1101 and 0x1009 report
        /// failure but keep the connection. Any other code reports failure and calls Disconnect,
        /// which also stops the shared timer.
        /// </summary>
        private void OnResultToAuthenticate(Packet<VNP_CMD_HEADER> packet)
        {
            var res = packet.PacketHeader;

            if (res.rescode == 0)
            {
                FireResponse(new DeviceEventArgs() { Seq = res.sequence, ResponseCode = ResponseCode.Authenticate_OK, Command = res.command, SubCommand = res.command_sub });
                _socketConnection.ChangeNetworkEndPoint();
            }
            else if (res.rescode == 0x1101 || res.rescode == 0x1009)
            {
                FireResponse(new DeviceEventArgs() { Seq = res.sequence, ResponseCode = ResponseCode.Authenticate_Failed, Command = res.command, SubCommand = res.command_sub });
            }
            else
            {
                FireResponse(new DeviceEventArgs() { Seq = res.sequence, ResponseCode = ResponseCode.Authenticate_Failed, Command = res.command, SubCommand = res.command_sub });
                Disconnect();
            }
        }

        /// <summary>
        /// Types 1, 2 and 4 are reassembled, while types 3, 5, 6 and 7 are raised at once; packets
        /// with any other media_type are dropped.
        /// </summary>
        private void OnMedia(StateObject state)
        {
            var packet = state.Packet as Packet<VNP_MEDIA_HEADER>;
            if (packet != null)
            {
                var packetHeader = packet.PacketHeader;

                lock (_thisLock)
                {
                    if (packetHeader.media_type == 1)
                    {
                        OnVideo(packet);
                    }
                    else if (packetHeader.media_type == 2)
                    {
                        OnAudio(packet);
                    }
                    else if (packetHeader.media_type == 3)
                    {
                        // Passes media_type into the stream so subscribers can tell type 3 apart
                        // from 6 and 7, which take the same path.
                        var imageStream = new VideoStream(packet, packetHeader.media_type);
                        FireVideo(imageStream);
                    }
                    else if (packetHeader.media_type == 4)
                    {
                        OnMetadata(packet);
                    }
                    else if (packetHeader.media_type == 5)
                    {
                        var metaStream = new MetadataStream(packet);
                        FireMetadata(metaStream);
                    }
                    else if (packetHeader.media_type == 6 || packetHeader.media_type == 7)
                    {
                        var videoStream = new VideoStream(packet, packetHeader.media_type);
                        FireVideo(videoStream);
                    }
                }
            }
        }

        /// <summary>
        /// A packet joins the stream with the same frame_sequence in its session's list or starts a
        /// new stream inserted in sorted order. Stale incomplete streams are then dropped, and the
        /// complete streams at the head are raised in order.
        /// </summary>
        private void OnVideo(Packet<VNP_MEDIA_HEADER> packet)
        {
            var packetHeader = packet.PacketHeader;

            videoFrameCount += 1;
            vidoeFrameLength += packet.PacketStreamLength;

            var streamList = _videoStreamLists.Find(item => item.MediaID == packetHeader.media_session);
            if (streamList != null)
            {
                var index = streamList.FindIndex(videoStream => videoStream.FrameSequence == packetHeader.frame_sequence);

                if (index != -1)
                {
                    streamList[index].AddVideoPacket(packet, 0);
                }
                else
                {
                    var videoStream = new VideoStream();
                    videoStream.AddVideoPacket(packet, 0);
                    streamList.InsertSorted(videoStream);
                }

                // Runs only while the head is incomplete. Example: [A incomplete, B complete with
                // FrameType 0, C complete with FrameType 1] gives index 2, so A and B are removed;
                // C is now a complete head, so the next pass breaks.
                while (streamList.Count > 0)
                {
                    if (streamList[0].StreamComplete)
                    {
                        break;
                    }

                    // For video only a complete stream with FrameType 1 counts as a point to
                    // resume from; a complete stream of another type does not end the wait.
                    index = streamList.FindIndex(videoStream => ((videoStream.FrameType == 1) && (videoStream.StreamComplete)));

                    if (index == -1)
                    {
                        break;
                    }

                    NiwDebug.WriteLine(string.Format("[NVR.SP] drops {0} incomplete video streams.", index));

                    streamList.RemoveRange(0, index);
                }

                // Raises the run of complete streams from the head and stops at the first
                // incomplete one, which keeps frames in sorted order; the raised streams are then
                // removed in one call.
                var x = streamList.Count;
                int i;
                for (i = 0; i < x; i++)
                {
                    var videoStream = streamList[i];
                    if (!videoStream.StreamComplete)
                    {
                        break;
                    }
                    FireVideo(videoStream);
                }
                streamList.RemoveRange(0, i);
            }
            else
            {
                // No list exists for this session yet. A frame that is complete after its first
                // packet is raised at once without creating a list.
                var videoStream = new VideoStream();
                videoStream.AddVideoPacket(packet, 0);

                if (videoStream.StreamComplete)
                {
                    // FireVideo returns a count. With MediaType 4, a count above 50 ends search
                    // reception once; any later frame that does not meet that condition starts it
                    // again if it was ended. Example: 51 ends it, then 10 restarts it.
                    var cnt = FireVideo(videoStream);

                    if (MediaType == 4 && cnt > 50)
                    {
                        if (_receiveSearch)
                        {
                            _receiveSearch = false;
                            _socketConnection.EndReceiveSearch();
                        }
                    }
                    else
                    {
                        if (!_receiveSearch)
                        {
                            _receiveSearch = true;
                            _socketConnection.StartReceiveSearch();
                        }
                    }
                }
                else
                {
                    // The incomplete stream starts a new list, kept in _videoStreamLists for the
                    // lookup at the top of this method.
                    var newStreamList = new VideoStreamList();
                    newStreamList.InsertSorted(videoStream);
                    _videoStreamLists.Add(newStreamList);
                }
            }
        }


        /// <summary>
        /// Same steps as OnVideo, except that any complete stream is a point to resume from and
        /// there is no search throttle.
        /// </summary>
        private void OnAudio(Packet<VNP_MEDIA_HEADER> packet)
        {
            audioFrameCount += 1;
            audioFrameLength += packet.PacketStreamLength;

            var packetHeader = packet.PacketHeader;

            var streamList = _audioStreamLists.Find(item => item.MediaID == packetHeader.media_session);
            if (streamList != null)
            {
                var index = streamList.FindIndex(audioStream => audioStream.FrameSequence == packetHeader.frame_sequence);

                if (index != -1)
                {
                    streamList[index].AddAudioPacket(packet);
                }
                else
                {
                    var audioStream = new AudioStream();
                    audioStream.AddAudioPacket(packet);
                    streamList.InsertSorted(audioStream);
                }

                // The head check ends the loop; otherwise everything before the first complete
                // stream is dropped, which makes that stream the head.
                while (streamList.Count > 0)
                {
                    if (streamList[0].StreamComplete)
                    {
                        break;
                    }

                    index = streamList.FindIndex(audioStream => audioStream.StreamComplete);

                    if (index == -1)
                    {
                        break;
                    }

                    var message = string.Format("[NVR.SP] drops {0} incomplete audio streams.", index);

                    NiwDebug.WriteLine(message);

                    streamList.RemoveRange(0, index);
                }

                var x = streamList.Count;
                int i;
                for (i = 0; i < x; i++)
                {
                    var audioStream = streamList[i];
                    if (!audioStream.StreamComplete)
                    {
                        break;
                    }
                    FireAudio(audioStream);
                }
                streamList.RemoveRange(0, i);
            }
            else
            {
                var audioStream = new AudioStream();
                audioStream.AddAudioPacket(packet);

                if (audioStream.StreamComplete)
                {
                    FireAudio(audioStream);
                }
                else
                {
                    var newStreamList = new AudioStreamList();
                    newStreamList.InsertSorted(audioStream);
                    _audioStreamLists.Add(newStreamList);
                }
            }
        }

        /// <summary>
        /// Same steps as OnAudio, using the metadata lists and FireMetadata.
        /// </summary>
        private void OnMetadata(Packet<VNP_MEDIA_HEADER> packet)
        {
            metadataFrameCount += 1;
            metadataFrameLength += packet.PacketStreamLength;

            var packetHeader = packet.PacketHeader;

            var streamList = _metaStreamLists.Find(item => item.MediaID == packetHeader.media_session);
            if (streamList != null)
            {
                var index = streamList.FindIndex(metadataStream => metadataStream.FrameSequence == packetHeader.frame_sequence);

                if (index != -1)
                {
                    streamList[index].AddMetadataPacket(packet);
                }
                else
                {
                    var metadataStream = new MetadataStream();
                    metadataStream.AddMetadataPacket(packet);
                    streamList.InsertSorted(metadataStream);
                }

                // Incomplete streams ahead of the first complete one are removed, and their count
                // is logged.
                while (streamList.Count > 0)
                {
                    if (streamList[0].StreamComplete)
                    {
                        break;
                    }

                    index = streamList.FindIndex(metadataStream => metadataStream.StreamComplete);

                    if (index == -1)
                    {
                        break;
                    }

                    var message = string.Format("[NVR.SP] drops {0} incomplete meta streams.", index);

                    NiwDebug.WriteLine(message);

                    streamList.RemoveRange(0, index);
                }

                var x = streamList.Count;
                int i;
                for (i = 0; i < x; i++)
                {
                    var metadataStream = streamList[i];
                    if (!metadataStream.StreamComplete)
                    {
                        break;
                    }
                    FireMetadata(metadataStream);
                }
                streamList.RemoveRange(0, i);
            }
            else
            {
                var metadataStream = new MetadataStream();
                metadataStream.AddMetadataPacket(packet);

                if (metadataStream.StreamComplete)
                {
                    FireMetadata(metadataStream);
                }
                else
                {
                    var newStreamList = new MetadataStreamList();
                    newStreamList.InsertSorted(metadataStream);
                    _metaStreamLists.Add(newStreamList);
                }
            }
        }
        #endregion

        /// <summary>
        /// Calls StartReceiveSearch directly and leaves _receiveSearch unchanged.
        /// </summary>
        public void BeginReceiveSearchBackup()
        {
            if (_socketConnection != null)
            {
                _socketConnection.StartReceiveSearch();
            }
        }

        #region :: Multicast

        /// <summary>
        /// Returns false before Connect has created a connection; otherwise returns the
        /// connection's own result.
        /// </summary>
        public bool StartMulticast(int multicastPort)
        {
            if (_socketConnection == null)
            {
                return false;
            }

            return _socketConnection.StartMulticast(multicastPort);
        }

        /// <summary>
        /// Does nothing before Connect has created a connection.
        /// </summary>
        public void JoinMulticastGroup(IPAddress multicastAddress)
        {
            if (_socketConnection == null)
            {
                return;
            }

            _socketConnection.JoinMulticastGroup(multicastAddress);
        }

        /// <summary>
        /// Does nothing before Connect has created a connection.
        /// </summary>
        public void DropMulticastGroup(IPAddress multicastAddress)
        {
            if (_socketConnection == null)
            {
                return;
            }

            _socketConnection.DropMulticastGroup(multicastAddress);
        }

        #endregion


        #region :: Audio/Metadata

        /// <summary>
        /// With a null cameraID2 nothing is sent and no sequence number is used. Otherwise the
        /// frame takes the next _frameSequence value and is sent in chunks until GetAudioBytes
        /// returns null, each chunk with the current PacketHeader. TransferSize is 0 for TCP and
        /// 1024 otherwise, and Connect must have created the connection first.
        /// </summary>
        public void SendAudioFrame(byte[] cameraID2, byte[] frame)
        {
            var send = new AudioTransfer { TransferSize = MediaProtocol == 1 ? 0 : 1024 };

            if (cameraID2 != null)
            {
                send.SetAudioFrame(cameraID2, _frameSequence++, frame);

                var data = send.GetAudioBytes();
                while (data != null)
                {
                    _socketConnection.BeginSend(send.PacketHeader, data);
                    data = send.GetAudioBytes();
                }
            }
        }

        /// <summary>
        /// Same chunked send as SendAudioFrame, addressed by the micIdx array instead of cameraID2;
        /// a null micIdx sends nothing.
        /// </summary>
        public void SendAudioFrameBroadcast(uint[] micIdx, byte[] frame)
        {
            var send = new AudioTransferBraoadcast { TransferSize = MediaProtocol == 1 ? 0 : 1024 };

            if (micIdx != null)
            {
                send.SetAudioFrame(micIdx, _frameSequence++, frame);

                var data = send.GetAudioBytes();
                while (data != null)
                {
                    _socketConnection.BeginSend(send.PacketHeader, data);
                    data = send.GetAudioBytes();
                }
            }
        }

        /// <summary>
        /// Same chunked send as SendAudioFrame, using MetaTransfer and GetMetaBytes; it shares the
        /// same _frameSequence counter.
        /// </summary>
        public void SendMetaFrame(byte[] cameraID2, byte[] frame)
        {
            var send = new MetaTransfer { TransferSize = MediaProtocol == 1 ? 0 : 1024 };

            if (cameraID2 != null)
            {
                send.SetMetaFrame(cameraID2, _frameSequence++, frame);

                var data = send.GetMetaBytes();
                while (data != null)
                {
                    _socketConnection.BeginSend(send.PacketHeader, data);
                    data = send.GetMetaBytes();
                }
            }
        }

        #endregion
    }
}
