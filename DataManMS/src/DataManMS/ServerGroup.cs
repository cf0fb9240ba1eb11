/*
 * Pairs one master control session with one storage session and passes their events, responses and
 * media on to its own subscribers, tagged with ServerGroupID in place of the inner server id.
 * MasterConnect stores the login data, creates the master session and starts a timer that retries
 * the master connection until RestartTime passes. The master's ObjectList_OK response supplies the
 * NVR address, ports and SSL settings, and StorageConnect uses them to open the storage session. A
 * failure or disconnect reported by either session tears down the other and moves ConnectType
 * through Register, Connect and Event; MediaLink_OK with both sessions up announces readiness. The
 * Request, Get and Change methods delegate to whichever session exists and return false, null or
 * nothing when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataManMS.Utility;
using DataManMS.Diagnostics;
using DataManMS.Enumerations;
using DataManMS.Structs;
using DataManMS.EventArgs;

namespace DataManMS
{
    /// <summary>
    /// The timer callback runs on a thread-pool thread and reads and writes the same connection
    /// fields as the public methods and response handlers; only the received-bitrate list is
    /// guarded by a lock.
    /// </summary>
    internal sealed class ServerGroup
    {
        #region sink

        /// <summary>
        /// The int passed to subscribers is this group's ServerGroupID, not the uint server id that
        /// MasterServer or StorageServer reported.
        /// </summary>
        public delegate void DeviceEventSink(int serverGroupID, DataManMS.EventArgs.DeviceEventArgs e);

        /// <summary>
        /// The int result travels back to the storage session through OnVideo, OnAudio and
        /// OnMetadata; those return -1 when no subscriber is attached.
        /// </summary>
        public delegate int MediaEventSink(int serverGroupID, DataManMS.EventArgs.MediaEventArgs e);

        #endregion sink

        #region event

        /// <summary>
        /// Carries device events from both sessions, plus the MasterServerReconnectStart,
        /// MediaReadyEvent and MasterServerReconnectSuccess events that this class builds itself
        /// from connection state changes.
        /// </summary>
        public event DeviceEventSink Event;

        /// <summary>
        /// Every master response reaches this event after internal handling, except a failure or
        /// disconnect while in Event state. Storage responses reach it only for the pass-through,
        /// preset and default cases.
        /// </summary>
        public event DeviceEventSink Response;

        /// <summary>
        /// Each of the three media events is fed only by the matching storage session event,
        /// subscribed once when the storage session is created.
        /// </summary>
        public event MediaEventSink Video;

        public event MediaEventSink Audio;

        public event MediaEventSink Metadata;

        #endregion event

        #region properties

        /// <summary>
        /// Assigned once in the constructor and stamped on every forwarded event and media
        /// callback.
        /// </summary>
        public int ServerGroupID { get; private set; }

        /**
         * store or playback storage server's control port 
         */
        public uint StorageControlSessionID
        {
            get
            {
                // Reads 0 until the master's object list has led StorageConnect to create the
                // storage session.
                return this.storageServer == null ? 0 : this.storageServer.ControlSessionID;
            }
        }

        /**
         * live or playback video stream's protocol 
         */
        public byte LiveMediaProtocol
        {
            get
            {
                // Like the control session id, this is 0 before a storage session exists, so 0
                // means no protocol is known yet.
                return this.storageServer == null ? (byte)0 : this.storageServer.LiveMediaProtocol;
            }
        }

        /**
         * search(such as post or pre alarm search) video stream's protocol 
         */
        public byte SearchMediaProtocol
        {
            get
            {
                // Also 0 before the storage session exists.
                return this.storageServer == null ? (byte)0 : this.storageServer.SearchMediaProtocol;
            }
        }

        public List<VNP_BASE_UNIT> ObjList
        {
            get
            {
                // The list comes from the master session, so it is null until MasterConnect has
                // created one.
                if (this.masterServer != null)
                {
                    return this.masterServer.ObjectList;
                }
                return null;
            }
        }

        /// <summary>
        /// Both sessions must exist and report connected; a master that is up while storage is
        /// down, as counted in OnTimer, still gives false.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // You should run with master server.
                if ((this.masterServer != null) && (this.storageServer != null) && this.masterServer.IsConnected && this.storageServer.IsConnected)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion properties

        #region VNP_SSL_CONFIG

        #region local

        /// <summary>
        /// Current SSL setting. A use_ssl of 1 selects the SSL control port in the reconnect log
        /// and in GetUseSsl. ObjectList_OK and SSL config responses replace the whole object,
        /// Disconnect rewrites use_ssl, and SetSslInfo copies two fields into it.
        /// </summary>
        VNP_SSL_CONFIG _sslInfo = new VNP_SSL_CONFIG();
        #endregion
        
        #endregion


        /// <summary>
        /// Set to the current time at each reconnect attempt in OnTimer.
        /// </summary>
        DateTime masterConnectTime = System.DateTime.Now;

        /// <summary>
        /// Maps camera uid to its preset indices. Keys are created only by RequestReadyToPreset,
        /// and Preset_OK fills the lists of keys that already exist.
        /// </summary>
        private Dictionary<uint, List<int>> presetDic = new Dictionary<uint, List<int>>();

        /// <summary>
        /// Created in the constructor with no due time, so it stays idle until MasterConnect calls
        /// Change. Disconnect without reconnect disposes it and sets the field to null.
        /// </summary>
        public System.Threading.Timer timer;

        private object RecvBitrateLock = new object();
        /// <summary>
        /// Replaced or cleared only by DiskInfoList_OK, under RecvBitrateLock.
        /// </summary>
        List<VNP_BASE_UNIT> _RecvBitrateList = new List<VNP_BASE_UNIT>();
        /// <summary>
        /// The getter returns the current list reference, not a copy. A caller holding it may see
        /// it emptied later, because an empty DiskInfoList_OK clears this same list in place, while
        /// a non-empty one swaps in a new list.
        /// </summary>
        public List<VNP_BASE_UNIT> RecvBitrateList
        {
            get
            {
                List<VNP_BASE_UNIT> tempRecvBitrate = null;
                lock (RecvBitrateLock)
                {
                    tempRecvBitrate = _RecvBitrateList;
                }
                return tempRecvBitrate;
            }
        }
        #region constructor

        /// <summary>
        /// The callback-only Timer constructor leaves the timer with no due time or period until
        /// Change is called.
        /// </summary>
        public ServerGroup(int serverGroupID)
        {
            this.ServerGroupID = serverGroupID;
            if (this.timer == null)
                this.timer = new System.Threading.Timer(this.OnTimer);
        }

        #endregion constructor

        #region public method

        /// <summary>
        /// Stores the address, port, credentials, mode and object id for later reconnects, then
        /// connects. A new MasterServer is built from the parameters, but Connect is passed the
        /// stored fields, including the current _sslInfo and _controlSSLPort.
        /// </summary>
        public void MasterConnect(string address, int controlPort, int controlSSLPort, bool useSSL, string userID, string password, byte[] objectID, VNPE_MODE clientMode, ConnectType connectType, bool useSsl)
        {
            this._address = address;
            this._controlPort = controlPort;
            this._userID = userID;
            this._password = password;
            this._clientMode = clientMode;
            this._objectid = objectID;

            try
            {
                // Logs each object id byte. If objectID is null, the foreach throws and the catch
                // only logs the message, so connecting goes on.
                foreach(var id in this._objectid)
                {
                    NiwDebug.WriteLine("ServerGroup ObjectID : " + id);
                }
                NiwDebug.WriteLine("ServerGroup ObjectID Length : " + this._objectid.Length);
            }
            catch (Exception ex)
            {
                NiwDebug.WriteLine(ex.Message);
            }

            this.ConnectType = connectType;

            // RestartTime is the tick deadline OnTimer checks. Register sets 0, so no retry ever
            // happens. The other types set a deadline five minutes from now, or a far-future tick
            // value for the two listed modes, which keeps retries going indefinitely.
            switch (this.ConnectType)
            {
                case ConnectType.Register: this.RestartTime = 0; break;
                case ConnectType.Connect:
                case ConnectType.Event:
                default:

                    // NIW, NIW-M does not require Host-Client's reconnection.
                    if (this._clientMode == VNPE_MODE.MODE_NETI || this._clientMode == VNPE_MODE.MODE_MEDIA_GATEWAY)
                        this.RestartTime = new System.DateTime(9999, 12, 31).Ticks;
                    else
                        this.RestartTime = System.DateTime.Now.AddMinutes(5).Ticks;
                    break;
            }

            // The master session is created and subscribed once. A second MasterConnect reuses it,
            // so handlers are not attached twice.
            if (this.masterServer == null)
            {
                this.masterServer = new MasterServer(address, controlPort, controlSSLPort, useSSL, userID, password, clientMode, useSsl);
                this.masterServer.Event += this.OnEventFromMasterServer;
                this.masterServer.Response += this.OnResponseFromMasterServer;
            }

            this.masterServer.Connect(
                                    this._address,
                                    this._controlPort,
                                    this._controlSSLPort,
                                    this._sslInfo,
                                    this._userID,
                                    this._password,
                                    this._objectid);

            // First tick after 15000 ms, then every 10000 ms. For example, a call at t=0 gives
            // ticks at 15 s, 25 s, 35 s and so on until the timer is stopped.
            this.timer.Change(15 * 1000, 10 * 1000);
        }

        /// <summary>
        /// Called only from ObjectList_OK, with the NVR's address and ports and the SSL setting in
        /// force at that moment.
        /// </summary>
        private void StorageConnect(uint serverID, string address, int controlPort, int controlSSLPort, int mediaPort, int mediaSSLPort, int multicastPort, VNP_SSL_CONFIG sslInfo)
        {
            // A loopback address gets multicast port 0 whatever the object list said.
            if (address == "127.0.0.1")
            {
                multicastPort = 0;
            }

            // Arms the one-shot MasterServerReconnectStart path in both response handlers. The
            // first later failure in Event state clears the flag and sets a new deadline.
            this.IsFirstTimeEvent = true;

            // The storage session and its five subscriptions are created once. SSL is enabled for
            // it only when use_ssl equals 1.
            if (this.storageServer == null)
            {
                this.storageServer = new StorageServer(serverID, address, controlPort, controlSSLPort, mediaPort, mediaSSLPort, multicastPort,
                    this._userID, this._password, this._clientMode, -1, sslInfo.use_ssl == 1 ? true : false);

                this.storageServer.Event += this.OnEventFromStorageServer;
                this.storageServer.Response += this.OnResponseFromStorageServer;
                this.storageServer.Video += this.OnVideo;
                this.storageServer.Audio += this.OnAudio;
                this.storageServer.Metadata += this.OnMetadata;
            }
            // An object list asked for again while the storage links are up leaves them as they are.
            else if (this.storageServer.IsConnected)
                return;

            // This connect runs both for a new session and for an existing one that is not
            // connected.
            this.storageServer.Connect(address, controlPort, controlSSLPort, mediaPort, mediaSSLPort, sslInfo, _userID, _password);

        }

        /// <summary>
        /// With isReconnect false this is a final shutdown: ConnectType becomes Disconnect,
        /// RestartTime becomes 0 so any remaining tick does nothing, and the timer is disposed.
        /// With isReconnect true, the timer keeps running and can retry the master connection.
        /// </summary>
        public void Disconnect(VNPE_SUB_COMMAND_ID subComm, bool useSSL, bool isReconnect)
        {
            if (!isReconnect)
            {
                this.ConnectType = DataManMS.Enumerations.ConnectType.Disconnect;
                this.RestartTime = 0;
            }

            if (masterServer != null)
            {
                // The sub-command is set on the master before Disconnect so that the disconnect
                // uses it.
                masterServer.DisconnectType = subComm;
                masterServer.Disconnect();
            }

            if (this.storageServer != null)
                this.storageServer.Disconnect();

            if (isReconnect == false && this.timer != null)
            {
                // Timer.Dispose(WaitHandle) signals the handle once pending callbacks finish, so
                // after WaitOne no OnTimer call is still running. If this ran on the timer's own
                // callback thread, WaitOne would wait on itself.
                WaitHandle waitHandle = new AutoResetEvent(false);
                this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                this.timer.Dispose(waitHandle);
                waitHandle.WaitOne(Timeout.Infinite, false);
                waitHandle.Close();
                this.timer = null;
            }           

            //check ssl
            _sslInfo.use_ssl = (uint)(useSSL ? 1 : 0);
        }

        #endregion public method

        #region private method

        /// <summary>
        /// Counts consecutive ticks on which the master was connected but the storage session
        /// existed and was not. It is reset whenever a tick takes any other path.
        /// </summary>
        int nDisCount = 0;
        /// <summary>
        /// Acts only while now is before RestartTime and ConnectType is Register, Connect or Event.
        /// It reconnects a down master, or after repeated storage outages it drops the master so
        /// that a later tick reconnects both. Example with the master up and storage down: ticks
        /// one to three raise the count to 3 and return; tick four makes it 4, which is over 3, so
        /// the master is disconnected about 40 s after the first miss.
        /// </summary>
        private void OnTimer(object obj)
        {
            // Past the deadline, with RestartTime 0, or with ConnectType Disconnect, nothing is
            // retried and only the counter reset at the end runs.
            if (System.DateTime.Now.Ticks < this.RestartTime)
            {
                switch (this.ConnectType)
                {
                    case ConnectType.Register:
                    case ConnectType.Connect:
                    case ConnectType.Event:
                        if (this.masterServer != null && !this.masterServer.IsConnected)
                        {   
                            
                            this.masterConnectTime = DateTime.Now;
                            // Converts the stored ticks back to a DateTime only to log the
                            // deadline and the whole seconds left.
                            var dt = new DateTime(this.RestartTime);
                            string log =
                                string.Format("[{0}:{1}] DM will attempt to reconnect(use ssl = {2}) until {3}.  {4} seconds left.",
                                this._address, this._sslInfo.use_ssl == 1 ? this._controlSSLPort : this._controlPort, this._sslInfo.use_ssl,  dt, (long)dt.Subtract(DateTime.Now).TotalSeconds);

                            NiwDebug.WriteLine(log);

                            // Handlers are re-attached only when the session reports that none is
                            // set, which avoids a duplicate subscription on each retry.
                            if (!this.masterServer.IsSetOnResponse())
                            {
                                this.masterServer.Response += OnResponseFromMasterServer;
                            }

                            if (!this.masterServer.IsSetOnEvent())
                            {
                                this.masterServer.Event += OnEventFromMasterServer;
                            }
                            
                            // Each retry reuses the stored address, ports, credentials, object id
                            // and current _sslInfo, so a password change or SSL change made
                            // meanwhile is used.
                            this.masterServer.Connect(
                                this._address,
                                this._controlPort,
                                this._controlSSLPort,
                                this._sslInfo,
                                this._userID,
                                this._password,
                                this._objectid);
                        }
                        // NIW 타임아웃 5분 이지만 , Storage 가 3번 연속 끊겨 있는지 확인후 Mastr 끊고 재접속 시도 한다.
                        else if (this.storageServer != null && !this.storageServer.IsConnected)
                        {
                            // The early return keeps the count across ticks. Every other path ends
                            // at one of the resets below.
                            nDisCount++;
                            if (nDisCount > 3)
                            {
                                // This disconnect uses the same object sub-command that the
                                // storage failure handler uses.
                                NiwDebug.WriteLine("@@@ timer");
                                masterServer.DisconnectType = VNPE_SUB_COMMAND_ID.CMD_SUB_DISCONNECT_OBJECT;
                                masterServer.Disconnect();
                            }
                            return;
                        }
                        // Reached when the master was just reconnected or both sessions look fine,
                        // so the storage outage streak restarts.
                        nDisCount = 0;
                        break;
                }
            }

            // 타임아웃 5분 이내에 정상적으로 연결은 된 경우 무조건 카운트 0으로 만든다.
            nDisCount = 0;
        }

        /// <summary>
        /// Master events are forwarded unchanged apart from the group id. Nothing is done with them
        /// here.
        /// </summary>
        private void OnEventFromMasterServer(uint serverID, DataManMS.EventArgs.DeviceEventArgs e)
        {
            if (Event != null)
            {
                this.Event(this.ServerGroupID, e);
            }
        }

        /// <summary>
        /// A MediaInfoChangeEvent from storage makes the master request timezone info with a fresh
        /// sequence number, and then the event is still forwarded.
        /// </summary>
        private void OnEventFromStorageServer(uint serverID, DataManMS.EventArgs.DeviceEventArgs e)
        {
            switch (e.EventCode)
            {
                case DataManMS.Enumerations.EventCode.MediaInfoChangeEvent:
                    if (this.masterServer != null)
                        this.masterServer.RequestXml(VNPE_COMMAND_ID.CMD_GET_TIMEZONE_INFO, Seq.Increment());
                    break;
            }

            if (Event != null)
            {
                this.Event(this.ServerGroupID, e);
            }
        }

        /// <summary>
        /// Updates connection state, ports, SSL, credentials and cached data from master responses,
        /// then forwards the response. The one exception is the failure path in Event state, which
        /// returns early.
        /// </summary>
        private void OnResponseFromMasterServer(uint serverID, DataManMS.EventArgs.DeviceEventArgs e)
        {
            switch (e.ResponseCode)
            {
                case DataManMS.Enumerations.ResponseCode.Connect_Failed:
                case DataManMS.Enumerations.ResponseCode.Authenticate_Failed:
                case DataManMS.Enumerations.ResponseCode.Disconnect_OK:
                    /**
                     * Disconnected from master server.
                     */
                    if (this.storageServer != null && this.storageServer.IsConnected)
                        this.storageServer.Disconnect();

                    // Register stops the timer and retries. Connect only switches to Event and
                    // keeps the existing deadline. Event, on its first failure since
                    // StorageConnect, sets a new deadline and raises MasterServerReconnectStart.
                    // Disconnect falls through without change.
                    switch (this.ConnectType)
                    {
                        case ConnectType.Register:
                            this.RestartTime = 0;
                            this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                            break;

                        case ConnectType.Connect:   // first
                            this.ConnectType = ConnectType.Event;
                            break;

                        case ConnectType.Event:     // safe
                            if (this.IsFirstTimeEvent)
                            {
                                this.IsFirstTimeEvent = false;

                                // NIW, NIW-M does not require Host-Client's reconnection.
                                if (this._clientMode == VNPE_MODE.MODE_NETI || this._clientMode == VNPE_MODE.MODE_MEDIA_GATEWAY)
                                    this.RestartTime = new System.DateTime(9999, 12, 31).Ticks;
                                else
                                    this.RestartTime = System.DateTime.Now.AddMinutes(5).Ticks;

                                if (this.Event != null)
                                {
                                    this.Event(this.ServerGroupID,
                                        new DeviceEventArgs() { EventCode = DataManMS.Enumerations.EventCode.MasterServerReconnectStart });
                                }
                            }
                            // Returning here skips the Response forwarding at the end, so
                            // subscribers get the reconnect event instead of the failure response.
                            return;
                    }
                    break;
                // Only the first NVR entry is handled. Every branch inside the if leaves the loop,
                // whether it connects storage, reconnects the master or fails the cast.
                case DataManMS.Enumerations.ResponseCode.ObjectList_OK:
                    var list = e.Data as List<VNP_BASE_UNIT>;
                    foreach (VNP_BASE_UNIT obj in list)
                    {
                        if (obj.type == (byte)VNPE_TYPE.OBJECT_TYPE_NVR)
                        {
                            var nvr = obj as VNP_NVR;
                            // An NVR-typed entry that is not a VNP_NVR ends the scan with no
                            // storage connect.
                            if (nvr == null)
                                break;

                            // This may be a redundant behavior.
                            // In Microserver, Master Server port is not changed. (8600 -> 8600)
                            // However, in Wizard One, Master Server port is changed. (8600 -> 8700)
                            int multicast_port = 0;
                            // The network info entry with the same uid supplies the master SSL
                            // control port and the multicast port. If none exists, the SSL port
                            // keeps its old value and multicast stays 0.
                            VNP_NETWORK_INFO info = list.Find(netInfo => netInfo.uid == nvr.uid && netInfo.type == (byte)VNPE_TYPE.OBJECT_TYPE_NETWORK_INFO) as VNP_NETWORK_INFO;
                            if (info != null)
                            {
                                this._controlSSLPort = info.master_control_ssl_port;
                                multicast_port = info.multicast_port;
                            }

                            #region ssl
                            //get ssl info of nvr
                            VNP_SSL_CONFIG sslResult = null;
                            // If several SSL config entries share the NVR uid, the last one in the
                            // list wins.
                            foreach (VNP_BASE_UNIT item in list)
                            {
                                if (item.uid == nvr.uid && item.type == (byte)VNPE_TYPE.OBJECT_TYPE_SSL_CONFIG)
                                {
                                    sslResult = item as VNP_SSL_CONFIG;
                                }
                            }
                            if (sslResult != null)
                            {
                                bool isInitalChange = false;
                                // Only a change in use_ssl counts as a change, so an equal flag
                                // with a different host_name does not reconnect.
                                if (this._sslInfo.use_ssl != sslResult.use_ssl)
                                {
                                    isInitalChange = true;
                                }
                                // The whole object is replaced, so fields set earlier by
                                // SetSslInfo are lost here.
                                this._sslInfo = sslResult;

                                if (isInitalChange)
                                {
                                    // The master is reconnected with the new SSL flag and storage
                                    // is not connected this time. Storage then waits for a later
                                    // ObjectList_OK that reaches the code below with a matching
                                    // flag.
                                    masterServer.Disconnect();
                                    masterServer.Connect(this._address, this._controlPort, this._controlSSLPort, this._sslInfo,
                                    this._userID, this._password, this._objectid);
                                    break;
                                }
                            }
                            #endregion

                            // The NVR address arrives as bytes and is converted to a string before
                            // use.
                            this.StorageConnect(nvr.uid, ObjectByteArrayConverter.ByteArrayToString(nvr.address), nvr.storage_control_port, nvr.storage_control_ssl_port, nvr.storage_media_port, nvr.storage_media_ssl_port, multicast_port, this._sslInfo);
                            NiwDebug.WriteLine(string.Format("OnResponseFromMasterServer - StorageConnect(SSL Use = {0})", this._sslInfo.use_ssl));
                            break;
                        }
                    }
                    break;
                // Each deleted NVR triggers a full, non-reconnect Disconnect, which stops both
                // sessions and disposes the timer. A list without an NVR changes nothing.
                case DataManMS.Enumerations.ResponseCode.DeleteObject_OK:
                    var delObj = e.Data as List<VNP_BASE_UNIT>;
                    var list1 = delObj.FindAll(obj => obj.type == (byte)VNPE_TYPE.OBJECT_TYPE_NVR);
                    foreach (VNP_BASE_UNIT deletedNvr in list1)
                    {
                        this.Disconnect(VNPE_SUB_COMMAND_ID.CMD_SUB_NONE, false, false);
                    }
                    break;
                // Both the OK and Failed change responses are checked for the logged-in user. A
                // new password goes into both sessions and the stored field, so later reconnects
                // log in with it.
                case DataManMS.Enumerations.ResponseCode.ChangeObject_OK:
                case DataManMS.Enumerations.ResponseCode.ChangeObject_Failed:
                    var changeDeletedObjects = e.Data as List<VNP_BASE_UNIT>;
                    // The user is matched by its name bytes converted to a string and compared
                    // with the stored user id.
                    var user = changeDeletedObjects.Find(item => item.type == (byte)VNPE_TYPE.OBJECT_TYPE_USER && ObjectByteArrayConverter.ByteArrayToString(item.name) == this._userID) as VNP_USER;
                    if (user != null)
                    {
                        var chagedUserPassword = ObjectByteArrayConverter.ByteArrayToString(user.password);
                        if (chagedUserPassword != this._password)
                        {
                            this.masterServer.Password = chagedUserPassword;
                            if (this.storageServer != null)
                                this.storageServer.Password = chagedUserPassword;
                            this._password = chagedUserPassword;
                        }
                    }
                    break;
                // Only received-bitrate entries are kept. A response without them empties the
                // cached list instead of leaving stale values.
                case DataManMS.Enumerations.ResponseCode.DiskInfoList_OK:
                    {
                        if (e.Data is List<VNP_BASE_UNIT>)
                        {
                            List<VNP_BASE_UNIT> temp = (e.Data as List<VNP_BASE_UNIT>).FindAll(obj => obj.type == (byte)VNPE_TYPE.OBJECT_TYPE_RECV_BITRATE);
                            lock (RecvBitrateLock)
                            {
                                if (temp.Count > 0)
                                {
                                    _RecvBitrateList = new List<VNP_BASE_UNIT>(temp);
                                }
                                else
                                {
                                    _RecvBitrateList.Clear();
                                }
                            }


                        }
                    }
                    break;
                case ResponseCode.SSLConfig_OK:
                case ResponseCode.GetSSLConfig_OK:
                    // Replaces the whole SSL object. This does not reconnect; the new setting
                    // takes effect at the next connect.
                    if (e.Data is VNP_SSL_CONFIG)
                    {
                        VNP_SSL_CONFIG result = e.Data as VNP_SSL_CONFIG;
                        if (result != null)
                        {
                            this._sslInfo = result;
                        }
                    }
                    break;
                // These codes need no internal handling and are forwarded below like the rest.
                case ResponseCode.Authenticate_OK:
                    break;
                case ResponseCode.Disconnect_Failed:
                    break;
                case ResponseCode.ObjectList_Failed:
                    break;
                case ResponseCode.DeleteObject_Failed:
                    break;
                case ResponseCode.SSLConfig_Failed:
                    break;
            }
            // Reached by every case except the Event-state failure branch, which returns earlier.
            if (Response != null)
            {
                this.Response(this.ServerGroupID, e);
            }
         }

        /// <summary>
        /// Mirrors the master handler for failures, but forwards only a chosen set of codes.
        /// Failures and MediaLink_OK are turned into state changes or synthesized events and are
        /// not forwarded.
        /// </summary>
        private void OnResponseFromStorageServer(uint serverID, DataManMS.EventArgs.DeviceEventArgs e)
        {
            switch (e.ResponseCode)
            {
                case DataManMS.Enumerations.ResponseCode.Connect_Failed:
                case DataManMS.Enumerations.ResponseCode.Authenticate_Failed:
                case DataManMS.Enumerations.ResponseCode.Disconnect_OK:
                    // A storage failure pulls the master down with the object sub-command, the
                    // same one OnTimer uses after repeated storage outages.
                    if (this.masterServer != null && this.masterServer.IsConnected)
                    {
                        this.masterServer.DisconnectType = VNPE_SUB_COMMAND_ID.CMD_SUB_DISCONNECT_OBJECT;
                        this.masterServer.Disconnect();
                    }

                    // Same transitions as the master handler, except that the Event branch breaks
                    // instead of returning. Because no Response call exists on this path, the
                    // failure still is not forwarded.
                    switch (this.ConnectType)
                    {
                        case ConnectType.Register:
                            this.RestartTime = 0;
                            this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                            break;

                        case ConnectType.Connect:   // first
                            this.ConnectType = ConnectType.Event;
                            break;

                        case ConnectType.Event:     // safe
                            if (this.IsFirstTimeEvent)
                            {
                                this.IsFirstTimeEvent = false;

                                // NIW, NIW-M does not require Host-Client's reconnection.
                                if (this._clientMode == VNPE_MODE.MODE_NETI || this._clientMode == VNPE_MODE.MODE_MEDIA_GATEWAY)
                                    this.RestartTime = new System.DateTime(9999, 12, 31).Ticks;
                                else
                                    this.RestartTime = System.DateTime.Now.AddMinutes(5).Ticks;

                                if (this.Event != null)
                                {
                                    this.Event(this.ServerGroupID,
                                        new DeviceEventArgs() { EventCode = DataManMS.Enumerations.EventCode.MasterServerReconnectStart });
                                }
                            }
                            break;
                    }
                    break;
                case DataManMS.Enumerations.ResponseCode.Authenticate_OK:
                    break;
                // Progress and result codes for import, export and firmware upgrade go straight to
                // subscribers.
                case DataManMS.Enumerations.ResponseCode.ConfigImport_OK:
                case DataManMS.Enumerations.ResponseCode.ConfigImport_InProgress:
                case DataManMS.Enumerations.ResponseCode.ConfigImport_Failed:
                case DataManMS.Enumerations.ResponseCode.ConfigExport_OK:
                case DataManMS.Enumerations.ResponseCode.ConfigExport_InProgress:
                case DataManMS.Enumerations.ResponseCode.ConfigExport_Failed:
                case DataManMS.Enumerations.ResponseCode.FirmwareUpgrade_OK:
                case DataManMS.Enumerations.ResponseCode.FirmwareUpgrade_InProgress:
                case DataManMS.Enumerations.ResponseCode.FirmwareUpgrade_Failed:
                    if (this.Response != null)
                    {
                        this.Response(this.ServerGroupID, e);
                    }
                    break;
                // The camera is looked up through the master's object list. Only cameras given a
                // key by RequestReadyToPreset are updated, and their list is cleared and refilled
                // in place, so lists already returned by GetPreset see the new indices.
                case DataManMS.Enumerations.ResponseCode.Preset_OK:
                    VNP_PTZ_LIST list = e.Data as VNP_PTZ_LIST;
                    VNP_CAMERA cam = this.GetObject(list.uid) as VNP_CAMERA;
                    if (cam != null && this.presetDic.ContainsKey(cam.uid))
                    {
                        this.presetDic[cam.uid].Clear();
                        foreach (VNP_PTZ_UNIT unit in list.list)
                        {
                            this.presetDic[cam.uid].Add(unit.index);
                        }
                    }

                    if (this.Response != null)
                    {
                        this.Response(this.ServerGroupID, e);
                    }
                    break;
                case DataManMS.Enumerations.ResponseCode.MediaLink_OK:
                    // A storage link that comes up while its master is not connected is dropped; the
                    // master's next login connects it again.
                    if (this.masterServer != null && this.storageServer != null && !this.masterServer.IsConnected)
                        this.storageServer.Disconnect();
                    // Readiness is reported only when both sessions exist and are connected.
                    // Register and Connect move to Event and raise MediaReadyEvent. Event means a
                    // reconnect has finished and raises MasterServerReconnectSuccess.
                    if (this.masterServer != null && this.storageServer != null && this.masterServer.IsConnected && this.storageServer.IsConnected)
                    {                           
                        switch (this.ConnectType)
                        {
                            case ConnectType.Register:
                            case ConnectType.Connect:   // first
                                this.ConnectType = ConnectType.Event;

                                if (this.Event != null)
                                {
                                    this.Event(this.ServerGroupID,
                                        new DeviceEventArgs() { EventCode = DataManMS.Enumerations.EventCode.MediaReadyEvent });
                                }
                                break;

                            case ConnectType.Event:     // safe
                                if (this.Event != null)
                                {
                                    this.Event(this.ServerGroupID,
                                        new DeviceEventArgs() { EventCode = DataManMS.Enumerations.EventCode.MasterServerReconnectSuccess });
                                }
                                break;
                        }
                    }
                    break;
                default:
                    // Any code not named above reaches subscribers unchanged.
                    if (this.Response != null)
                    {
                        this.Response(this.ServerGroupID, e);
                    }
                    break;
            }
        }

        /// <summary>
        /// Passes the frame on with the group id and returns the subscriber's result. The server id
        /// is ignored.
        /// </summary>
        public int OnVideo(uint serverID, DataManMS.EventArgs.MediaEventArgs e)
        {
            if (this.Video != null)
            {
                return this.Video(this.ServerGroupID, e);
            }

            return -1; // -1 : failed, 0 : success
        }

        public int OnAudio(uint serverID, DataManMS.EventArgs.MediaEventArgs e)
        {
            if (this.Audio != null)
            {
                return this.Audio(this.ServerGroupID, e);
            }
            return -1;
        }

        public int OnMetadata(uint serverID, DataManMS.EventArgs.MediaEventArgs e)
        {
            if (Metadata != null)
            {
                return Metadata(this.ServerGroupID, e);
            }
            return -1;
        }

        #endregion private method

        #region REQUEST

        /// <summary>
        /// Each RequestMaster overload returns false when no master session exists, and otherwise
        /// returns the session's RequestXml result.
        /// </summary>
        public bool RequestMaster(VNPE_COMMAND_ID cmdID, ushort seq)
        {
            return (this.masterServer != null && this.masterServer.RequestXml(cmdID, seq));
        }
        /**
          * @param data: Xml body if command_sub has any other length not 8bits, then data is null
          * @ingroup Request
          */
        public bool RequestMaster(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq)
        {
            return (this.masterServer != null && this.masterServer.RequestXml(cmdID, subCmdID, seq));
        }

        public bool RequestMaster(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq)
        {
            return (this.masterServer != null && this.masterServer.RequestXml(cmdID, body, seq));
        }
        /**
          * @param data: Xml body if command_sub has any other length not 8bits, then data is null
          * @ingroup Request
          */
        public bool RequestMaster(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq)
        {
            return (this.masterServer != null && this.masterServer.RequestXml(cmdID, subCmdID, body, seq));
        }
        /**
          * @param data: Xml body if command_sub has any other length not 8bits, then data is null
          * @ingroup Request
          */
        public bool RequestMaster(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq)
        {
            return (this.masterServer != null && this.masterServer.RequestXml(cmdID, subCmdID, body, data, seq));
        }

        /// <summary>
        /// Each RequestStorage overload follows the same pattern against the storage session.
        /// Before ObjectList_OK has created that session, they return false or do nothing.
        /// </summary>
        public bool RequestStorage(VNPE_COMMAND_ID cmdID, ushort seq)
        {
            return (this.storageServer != null && this.storageServer.RequestXml(cmdID, seq));
        }

        public bool RequestStorage(VNPE_COMMAND_ID cmdID, byte vnpe_sub_command_id, ushort seq)
        {
            return (this.storageServer != null && this.storageServer.RequestXml(cmdID, vnpe_sub_command_id, seq));
        }

        public bool RequestStorage(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq)
        {
            return (this.storageServer != null && this.storageServer.RequestXml(cmdID, body, seq));
        }

        /// <summary>
        /// This overload and the search overload below drop RequestXml's result, so callers cannot
        /// tell whether sending succeeded.
        /// </summary>
        public void RequestStorage(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq)
        {
            if (this.storageServer != null)
                this.storageServer.RequestXml(cmdID, subCmdID, seq);
        }

        public bool RequestStorage(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq)
        {
            return (this.storageServer != null && this.storageServer.RequestXml(cmdID, subCmdID, body, seq));
        }

        public bool RequestStorage(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq)
        {
            return (this.storageServer != null && this.storageServer.RequestXml(cmdID, subCmdID, body, data, seq));
        }

        public void RequestStorage(VNPE_COMMAND_ID cmdID, VNPE_SEARCH_SUBCMD subCmdID, byte[] body, ushort seq)
        {
            if (this.storageServer != null)
                this.storageServer.RequestXml(cmdID, subCmdID, body, seq);
        }

        public bool RequestStorage(VNPE_COMMAND_ID cmdID, byte[] body, byte[] data, ushort seq)
        {
            return (this.storageServer != null && this.storageServer.RequestXml(cmdID, body, data, seq));
        }

        /// <summary>
        /// The serverID argument is not used. The call goes to the single storage session if it
        /// exists.
        /// </summary>
        public void BeginReceiveSearchBackup(uint serverID)
        {
            if (this.storageServer != null)
                this.storageServer.BeginReceiveSearchBackup();
        }

        /// <summary>
        /// Sends nothing. When the storage session exists and bit 0x0020 of items is set, it
        /// replaces the stored user id and password in storage and here with fixed values. For
        /// example, items 0x0021 applies them and 0x0010 leaves everything unchanged. The master
        /// session's password is not touched here.
        /// </summary>
        public void RequestSystemInitialization(int items)
        {
            if (this.storageServer != null && (items & 0x0020/* VNPE_INIT_ITEM.INIT_ITEM_ADMIN*/) != 0)
            {
                this.storageServer.UserID = "admin";
                this.storageServer.Password = "4321";

                this._userID = "admin";
                this._password = "4321";
            }
        }

        /// <summary>
        /// Resets the preset cache and asks storage for each camera's preset list with a fresh
        /// sequence number. Preset_OK later fills the lists. An empty camera list leaves the old
        /// cache in place, and a duplicate uid makes Dictionary.Add throw.
        /// </summary>
        public void RequestReadyToPreset()
        {
            if (this.masterServer == null)
                return;

            List<VNP_BASE_UNIT> list = this.GetAllCameras();
            if (list.Count > 0)
            {
                this.presetDic.Clear();
                foreach (VNP_BASE_UNIT cam in list)
                {
                    this.presetDic.Add(cam.uid, new List<int>());
                    // Each request is a PTZ_CONTROL XML body with the preset-list sub-command,
                    // index 0 and an empty name, sent as CMD_PRESET.
                    XMLHelper xml = new XMLHelper("PTZ_CONTROL");
                    xml.SetAttribute("uid", (uint)cam.uid);
                    xml.SetAttribute("command_sub", (short)XMLCommandSub.SUB_PRESET_LIST);
                    xml.SetAttribute("index", (int)0);
                    xml.SetAttribute("name", (string)"");
                    byte[] data = xml.XmlToArray();
                    this.RequestStorage(VNPE_COMMAND_ID.CMD_PRESET, data, Seq.Increment());
                }
            }
        }

        /// <summary>
        /// The ChangeObject overloads and ChangeArchivingSchedule return false without a master
        /// session, and otherwise return the session's result.
        /// </summary>
        public bool ChangeObject(object obj, byte subType, ushort seq)
        {
            return (this.masterServer != null && this.masterServer.ChangeObject(obj, subType, seq));
        }
        public bool ChangeObject(object obj, byte subType, byte[] stream, ushort seq)
        {
            return (this.masterServer != null && this.masterServer.ChangeObject(obj, subType, stream, seq));
        }

        public bool ChangeArchivingSchedule(byte[] buf, ushort seq)
        {
            return (this.masterServer != null && this.masterServer.ChangeArchivingSchedule(buf, seq));
        }

        public bool ChangeObject(byte[] objStruct, byte subType)
        {
            return (this.masterServer != null && this.masterServer.ChangeObject(objStruct, subType));
        }

        #endregion REQUEST

        #region get data

        /// <summary>
        /// Every lookup below reads the master session's object list and returns null when there is
        /// no master session.
        /// </summary>
        public VNP_BASE_UNIT GetObject(uint objectID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetObject(objectID);
            }
            return null;
        }

        public VNP_BASE_UNIT GetObject(uint objectID, byte type, byte subType)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetObject(objectID, type, subType);
            }
            return null;
        }

        public VNP_BASE_UNIT GetObject(byte[] objectID2)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetObject(objectID2);
            }
            return null;
        }

        public VNP_BASE_UNIT GetContainingDevice(uint objectID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetContainingDevice(objectID);
            }
            return null;
        }

        public VNP_NVR GetNVR()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetNVR();
            }
            return null;
        }

        public VNP_BASE_UNIT GetContainingStorageServer(uint objectID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetContainingStorageServer(objectID);
            }
            return null;

        }

        public List<VNP_BASE_UNIT> GetAllStorageServers()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllStorageServers();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllDevices()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllDevices();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllCameras()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllCameras();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllCameras(uint deviceID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllCameras(deviceID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllVideos(uint cameraID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllVideos(cameraID);
            }
            return null;
        }

        public VNP_BASE_UNIT GetNtpServer()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetNtpServer();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint deviceID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllAlarmIns(deviceID);
            }
            return null;
        }

        public List<uint> GetAllAuthCamera(uint userGroupUID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllAuthCamera(userGroupUID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, byte type)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllAlarmIns(cameraID, type);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, uint emailID, byte type)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllAlarmIns(cameraID, emailID, type);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllAlarmOuts()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllAlarmOuts();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllAlarmOuts(uint deviceID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllAlarmOuts(deviceID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllLayouts()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllLayouts();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllSchedules()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllSchedules();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllScheduleLines(uint scheduleID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllScheduleLines(scheduleID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllScheduleRemoteBackupLines(uint scheduleID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllScheduleRemoteBackupLines(scheduleID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllEmails()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllEmails();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllEmailReceivers(uint emailID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllEmailReceivers(emailID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllEmailCCs(uint emailID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllEmailCCs(emailID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllEmailCameras(uint emailID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllEmailCameras(emailID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllEmailCameraAlrams(uint emailID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllEmailCameraAlrams(emailID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllBackupCommon()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllBackupCommon();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllBackupSchedules()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllBackupSchedules();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllBackupRemotes()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllBackupRemotes();
            }
            return null;
        }


        public List<VNP_BASE_UNIT> GetAllUserGroups()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllUserGroups();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllUsers(uint userGroupID)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllUsers(userGroupID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllDiskInfos()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllDiskInfos();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllIpFilters()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllIpFilters();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllDeviceSps()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllDeviceSps();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllVendors()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllVendors();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllEventSounds()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllEventSounds();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllEventSoundFiles()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllEventSoundFiles();
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllCamRecExpHour()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllCamRecExpHour();
            }
            return null;
        }

        /// <summary>
        /// The ChangeVideoSettings overloads do nothing without a master session.
        /// </summary>
        public void ChangeVideoSettings(byte[] videoSettingStructs, DataManMS.Enumerations.VideoSource source)
        {
            if (this.masterServer != null)
            {
                this.masterServer.ChangeVideoSettings(videoSettingStructs, source);
            }
        }

        public void ChangeVideoSettings(VNP_VIDEO_SETTING videoSetting, VideoSource videoSource)
        {
            if (this.masterServer != null)
            {
                this.masterServer.ChangeVideoSettings(videoSetting, videoSource);
            }
        }

        public void ChangeVideoSettings(VNP_VIDEO_SETTING videoSetting, uint videoUID, ushort seq)
        {
            if (this.masterServer != null)
            {
                this.masterServer.ChangeVideoSettings(videoSetting, videoUID, seq);
            }
        }

        public VNP_VIDEO_INFO GetVideoInfo(uint cameraID, DataManMS.Enumerations.VideoSource source)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetVideoInfo(cameraID, source);
            }
            return null;
        }

        public VNP_VIDEO_INFO GetVideoInfo(uint videoInfo)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetVideoInfo(videoInfo);
            }
            return null;
        }


        public List<VNP_CODEC_INFO> GetCodecType(uint cameraUid)
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetCodecType(cameraUid);
            }
            return null;
        }

        /// <summary>
        /// Does nothing without a master session. Otherwise the settings bytes go straight to the
        /// master.
        /// </summary>
        public void RequestWindowsLogon(byte[] systemSettingStruct)
        {
            if (masterServer != null)
            {
                this.masterServer.RequestWindowsLogon(systemSettingStruct);
            }
        }

        public void TestFTPBackup<T>(T obj, byte subType)
        {
            if (this.masterServer != null)
            {
                this.masterServer.TestFTPBackup<T>(obj, subType);
            }
        }

        /// <summary>
        /// The camera is found through the master's object list, and its oid, not the uid passed
        /// in, addresses the frame on the storage session.
        /// </summary>
        public void SendAudioFrame(uint cameraID, byte[] frame)
        {
            if (storageServer != null)
            {
                VNP_CAMERA cam = GetObject(cameraID) as VNP_CAMERA;
                storageServer.SendAudioFrame(cam.oid, frame);
            }
        }

        /// <summary>
        /// mic_idx is read in parallel with the NVR's camera_activate array, and a nonzero byte
        /// selects that entry. For example, camera_activate {11, 12, 13} with mic_idx {0, 1, 1}
        /// broadcasts to {12, 13}. mic_idx must be at least as long as camera_activate.
        /// </summary>
        public void SendAudioFrameBroadcast(byte[] mic_idx, byte[] frame)
        {
            if (storageServer != null)
            {
                VNP_NVR nvr = GetNVR();
                List<uint> activate_mic = new List<uint>();
                uint tempIdx = 0;
                foreach (var item in nvr.camera_activate)
                {
                    if (mic_idx[tempIdx] > 0)
                    {
                        activate_mic.Add(nvr.camera_activate[tempIdx]);
                    }
                    tempIdx++;
                }
                storageServer.SendAudioFrameBroadcast(activate_mic.ToArray(), frame);
            }
        }

        /// <summary>
        /// Uses the same uid-to-oid lookup as SendAudioFrame, then sends on the storage session.
        /// </summary>
        public void SendMetaFrame(uint cameraID, byte[] frame)
        {
            VNP_CAMERA cam = null;
            if (storageServer != null)
            {
                cam = GetObject(cameraID) as VNP_CAMERA;
                storageServer.SendMetaFrame(cam.oid, frame);
            }
        }

        /// <summary>
        /// objectID is not used. Both values come from the single storage session, and without one
        /// the caller's ref values are left as they were.
        /// </summary>
        public void GetTimezoneInfo(uint objectID, ref int timezone, ref byte daylight)
        {
            if (this.storageServer != null)
            {
                timezone = this.storageServer.Timezone;
                daylight = this.storageServer.Daylight;
            }
        }

        public string GetVersion()
        {
            System.DateTime t = DataManMS.Information.DataManInfo.RetrieveLinkerTimestamp();
            // Builds model, then "_v1.36_", then the linker timestamp's year, month and day. The
            // 00 format pads month and day to two digits (month 3, day 7 gives "0307") and prints
            // the year in full.
            return string.Format("{0}_v1.36_{1:00}{2:00}{3:00}", ObjectByteArrayConverter.ByteArrayToString(this.masterServer.GetNVR().model), t.Year, t.Month, t.Day);
        }

        /// <summary>
        /// Returns the cached list itself, so later Preset_OK updates show through it. Unknown
        /// cameras get a new empty list that is not stored.
        /// </summary>
        public List<int> GetPreset(uint cameraID)
        {
            if (this.presetDic.ContainsKey(cameraID))
            {
                return presetDic[cameraID];
            }
            return new List<int>();
        }

        public List<VNP_BASE_UNIT> GetAllArchivingSchedules()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllArchivingSchedules();
            }
            return null;

        }

        #region VNP_SSL_CONFIG

        // ssl
        public bool GetUseSsl()
        {
            // Only a use_ssl of exactly 1 counts as on; 0 or any other value gives false.
            if (this._sslInfo.use_ssl != 1)
                return false;
            return true;
        }


        /// <summary>
        /// This is the SSL control port last taken from the NVR network info, widened to long.
        /// </summary>
        public long GetSslCtrlPort()
        {
            return (long)this._controlSSLPort;
        }

        /// <summary>
        /// Copies only host_name and use_ssl into the existing object and keeps the caller's object
        /// out of this class. The next ObjectList_OK or SSL config response replaces the whole
        /// object.
        /// </summary>
        public void SetSslInfo(VNP_SSL_CONFIG sslInfo)
        {
            _sslInfo.host_name = sslInfo.host_name;
            _sslInfo.use_ssl = sslInfo.use_ssl;
        }

        #endregion

        #region private variable
        /// <summary>
        /// Chooses between the far-future and five-minute retry deadlines.
        /// </summary>
        VNPE_MODE _clientMode;
        #endregion

        #region connect host
        /// <summary>
        /// Created by MasterConnect and kept for the object's life. It is the source of every Get
        /// lookup and of the object list.
        /// </summary>
        private MasterServer masterServer;
        /// <summary>
        /// Created by StorageConnect after the master's object list arrives, and then reused for
        /// later connects.
        /// </summary>
        private StorageServer storageServer;
        private string _address;
        private int _controlPort;
        /// <summary>
        /// Not set by MasterConnect. It is updated from the NVR network info in ObjectList_OK, and
        /// reconnects and the log use it when use_ssl is 1.
        /// </summary>
        private int _controlSSLPort;
        private string _userID;
        /// <summary>
        /// Updated by ChangeObject responses and RequestSystemInitialization, and read by every
        /// reconnect.
        /// </summary>
        private string _password;
        private byte[] _objectid;
        /// <summary>
        /// A DateTime tick count. OnTimer retries only while now is below it, so 0 disables
        /// retries.
        /// </summary>
        private long RestartTime { get; set; }

        #endregion

        /// <summary>
        /// Moves Register or Connect to Event after media readiness or a first failure, and to
        /// Disconnect on final shutdown.
        /// </summary>
        private ConnectType ConnectType;
        /// <summary>
        /// Set by StorageConnect and cleared by the first Event-state failure, so
        /// MasterServerReconnectStart is raised at most once per storage connect.
        /// </summary>
        private bool IsFirstTimeEvent;
        #endregion
        /// <summary>
        /// Does nothing without a master session. The result of the delete request is not returned.
        /// </summary>
        public void RequestDeleteObject(VNP_BASE_UNIT obj, VNPE_SUB_COMMAND_ID subCmdID, ushort seq)
        {
            if (this.masterServer != null)
                this.masterServer.RequestDeleteObject(obj, subCmdID, seq);
        }
    }
}
