/*
 * Runs one media connection to a storage server: it sends a media link request once connected,
 * then rebuilds video and audio frames from received packets and passes them on. Connect picks a
 * TCP, UDP or multicast connection from MediaProtocol, wires its callbacks and connects. The
 * connect callback sends the link request, and the response callback reports the authentication
 * and link results through FireResponse. Media packets are grouped by media session and frame
 * sequence under one lock; complete frames are fired in list order and stale incomplete ones are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DataMan.Diagnostics;
using DataMan.Network;
using DataMan.EventArgs;
using DataMan.Structs;
using DataMan.Enumerations;
using System.Runtime.InteropServices;

namespace DataMan
{
    internal sealed class StorageMediaSession : MediaSession
    {
        /// <summary>
        /// Stamped on each outgoing audio frame by SendAudioFrame and post-incremented per frame;
        /// as a ushort it wraps from 65535 to 0.
        /// </summary>
        private ushort _frameSequence;

        /// <summary>
        /// These counters are static, so every instance, live and backup alike, adds to the same
        /// totals; OnTimer logs and resets them every five seconds.
        /// </summary>
        static double videoFrameCount;
        static double audioFrameCount;
        static double vidoeFrameLength;
        static double audioFrameLength;
        /// <summary>
        /// One timer serves all instances; timerLock guards its creation, rescheduling and
        /// disposal.
        /// </summary>
        static Timer timer;
        static readonly object timerLock = new object();

        public bool IsConnected
        {
            get
            {
                if (_socketConnection != null)
                {
                    return _socketConnection.IsConnection;
                }
                return false;
            }
        }

        public byte MediaProtocol { get; set; }
        public byte MediaType { get; set; }

        /// <summary>
        /// One reassembly list per media session ID, looked up by MediaID. A list is added when a
        /// session's first packet does not complete its frame and is not removed afterwards, so an
        /// emptied list still matches its session.
        /// </summary>
        private List<VideoStreamList> _videoStreamLists = new List<VideoStreamList>(1024);
        private List<AudioStreamList> _audioStreamLists = new List<AudioStreamList>(1024);
        /// <summary>
        /// Held by OnMedia across reassembly and the Fire calls, so concurrent callbacks cannot
        /// update the stream lists at the same time.
        /// </summary>
        private object _thisLock = new object();

        /// <summary>
        /// Lets OnVideo call EndReceiveSearch or StartReceiveSearch only when the search state
        /// actually changes.
        /// </summary>
        private bool _receiveSearch = true;

        public StorageMediaSession(string address, int port)
            : base(address, port)
        {
            Address = address;

            // Each new instance restarts the shared schedule: first tick after 5000 ms, then every
            // 5000 ms. The timer is created lazily because Disconnect disposes it and sets it to
            // null.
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
        /// Logs only when at least one frame arrived; for example, 120 video and 40 audio frames
        /// give "160 images received". The counters are reset either way, so each line covers one
        /// five-second period.
        /// </summary>
        private void OnTimer(object state)
        {
            double frame = videoFrameCount + audioFrameCount;
            if (frame > 0.0)
            {
                NiwDebug.WriteLine(String.Format(
                    "[All] [5 sec] {0} images received. (Video({1}, {3} bytes), Audio({2}, {4} bytes))",
                        frame, videoFrameCount, audioFrameCount, vidoeFrameLength, audioFrameLength));
            }
            videoFrameCount = 0;
            audioFrameCount = 0;
            vidoeFrameLength = 0.0f;

            audioFrameLength = 0.0f;
        }

        public void Connect()
        {
            // 1 selects TCP, 2 UDP and 3 multicast; any other value throws ArgumentException
            // before anything connects. A connection of the right type is reused with its
            // callbacks. One of another type is disconnected and replaced, so callbacks are
            // attached only to a new connection.
            if (MediaProtocol == 1)
            {
                if (_socketConnection != null && _socketConnection.GetType() != typeof(TCPConnection))
                {
                    _socketConnection.Disconnect();
                    _socketConnection = null;
                }

                if (_socketConnection == null)
                {
                    _socketConnection = new TCPConnection((VNP_MREQ_MTYPE)MediaType);
                    _socketConnection.Connect_Callback += OnConnect;
                    _socketConnection.Disconnect_Callback += OnDisconnect;
                    _socketConnection.Send_Callback += OnSend;
                    _socketConnection.Response_Callback += OnResponse;
                    _socketConnection.Media_Callback += OnMedia;
                }
            }
            else if (MediaProtocol == 2)
            {
                if (_socketConnection != null && _socketConnection.GetType() != typeof(UDPConnection))
                {
                    _socketConnection.Disconnect();
                    _socketConnection = null;
                }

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
                if (_socketConnection != null && _socketConnection.GetType() != typeof(MulticastConnection))
                {
                    _socketConnection.Disconnect();
                    _socketConnection = null;
                }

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
                // 프로토콜 타입 에러
                throw new ArgumentException();
            }

            // Address must be non-empty, since its first character is read. A leading letter marks
            // a host name, which DNS resolves to the first IPv4 address; if none is IPv4, the name
            // is used as it is. A leading digit skips the lookup.
            string address = Address;
            if (((address[0] >= 'A') && (address[0] <= 'Z')) || ((address[0] >= 'a') && (address[0] <= 'z')))
            {
                System.Net.IPHostEntry host = System.Net.Dns.GetHostEntry(address);
                for (var i = 0; i < host.AddressList.Length; i++)
                {
                    if (host.AddressList[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        address = host.AddressList[i].ToString();
                        break;
                    }
                }
            }
            _socketConnection.Connect(address, Port);
        }

        /// <summary>
        /// Sends a version 2.0 request whose length is the marshalled size of the link body, whose
        /// session is the ID copied in before Connect, and whose body carries MediaType. An
        /// InvalidPacket result adds the sub-command; replies carrying it get no MediaLink_OK in
        /// OnResponse.
        /// </summary>
        private void Authenticate(Description desc)
        {
            VNP_CMD_HEADER header = new VNP_CMD_HEADER();
            header.majorversion = 2;
            header.minorversion = 0;
            header.type = 1; // Request
            header.command = (byte)VNPE_COMMAND_ID.CMD_MEDIA_LINK;
            header.length = (uint)Marshal.SizeOf(typeof(VNP_MEDIA_LINK));
            header.session = SessionID;

            if (desc == Description.InvalidPacket)
            {
                header.command_sub = (byte)VNPE_SUB_COMMAND_ID.CMD_MEDIA_LINK_SUB;
            }

            VNP_MEDIA_LINK body = new VNP_MEDIA_LINK();
            body.mtype = MediaType;

            _socketConnection.BeginSend(header, body);
        }

        /// <summary>
        /// Returns without touching the timer if Connect never ran. Otherwise Dispose(WaitHandle)
        /// signals the handle once pending callbacks finish and WaitOne blocks until then, so
        /// OnTimer is not running afterwards. The timer is shared, so this stops the statistics for
        /// every instance until a new instance is constructed.
        /// </summary>
        public void Disconnect()
        {
            if (_socketConnection == null) return;

            _socketConnection.Disconnect();

            lock (timerLock)
            {
                if (timer != null)
                {
                    WaitHandle handle = new AutoResetEvent(false);
                    timer.Change(-1, -1);
                    timer.Dispose(handle);
                    handle.WaitOne(-1, false);
                    handle.Close();
                    timer = null;
                }
            }
        }

        #region Callback

        /// <summary>
        /// Every connect result reaches listeners first; only Connect_OK then sends the link
        /// request, whose variant is chosen by the result's Description.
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

        /// <summary>
        /// Replies whose command equals RES_MEDIA_ALIVE are dropped without logging. A media link
        /// reply goes to OnResultToAuthenticate; a plain reply without the sub-command and with
        /// rescode 0 also raises MediaLink_OK, which StorageServer uses to mark the live session
        /// connected. Every other reply is only logged.
        /// </summary>
        private void OnResponse(StateObject state)
        {
            Packet<VNP_CMD_HEADER> packet = state.Packet as Packet<VNP_CMD_HEADER>;
            if (packet != null)
            {
                VNP_CMD_HEADER header = packet.PacketHeader;
                if (header.command == (byte)VNPE_RESPONSE_CODE.RES_MEDIA_ALIVE)
                {
                    return;
                }

                VNPE_COMMAND_ID cmdID = (VNPE_COMMAND_ID)header.command;
                if (cmdID == VNPE_COMMAND_ID.CMD_MEDIA_LINK)
                {
                    OnResultToAuthenticate(packet);
                    if (header.command_sub != (byte)VNPE_SUB_COMMAND_ID.CMD_MEDIA_LINK_SUB && header.rescode == 0)
                    {
                        FireResponse(new DeviceEventArgs()
                        {
                            Seq = header.sequence,
                            ResponseCode = ResponseCode.MediaLink_OK,
                            Command = header.command,
                            SubCommand = header.command_sub
                        });
                    }
                }

                NiwDebug.WriteLine(String.Format(
                    "[{0}:{1}] OnRes.SMS :\t cmd = {2}, sub_cmd = {3}, res = {4}, len = {5}",
                        Address, Port, ((VNPE_COMMAND_ID)header.command).ToString(), header.command_sub,
                        ((VNPE_RESPONSE_CODE)header.rescode).ToString(), header.length));
            }
        }

        /// <summary>
        /// rescode 0 raises Authenticate_OK and then switches the connection's network end point.
        /// Codes 0x1101 and 0x1009 raise Authenticate_Failed and keep the connection open. Any
        /// other nonzero code raises the same failure and then calls Disconnect.
        /// </summary>
        private void OnResultToAuthenticate(Packet<VNP_CMD_HEADER> packet)
        {
            VNP_CMD_HEADER header = packet.PacketHeader;

            if (header.rescode == 0)
            {
                FireResponse(new DeviceEventArgs()
                {
                    Seq = header.sequence,
                    ResponseCode = ResponseCode.Authenticate_OK,
                    Command = header.command,
                    SubCommand = header.command_sub
                });

                _socketConnection.ChangeNetworkEndPoint();
            }
            else
            {
                if (header.rescode == 0x1101 || header.rescode == 0x1009)
                {
                    FireResponse(new DeviceEventArgs()
                    {
                        Seq = header.sequence,
                        ResponseCode = ResponseCode.Authenticate_Failed,
                        Command = header.command,
                        SubCommand = header.command_sub
                    });
                }
                else
                {
                    FireResponse(new DeviceEventArgs()
                    {
                        Seq = header.sequence,
                        ResponseCode = ResponseCode.Authenticate_Failed,
                        Command = header.command,
                        SubCommand = header.command_sub
                    });
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Packets that are not media packets are ignored, as are media types other than 1, 2 and
        /// 3. Listeners run while _thisLock is held.
        /// </summary>
        private void OnMedia(StateObject state)
        {
            Packet<VNP_MEDIA_HEADER> packet = state.Packet as Packet<VNP_MEDIA_HEADER>;
            if (packet != null)
            {
                VNP_MEDIA_HEADER mediaHeader = packet.PacketHeader;

                lock (_thisLock)
                {
                    if (mediaHeader.media_type == 1)
                    {
                        // H.264
                        OnVideo(packet);
                    }
                    else if (mediaHeader.media_type == 2)
                    {
                        // AAC
                        OnAudio(packet);
                    }
                    else if (mediaHeader.media_type == 3)
                    {
                        // JPEG
                        VideoStream videoStream = new VideoStream(packet);
                        // A JPEG frame comes from this one packet and is fired at once, skipping
                        // reassembly and the statistics counters.
                        FireVideo(videoStream);
                    }
                }
            }
        }

        /// <summary>
        /// A packet for a known media session joins the frame with its frame_sequence, or starts a
        /// new frame placed by InsertSorted. The list is then trimmed, and complete frames at its
        /// head are fired in order.
        /// </summary>
        private void OnVideo(Packet<VNP_MEDIA_HEADER> packet)
        {
            VNP_MEDIA_HEADER header = packet.PacketHeader;

            videoFrameCount += 1;
            vidoeFrameLength += (double)packet.PacketStreamLength;

            VideoStreamList videoStreamList = _videoStreamLists.Find(item => item.MediaID == header.media_session);
            if (videoStreamList != null)
            {
                int index = videoStreamList.FindIndex(videoStream => videoStream.FrameSequence == header.frame_sequence);
                if (index != -1)
                {
                    videoStreamList[index].AddVideoPacket(packet);
                }
                else
                {
                    VideoStream videoStream = new VideoStream();
                    videoStream.AddVideoPacket(packet);

                    videoStreamList.InsertSorted(videoStream);
                }

                // remove incomplete stream
                while (videoStreamList.Count > 0)
                {
                    // If the head frame is incomplete, everything before the first complete
                    // I-frame is dropped. Example: [5 incomplete, 6 complete P, 7 complete I, 8
                    // incomplete] gives index 2, which drops 5 and 6, and the loop then stops at
                    // the complete head. With no complete I-frame further on, nothing is dropped
                    // and the list waits for more packets.
                    if (!videoStreamList[0].StreamComplete)
                    {
                        index = videoStreamList.FindIndex(videoStream =>
                                videoStream.FrameType == (int)VNP_VIDEO_FRAME_TYPE.I_FRAME && videoStream.StreamComplete);

                        if (index != -1)
                        {
                            global::DataMan.Diagnostics.NiwDebug.WriteLine(String.Format(
                                    "[NVR.SP] drops {0} incomplete video streams.", index));

                            videoStreamList.RemoveRange(0, index);
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // remove complete stream
                int count = videoStreamList.Count;
                // Fires the run of complete frames at the head and removes them with one
                // RemoveRange, stopping at the first incomplete frame. Continuing the example, [7,
                // 8 incomplete] fires 7 and leaves [8].
                int removeIndex;
                for (removeIndex = 0; removeIndex < count; removeIndex++)
                {
                    if (videoStreamList[removeIndex].StreamComplete)
                    {
                        FireVideo(videoStreamList[removeIndex]);
                    }
                    else
                    {
                        break;
                    }
                }

                videoStreamList.RemoveRange(0, removeIndex);
            }
            else
            {
                VideoStream videoStream = new VideoStream();
                videoStream.AddVideoPacket(packet);

                // A frame completed by one packet never enters a list. For MediaType 4,
                // FireVideo's returned queue count throttles receive search: above 50 the search
                // is ended, and otherwise it is restarted if it was stopped.
                if (videoStream.StreamComplete)
                {
                    int queueCount = FireVideo(videoStream);
                    if (MediaType == 4 && queueCount > 50)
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
                    // Creating the list sends this session's later packets down the reassembly
                    // path.
                    VideoStreamList newVideoStreamList = new VideoStreamList();
                    newVideoStreamList.InsertSorted(videoStream);
                    _videoStreamLists.Add(newVideoStreamList);
                }
            }
        }

        /// <summary>
        /// Works like OnVideo, except that an incomplete head is trimmed up to the first complete
        /// frame of any type, and there is no receive-search throttling.
        /// </summary>
        private void OnAudio(Packet<VNP_MEDIA_HEADER> packet)
        {
            VNP_MEDIA_HEADER header = packet.PacketHeader;

            audioFrameCount += 1;
            audioFrameLength += (double)packet.PacketStreamLength;

            AudioStreamList audioStreamList = _audioStreamLists.Find(item => item.MediaID == header.media_session);
            if (audioStreamList != null)
            {
                int index = audioStreamList.FindIndex(audioStream => audioStream.FrameSequence == header.frame_sequence);
                if (index != -1)
                {
                    audioStreamList[index].AddAudioPacket(packet);
                }
                else
                {
                    AudioStream audioStream = new AudioStream();
                    audioStream.AddAudioPacket(packet);

                    audioStreamList.InsertSorted(audioStream);
                }

                // remove incomplete stream
                while (audioStreamList.Count > 0)
                {
                    // Example: [3 incomplete, 4 incomplete, 5 complete] drops two streams, and 5
                    // is then fired below.
                    if (!audioStreamList[0].StreamComplete)
                    {
                        index = audioStreamList.FindIndex(audioStream =>
                            audioStream.StreamComplete);

                        if (index != -1)
                        {
                            global::DataMan.Diagnostics.NiwDebug.WriteLine(String.Format(
                                    "[NVR.SP] drops {0} incomplete audio streams.", index));

                            audioStreamList.RemoveRange(0, index);
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        break;
                    }
                }

                // remove complete stream
                int count = audioStreamList.Count;
                int removeIndex;
                for (removeIndex = 0; removeIndex < count; removeIndex++)
                {
                    if (audioStreamList[removeIndex].StreamComplete)
                    {
                        FireAudio(audioStreamList[removeIndex]);
                    }
                    else
                    {
                        break;
                    }
                }

                audioStreamList.RemoveRange(0, removeIndex);
            }
            else
            {
                AudioStream audioStream = new AudioStream();
                audioStream.AddAudioPacket(packet);

                if (audioStream.StreamComplete)
                {
                    FireAudio(audioStream);
                }
                else
                {
                    AudioStreamList newAudioStreamList = new AudioStreamList();
                    newAudioStreamList.InsertSorted(audioStream);
                    _audioStreamLists.Add(newAudioStreamList);
                }
            }
        }

        #endregion //Callback

        public void BeginReceiveSearchBackup()
        {
            if (_socketConnection != null)
            {
                _socketConnection.StartReceiveSearch();
            }
        }

        /// <summary>
        /// Returns false before Connect has created a connection; otherwise it returns the
        /// connection's own result.
        /// </summary>
        public bool StartMulticast(int multicastPort)
        {
            if (_socketConnection == null) return false;
            return _socketConnection.StartMulticast(multicastPort);
        }

        public void JoinMulticastGroup(System.Net.IPAddress multicastAddress)
        {
            if (_socketConnection == null) return;
            _socketConnection.JoinMulticastGroup(multicastAddress);
        }

        public void DropMulticastGroup(System.Net.IPAddress multicastAddress)
        {
            if (_socketConnection == null) return;
            _socketConnection.DropMulticastGroup(multicastAddress);
        }

        /// <summary>
        /// TransferSize is 0 over TCP and 1024 otherwise. GetAudioBytes yields successive pieces
        /// until it returns null, and each piece is queued with BeginSend. A null cameraID2 sends
        /// nothing and leaves the sequence unchanged.
        /// </summary>
        public void SendAudioFrame(byte[] cameraID2, byte[] frame)
        {
            AudioTransfer transfer = new AudioTransfer
            {
                TransferSize = (MediaProtocol == 1 ? 0 : 1024)
            };

            if (cameraID2 != null)
            {
                transfer.SetAudioFrame(cameraID2, _frameSequence++, frame);
                byte[] data = transfer.GetAudioBytes();
                while (data != null)
                {
                    _socketConnection.BeginSend(transfer.PacketHeader, data);
                    data = transfer.GetAudioBytes();
                }
            }
        }
    }
}
