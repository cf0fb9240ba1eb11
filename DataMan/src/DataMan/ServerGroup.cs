/*
 * Groups a master server connection and a storage server connection under one integer ID and
 * re-raises their events, responses and media frames as if they came from a single source.
 * MasterConnect caches the credentials, sets a reconnect deadline and starts a 15-second timer.
 * When the master reports ObjectList_OK, the first type-32 unit in the list supplies the address
 * and ports used to connect the storage server. A failure or disconnect on either side tears down
 * the other, and ConnectType (Register, Connect, Event, Disconnect) decides whether OnTimer keeps
 * retrying the master until RestartTime. Most remaining members pass requests or object queries to
 * one of the two servers, and do nothing or return null until that server object has been created.
 */
using System;
using System.Collections.Generic;

using System.Threading;
using System.Net.Sockets;

using DataMan.Diagnostics;
using DataMan.Enumerations;
using DataMan.Structs;
using DataMan.EventArgs;
using DataMan.Information;
using DataMan.Utility;

namespace DataMan
{
    /// <summary>
    /// Master&Storage 재설정을 위해 묶어서 관리
    /// </summary>
    sealed class ServerGroup
    {
        /// <summary>
        /// Connection parameters cached by MasterConnect so that OnTimer can call
        /// masterServer.Connect again with no caller involved. _password changes when a
        /// ChangeObject response carries a new password for _userID, and both _userID and _password
        /// change in RequestSystemInitialization.
        /// </summary>
        private string _address;
        private int _controlPort;
        private int _mediaPort;
        private string _userID;
        private string _password;
        private VNPE_MODE _clientMode;

        /// <summary>
        /// Sent as the first argument of every event this group raises, in place of the per-server
        /// ID that the inner servers report.
        /// </summary>
        public int ServerGroupID { get; private set; }
        /// <summary>
        /// These properties report 0, or null for ObjList, only until the matching server object is
        /// created in MasterConnect or StorageConnect. Disconnect does not discard those objects,
        /// so afterwards the values come from the disconnected servers.
        /// </summary>
        public uint StorageControlSessionID { get { return storageServer == null ? 0 : storageServer.ControlSessionID; } }
        public byte LiveMediaProtocol { get { return storageServer == null ? (byte)0 : storageServer.LiveMediaProtocol; } }
        public byte SearchMediaProtocol { get { return storageServer == null ? (byte)0 : storageServer.SearchMediaProtocol; } }
        public List<VNP_BASE_UNIT> ObjList { get { return masterServer == null ? null : masterServer.ObjectList; } }
        /// <summary>
        /// True only when both servers exist and both report connected. Until the object list has
        /// led to a storage connection, the group counts as disconnected even though the master is
        /// up.
        /// </summary>
        public bool IsConnected { get { return masterServer != null && storageServer != null && masterServer.IsConnected && storageServer.IsConnected ? true : false; } }
        /// <summary>
        /// Returns the list object itself under the lock, not a copy. When DiskInfoList_OK has
        /// entries it swaps in a new list, leaving earlier references untouched. When it has no
        /// entries it clears this same list, so a caller holding the old reference sees it emptied.
        /// </summary>
        public List<VNP_BASE_UNIT> RecvBitrateList { get { lock (RecvBitrateLock) { return _RecvBitrateList; } } }

        // master
        private MasterServer masterServer;
        // storage
        private StorageServer storageServer;

        // connect type
        private ConnectType ConnectType;

        // masterserver follow up timer
        public Timer timer;

        /// <summary>
        /// The timer is created with no due time, so OnTimer does not fire until MasterConnect
        /// calls Change.
        /// </summary>
        public ServerGroup(int serverGroupID)
        {
            this.ServerGroupID = serverGroupID;

            if (this.timer == null)
                this.timer = new Timer(OnTimer);
        }

        /// <summary>
        /// Handlers are attached only when the master server is first created, so calling
        /// MasterConnect again reuses the same object without subscribing twice. Each call
        /// overwrites the cached parameters, recomputes the retry deadline and restarts the timer
        /// at a 15 000 ms period with the first tick 15 000 ms out.
        /// </summary>
        public void MasterConnect(string address, int controlPort, string userID, string password, VNPE_MODE clientMode, ConnectType connectType)
        {
            this._address = address;
            this._controlPort = controlPort;
            this._userID = userID;
            this._password = password;
            this._clientMode = clientMode;
            this.ConnectType = connectType;

            // Register leaves RestartTime at 0, which every current tick count exceeds, so OnTimer
            // never retries. MODE_NETI gets a deadline at the end of year 9999, so it effectively
            // retries forever. Other modes get five minutes: a call at 10:00 allows retries on the
            // ticks at 10:00:15, 10:00:30 and so on up to about 10:05.
            if (this.ConnectType == Enumerations.ConnectType.Register)
            {
                this.RestartTime = 0;
            }
            else
            {
                if (_clientMode == VNPE_MODE.MODE_NETI)
                    this.RestartTime = new DateTime(9999, 12, 31).Ticks;
                else
                    this.RestartTime = DateTime.Now.AddMinutes(5).Ticks;
            }

            // master server connect
            if (this.masterServer == null)
            {
                this.masterServer = new MasterServer(address, controlPort, userID, password, clientMode);
                this.masterServer.Event += new Server.DeviceEventSink(OnEventFromMasterServer);
                this.masterServer.Response += new Server.DeviceEventSink(OnResponseFromMasterServer);
            }

            // The result arrives later through OnResponseFromMasterServer. A following
            // ObjectList_OK response is what triggers StorageConnect.
            this.masterServer.Connect(_address, _controlPort, _userID, _password);
            this.timer.Change(15000, 15000);
        }

        DateTime masterConnectTime = DateTime.Now;
        /// <summary>
        /// Deadline, in DateTime ticks, before which OnTimer may reconnect. Both 0 and
        /// DateTime.MinValue.Ticks (also 0) turn retrying off.
        /// </summary>
        private long RestartTime { get; set; }

        /// <summary>
        /// Called only from the ObjectList_OK branch. The storage server is built once, so serverID
        /// and multicastPort take effect only on the first call; later calls pass only the new
        /// address, ports and cached credentials to Connect. Setting IsFirstTimeEvent here re-arms
        /// the single MasterServerReconnectStart notice for this connection attempt.
        /// </summary>
        private void StorageConnect(uint serverID, string address, int controlPort, int mediaPort, int multicastPort)
        {
            if (address == "127.0.0.1")
                multicastPort = 0;

            this._mediaPort = mediaPort;
            this.IsFirstTimeEvent = true;

            // storage server connect
            if (this.storageServer == null)
            {
                this.storageServer = new StorageServer(serverID, address, controlPort, mediaPort, multicastPort, _userID, _password, _clientMode, -1);
                this.storageServer.Event += new Server.DeviceEventSink(OnEventFromStorageServer);
                this.storageServer.Response += new Server.DeviceEventSink(OnResponseFromStorageServer);
                this.storageServer.Video += new Server.MediaEventSink(OnVideo);
                this.storageServer.Audio += new Server.MediaEventSink(OnAudio);
            }

            this.storageServer.Connect(address, controlPort, mediaPort, _userID, _password);
        }

        /// <summary>
        /// Setting ConnectType to Disconnect makes OnTimer's switch and the failure handlers'
        /// ConnectType switches match no case, so no reconnect or deadline change happens.
        /// RestartTime 0 also closes the retry window.
        /// </summary>
        public void Disconnect()
        {
            this.ConnectType = Enumerations.ConnectType.Disconnect;

            this.RestartTime = 0;

            if (this.masterServer != null)
            {
                this.masterServer.Disconnect();
            }
            if (this.storageServer != null)
            {
                this.storageServer.Disconnect();
            }

            if (this.timer != null)
            {
                // Timer.Dispose(WaitHandle) signals the handle only after any callback already
                // running has finished. Waiting on it means OnTimer cannot be partway through a
                // reconnect when Disconnect returns. The timer is then set to null.
                WaitHandle waitHandle = new AutoResetEvent(false);
                this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                this.timer.Dispose(waitHandle);
                waitHandle.WaitOne(Timeout.Infinite, false);
                waitHandle.Close();
                this.timer = null;
            }
        }

#region Server Group Events & Timer Handler
        /// <summary>
        /// Runs on a thread-pool thread every 15 seconds. It acts only while the deadline has not
        /// passed and the type is Register, Connect or Event. A disconnected master takes priority
        /// and is reconnected with the cached parameters. Only if the master is connected does it
        /// check the storage server.
        /// </summary>
        private void OnTimer(Object obj)
        {
            if (DateTime.Now.Ticks < this.RestartTime)
            {
                switch (ConnectType)
                {
                    case Enumerations.ConnectType.Register:
                    case Enumerations.ConnectType.Connect:
                    case Enumerations.ConnectType.Event:

                        if (masterServer != null && masterServer.IsConnected == false)
                        {
                            masterConnectTime = DateTime.Now;
                            DateTime dt = new DateTime(this.RestartTime);
                            SolralixDebug.WriteLine(string.Format("[{0}:{1}] DM will attempt to reconnect until {2}.  {3} seconds left.", _address, _controlPort, dt, (long)dt.Subtract(DateTime.Now).TotalSeconds));

                            this.masterServer.Connect(_address, _controlPort, _userID, _password);
                        }
                        else if (storageServer != null && storageServer.IsConnected == false)
                        {
                            // Counts consecutive ticks with the master connected and the storage
                            // disconnected. On the fourth such tick (about 60 s) and every one
                            // after it, the master is disconnected. The return skips the resets
                            // below so the count is kept; the next tick then sees the master down
                            // and reconnects it, which resets the count.
                            nDisCount++;
                            //storageServer cannot connect until diconnect masterServer.
                            if (nDisCount > 3)
                            {
                                SolralixDebug.WriteLine("@@@ timer");
                                masterServer.Disconnect();
                            }

                            return;
                        }
                        nDisCount = 0;
                        break;
                }
            }

            // Reached after a reconnect attempt, when both servers are fine, once the deadline has
            // passed or for the Disconnect type. The counter restarts from zero so a later storage
            // outage needs four fresh ticks.
            nDisCount = 0;
        }

        /// <summary>
        /// Master events pass through unchanged except that ServerGroupID replaces the master's own
        /// server ID.
        /// </summary>
        private void OnEventFromMasterServer(uint serverID, DeviceEventArgs e)
        {
            if (this.Event != null)
                this.Event(ServerGroupID, e);
        }

        /// <summary>
        /// Set by each StorageConnect and cleared by the first failure handled in Event mode. This
        /// limits MasterServerReconnectStart to one per connection attempt and stops later failures
        /// from pushing the retry deadline forward again.
        /// </summary>
        private bool IsFirstTimeEvent;

        /// <summary>
        /// A MediaInfoChangeEvent also asks the master for timezone info under a new sequence
        /// number. Every storage event, including that one, is then forwarded.
        /// </summary>
        private void OnEventFromStorageServer(uint serverID, DeviceEventArgs e)
        {
            switch (e.EventCode)
            {
                case EventCode.MediaInfoChangeEvent:
                    if (masterServer != null)
                        this.masterServer.RequestXml(VNPE_COMMAND_ID.CMD_GET_TIMEZONE_INFO, Seq.Increment());
                    break;
            }

            if (this.Event != null)
            {
                this.Event(ServerGroupID, e);
            }
        }

        /// <summary>
        /// Consecutive-tick counter used only by OnTimer; see the storage-down branch there.
        /// </summary>
        int nDisCount = 0;

        /// <summary>
        /// Handles master responses in place and then forwards them under ServerGroupID. The one
        /// exception is a failure in Event mode, which returns early and is never forwarded.
        /// </summary>
        private void OnResponseFromMasterServer(uint serverID, DeviceEventArgs e)
        {
            switch (e.ResponseCode)
            {
                // A failed connect, failed login or confirmed disconnect of the master brings the
                // storage side down too, because the group only works as a pair.
                case ResponseCode.Connect_Failed:
                case ResponseCode.Authenticate_Failed:
                case ResponseCode.Disconnect_OK:
                    if (this.storageServer != null && this.storageServer.IsConnected == true)
                    {
                        this.storageServer.Disconnect();
                    }
                    // Register stops retrying for good: the deadline goes to 0 and the timer is
                    // halted. Connect moves to Event, so the next failure goes through the
                    // reconnect path. Event sets a new deadline and raises
                    // MasterServerReconnectStart, but only on the first failure since the last
                    // StorageConnect.
                    switch (this.ConnectType)
                    {
                        case Enumerations.ConnectType.Register:
                            this.RestartTime = DateTime.MinValue.Ticks;
                            this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                            break;
                        case Enumerations.ConnectType.Connect:
                            this.ConnectType = Enumerations.ConnectType.Event;
                            break;
                        case Enumerations.ConnectType.Event:
                            {
                                if (IsFirstTimeEvent)
                                {
                                    IsFirstTimeEvent = false;
                                    if (_clientMode == VNPE_MODE.MODE_NETI)
                                        this.RestartTime = new DateTime(9999, 12, 31).Ticks;
                                    else
                                        this.RestartTime = DateTime.Now.AddMinutes(5).Ticks;


                                    if (this.Event != null)
                                    {
                                        this.Event(ServerGroupID, new DeviceEventArgs() { EventCode = EventCode.MasterServerReconnectStart });
                                    }
                                }
                                // Returning here keeps the raw failure response from reaching
                                // Response subscribers; they see only the
                                // MasterServerReconnectStart event.
                                return;
                            }
                    }
                    break;

                // Takes the first type-32 unit and stops there, so only one storage server is
                // connected per object list. The inner break on a failed VNP_NVR cast also ends
                // the loop, so a later type-32 unit is not tried.
                case ResponseCode.ObjectList_OK:
                    {
                        List<VNP_BASE_UNIT> lstObjectList = e.Data as List<VNP_BASE_UNIT>;
                        foreach (VNP_BASE_UNIT unit in lstObjectList)
                        {
                            if (unit.type == 32)
                            {
                                VNP_NVR nvr = unit as VNP_NVR;

                                if (nvr == null)
                                    break;

                                int multiPort = 0;

                                // Looks for a type-42 unit with the same uid to supply the
                                // multicast port. If none matches, multiPort stays 0.
                                VNP_NETWORK_INFO info = lstObjectList.Find(delegate(VNP_BASE_UNIT netInfo)
                                {
                                    return netInfo.uid == nvr.uid && netInfo.type == 42;
                                }) as VNP_NETWORK_INFO;

                                if (info != null)
                                {
                                    multiPort = info.multicast_port;
                                }

                                this.StorageConnect(nvr.uid, nvr.address.ByteArrayToString(), nvr.storage_control_port, nvr.storage_media_port, multiPort);
                                break;
                            }
                        }
                    }
                    break;

                // Calls Disconnect once for each type-32 unit in the deleted list. If the list has
                // none, the group stays connected.
                case ResponseCode.DeleteObject_OK:
                    List<VNP_BASE_UNIT> lstObject = e.Data as List<VNP_BASE_UNIT>;
                    lstObject.FindAll(delegate(VNP_BASE_UNIT obj){return obj.type == 32;}).ForEach(delegate(VNP_BASE_UNIT obj)
                    {
                        this.Disconnect();
                    });
                    break;

                // Looks for a type-33 unit whose name matches the cached user ID. If its password
                // differs, the new value goes to both servers and the local cache, so later
                // reconnects by OnTimer use it.
                case ResponseCode.ChangeObject_OK:
                case ResponseCode.ChangeObject_Failed:
                    List<VNP_BASE_UNIT> objList = e.Data as List<VNP_BASE_UNIT>;
                    VNP_USER user = objList.Find(item => item.type == 33 && item.name.ByteArrayToString() == _userID) as VNP_USER;
                    if (user != null)
                    {
                        string password = user.password.ByteArrayToString();
                        if (password != _password)
                        {
                            masterServer.Password = password;
                            storageServer.Password = password;
                            _password = password;
                        }
                    }
                    break;

                // Keeps only type-68 units. The lock pairs with the RecvBitrateList getter so
                // readers never see the field between the swap and the clear.
                case ResponseCode.DiskInfoList_OK:
                    if (e.Data is List<VNP_BASE_UNIT>)
                    {
                        List<VNP_BASE_UNIT> lst = (e.Data as List<VNP_BASE_UNIT>).FindAll(obj => obj.type == 68);
                        lock (this.RecvBitrateLock)
                        {
                            if (lst.Count > 0)
                                this._RecvBitrateList = new List<VNP_BASE_UNIT>(lst);
                            else
                                this._RecvBitrateList.Clear();
                        }
                    }
                    break;
            }

            // Every response not returned early above reaches subscribers, including ones already
            // handled here such as ObjectList_OK.
            if (this.Response != null)
            {
                this.Response(ServerGroupID, e);
            }
        }


        /// <summary>
        /// Storage failures and MediaLink_OK are consumed here and never reach Response
        /// subscribers. Configuration, firmware, preset and unlisted responses are forwarded.
        /// </summary>
        private void OnResponseFromStorageServer(uint serverID, DeviceEventArgs e)
        {
            switch (e.ResponseCode)
            {
                case ResponseCode.Connect_Failed:
                case ResponseCode.Authenticate_Failed:
                // Mirrors the master handler: the master is disconnected, and ConnectType decides
                // between stopping retries, switching to Event, or opening one new retry window
                // with a MasterServerReconnectStart notice. Here Event mode breaks instead of
                // returning, but the result is the same, since this branch never forwards.
                case ResponseCode.Disconnect_OK:
                    if (this.masterServer != null && this.masterServer.IsConnected == true)
                    {
                        this.masterServer.Disconnect();
                    }
                    switch (this.ConnectType)
                    {
                        case Enumerations.ConnectType.Register:
                            this.RestartTime = DateTime.MinValue.Ticks;
                            this.timer.Change(Timeout.Infinite, Timeout.Infinite);
                            break;
                        case Enumerations.ConnectType.Connect:
                            this.ConnectType = Enumerations.ConnectType.Event;
                            break;
                        case Enumerations.ConnectType.Event:
                            {
                                if (IsFirstTimeEvent)
                                {
                                    IsFirstTimeEvent = false;

                                    if (_clientMode == VNPE_MODE.MODE_NETI)
                                        this.RestartTime = new DateTime(9999, 12, 31).Ticks;
                                    else
                                        this.RestartTime = DateTime.Now.AddMinutes(5).Ticks;

                                    if (this.Event != null)
                                    {
                                        this.Event(ServerGroupID, new DeviceEventArgs() { EventCode = EventCode.MasterServerReconnectStart });
                                    }
                                }
                                break;
                            }
                    }
                    break;

                // A successful storage login is not forwarded; readiness is reported later through
                // MediaLink_OK.
                case ResponseCode.Authenticate_OK:
                    break;
                    
                case ResponseCode.ConfigImport_OK:
                case ResponseCode.ConfigImport_InProgress:
                case ResponseCode.ConfigImport_Failed:
                case ResponseCode.ConfigExport_OK:
                case ResponseCode.ConfigExport_InProgress:
                case ResponseCode.ConfigExport_Failed:
                case ResponseCode.FirmwareUpgrade_OK:
                case ResponseCode.FirmwareUpgrade_InProgress:
                case ResponseCode.FirmwareUpgrade_Failed:
                    if (this.Response != null)
                    {
                        this.Response(ServerGroupID, e);
                    }
                    break;


                // Resolves the camera through the master's object list. The stored indices are
                // replaced only for cameras that RequestReadyToPreset has registered in presetDic;
                // responses for other cameras are still forwarded but not recorded.
                case ResponseCode.Preset_OK:
                    VNP_PTZ_LIST ptzList = e.Data as VNP_PTZ_LIST;
                    VNP_CAMERA cam = GetObject(ptzList.uid) as VNP_CAMERA;
                    if (cam != null &&  presetDic.ContainsKey(cam.uid))
                    {
                        presetDic[cam.uid].Clear();
                        foreach (VNP_PTZ_UNIT unit in ptzList.list)
                        {
                            presetDic[cam.uid].Add(unit.index);
                        }
                        
                    }

                    if (this.Response != null)
                    {
                        this.Response(ServerGroupID, e);
                    }
                    break;

                // Ignored unless both servers exist and are connected. On a first connection
                // (Register or Connect) it switches to Event and raises MediaReadyEvent. Once
                // already in Event mode it raises MasterServerReconnectSuccess.
                case ResponseCode.MediaLink_OK:
                    if (masterServer == null || storageServer == null || masterServer.IsConnected == false || storageServer.IsConnected == false)
                        break;
                    switch (this.ConnectType)
                    {
                        case Enumerations.ConnectType.Register:
                        case Enumerations.ConnectType.Connect:

                            this.ConnectType = Enumerations.ConnectType.Event;

                            if (this.Event != null)
                            {
                                this.Event(ServerGroupID, new DeviceEventArgs() { EventCode = Enumerations.EventCode.MediaReadyEvent });
                            }
                            break;
                        case Enumerations.ConnectType.Event:
                            if (this.Event != null)
                            {
                                this.Event(ServerGroupID, new DeviceEventArgs() { EventCode = Enumerations.EventCode.MasterServerReconnectSuccess });
                            }
                            break;
                    }
                    break;

                // Any storage response not listed above is forwarded unchanged apart from the
                // group ID.
                default:
                    if (this.Response != null)
                    {
                        this.Response(ServerGroupID, e);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns -1 when no one subscribes. With several subscribers, C# returns the value from
        /// the last handler invoked.
        /// </summary>
        public int OnVideo(uint serverID, MediaEventArgs e)
        {
            if (this.Video != null)
                return this.Video(ServerGroupID, e);

            return -1;
        }

        public int OnAudio(uint serverID, MediaEventArgs e)
        {
            if (this.Audio != null)
                return this.Audio(ServerGroupID, e);

            return -1;
        }

        /// <summary>
        /// Same shape as the Server sinks, but the first argument is the group ID rather than a
        /// server ID.
        /// </summary>
        public delegate void DeviceEventSink(int serverGroupID, DeviceEventArgs e);
        public delegate int MediaEventSink(int serverGroupID, MediaEventArgs e);
        public event DeviceEventSink Event;
        public event DeviceEventSink Response;
        public event MediaEventSink Video;
        public event MediaEventSink Audio;
#endregion

#region Server Group Request
        /// <summary>
        /// Each RequestMaster overload is a no-op until MasterConnect has created the master
        /// server. The caller supplies the sequence number.
        /// </summary>
        public void RequestMaster(VNPE_COMMAND_ID cmdID, ushort seq)
        {
            if (this.masterServer != null)
            {
                this.masterServer.RequestXml(cmdID, seq);
            }
        }

        public void RequestMaster(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq)
        {
            if (this.masterServer != null)
            {
                this.masterServer.RequestXml(cmdID, subCmdID, seq);
            }
        }
        public void RequestMaster(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq)
        {
            if (this.masterServer != null)
            {
                this.masterServer.RequestXml(cmdID, body, seq);
            }
        }
        public void RequestMaster(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq)
        {
            if (this.masterServer != null)
            {
                this.masterServer.RequestXml(cmdID, subCmdID, body, seq);
            }
        }
        public void RequestMaster(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, Byte[] body, byte[] data, ushort seq)
        {
            if (this.masterServer != null)
            {
                this.masterServer.RequestXml(cmdID, subCmdID, body, data, seq);
            }
        }
        /// <summary>
        /// Each RequestStorage overload is a no-op until an ObjectList_OK response has created the
        /// storage server.
        /// </summary>
        public void RequestStorage(VNPE_COMMAND_ID cmdID, ushort seq)
        {
            if (this.storageServer != null)
            {
                this.storageServer.RequestXml(cmdID, seq);
            }
        }
        public void RequestStorage(VNPE_COMMAND_ID cmdID, byte vnpe_sub_command_id, ushort seq)
        {
            if (this.storageServer != null)
            {
                this.storageServer.RequestXml(cmdID, vnpe_sub_command_id, seq);
            }
        }
        /// <summary>
        /// The only request overload that reports its outcome. True means only that the request was
        /// handed to the storage server, not that a response came back.
        /// </summary>
        public bool RequestStorage(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq)
        {
            if (this.storageServer != null)
            {
                storageServer.RequestXml(cmdID, body, seq);
                return true;
            }

            return false;
        }
        public void RequestStorage(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq)
        {
            if (this.storageServer != null)
            {
                this.storageServer.RequestXml(cmdID, subCmdID, seq);
            }
        }
        public void RequestStorage(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq)
        {
            if (this.storageServer != null)
            {
                this.storageServer.RequestXml(cmdID, subCmdID, body, seq);
            }
        }
        public void RequestStorage(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq)
        {
            if (this.storageServer != null)
            {
                this.storageServer.RequestXml(cmdID, subCmdID, body, data, seq);
            }
        }
        public void RequestStorage(VNPE_COMMAND_ID cmdID, VNPE_SEARCH_SUBCMD subCmdID, byte[] body, ushort seq)
        {
            if (this.storageServer != null)
            {
                this.storageServer.RequestXml(cmdID, subCmdID, body, seq);
            }
        }
        public void RequestStorage(VNPE_COMMAND_ID cmdID, byte[] body, byte[] data, ushort seq)
        {
            if (this.storageServer != null)
            {
                this.storageServer.RequestXml(cmdID, body, data, seq);
            }
        }
        /// <summary>
        /// The serverID argument is not used; the group has at most one storage server.
        /// </summary>
        public void BeginReceiveSearchBackup(uint serverID)
        {
            if (this.storageServer != null)
            {
                this.storageServer.BeginReceiveSearchBackup(); 
            }
        }
        /// <summary>
        /// Acts only when the bit with value 32 is set in items. It then replaces the credentials
        /// on the storage server and in the local cache, so later reconnects use them; the master
        /// server's copy is left as it was.
        /// </summary>
        public void RequestSystemInitialization(int items)
        {
            if (this.storageServer != null &&
                ((items & 32) != 0))
            {
                storageServer.UserID = "admin";
                storageServer.Password = "4321";
                _userID = "admin";
                _password = "4321";
            }
        }
        /// <summary>
        /// Rebuilds presetDic with an empty list per camera and sends one CMD_PRESET request per
        /// camera to the storage server. Each Preset_OK response later fills that camera's list.
        /// Camera uids must be distinct, because Dictionary.Add throws on a duplicate key. An empty
        /// camera list leaves the old entries in place.
        /// </summary>
        public void RequestReadyToPreset()
        {
            if (this.masterServer == null)
                return;

            var cams = GetAllCameras();

            if (cams.Count > 0)
            {
                presetDic.Clear();
            
                foreach (var camera in cams)
                {
                    presetDic.Add(camera.uid, new List<int>());
                    // The body is a PTZ_CONTROL element naming the camera uid with command_sub 5,
                    // index 0 and an empty name. Each camera gets a new sequence number.
                    XMLHelper xmlHelper = new XMLHelper("PTZ_CONTROL");
                    xmlHelper.SetAttribute("uid", camera.uid);
                    xmlHelper.SetAttribute("command_sub", (short)5); 
                    xmlHelper.SetAttribute("index", 0);
                    xmlHelper.SetAttribute("name", "");
                    byte[] body = xmlHelper.XmlToArray();
                    this.RequestStorage(VNPE_COMMAND_ID.CMD_PRESET, body, Seq.Increment()); 
                }
            }
        }
#endregion

#region Server Group Request Object
        /// <summary>
        /// Object changes and lookups all go to the master server's object list; the storage server
        /// plays no part.
        /// </summary>
        public void ChangeObject(object obj, byte subType)
        {
            if (this.masterServer != null)
            {
                masterServer.ChangeObject(obj, subType);
            }
        }
        public void ChangeObject(byte[] objStruct, byte subType)
        {
            if (this.masterServer != null)
            {
                masterServer.ChangeObject(objStruct, subType);
            }
        }
        /// <summary>
        /// Also used by Preset_OK and SendAudioFrame to turn a uid into a camera object.
        /// </summary>
        public VNP_BASE_UNIT GetObject(uint objectID)
        {
            if (this.masterServer != null)
            {
                return masterServer.GetObject(objectID); 
            }
            return null;
        }
        public VNP_BASE_UNIT GetObject(uint objectID, byte type, byte subType)
        {
            if (this.masterServer != null)
            {
                return masterServer.GetObject(objectID, type, subType);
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
        /// <summary>
        /// The collection getters return null, not an empty list, while the master server does not
        /// exist, so callers must check for null before iterating.
        /// </summary>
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
            if (masterServer != null)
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
            if (masterServer != null)
            {
                return masterServer.GetAllScheduleRemoteBackupLines(scheduleID);
            }
            return null;
        }

        public List<VNP_BASE_UNIT> GetAllHolidays()
        {
            if (this.masterServer != null)
            {
                return this.masterServer.GetAllHolidays();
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
        /// <summary>
        /// Video setting changes also go to the master server, in raw bytes or as a structure.
        /// </summary>
        public void ChangeVideoSettings(byte[] videoSettingStructs, VideoSource source)
        {
            if (this.masterServer != null)
            {
                masterServer.ChangeVideoSettings(videoSettingStructs, source);
            }
        }
        public void ChangeVideoSettings(VNP_VIDEO_SETTING videoSetting, VideoSource videoSource)
        {
            if (this.masterServer != null)
            {
                masterServer.ChangeVideoSettings(videoSetting, videoSource);
            }
        }
        public VNP_VIDEO_INFO GetVideoInfo(uint cameraID, VideoSource source)
        {
            if (this.masterServer != null)
            {
                return masterServer.GetVideoInfo(cameraID, source);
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
        /// Sends the system-setting bytes to the master server; does nothing if there is none.
        /// </summary>
        public void RequestWindowsLogon(byte[] systemSettingStruct)
        {
            if (this.masterServer != null)
            {
                this.masterServer.RequestWindowsLogon(systemSettingStruct);
            }
        }
        public void TestFTPBackup<T>(T obj, byte subType)
        {
            if (this.masterServer != null)
            {
                this.masterServer.TestFTPBackup(obj, subType);
            }
        }
#endregion

#region ServerGroup IsSend Audio
        /// <summary>
        /// The storage server addresses cameras by oid, so the uid is first resolved through the
        /// master's object list.
        /// </summary>
        public void SendAudioFrame(uint cameraID, byte[] frame)
        {
            if (this.storageServer != null)
            {
                VNP_CAMERA cam = this.GetObject(cameraID) as VNP_CAMERA;
                this.storageServer.SendAudioFrame(cam.oid, frame);
            }
        }

        /// <summary>
        /// Guards _RecvBitrateList between the DiskInfoList_OK handler and the RecvBitrateList
        /// getter.
        /// </summary>
        private Object RecvBitrateLock = new Object();

        #endregion

#region  getter functions
        /// <summary>
        /// objectID is not used. The values come from the single storage server, and the ref
        /// arguments keep whatever the caller passed in when there is none.
        /// </summary>
        public void GetTimezoneInfo(uint objectID, ref int timezone, ref byte daylight)
        {
            if (this.storageServer != null)
            {
                timezone = storageServer.Timezone;
                daylight = storageServer.Daylight;
            }
        }
        /// <summary>
        /// 라이브러리 버전정보.
        /// </summary>
        public string GetVersion() 
        {
            // Builds the NVR model string, the fixed tag _v1.36_, and the linker timestamp's year,
            // month and day, each padded to at least two digits.
            DateTime dt = DataManInfo.RetrieveLinkerTimestamp();
            return string.Format("{0}_v1.36_{1:D2}{2:D2}{3:D2}", masterServer.GetNVR().model.ByteArrayToString(), dt.Year,dt.Month,dt.Day); 
        }

        /// <summary>
        /// Returns the live list that Preset_OK updates, not a copy. An unknown camera gets a new
        /// empty list that is not stored.
        /// </summary>
        public List<int> GetPreset(uint cameraID)
        {
            if (presetDic.ContainsKey(cameraID))
                return presetDic[cameraID];

            return new List<int>();
        }

        /// <summary>
        /// Maps camera uid to preset indices. RequestReadyToPreset fills it, Preset_OK updates it
        /// and GetPreset reads it; unlike the bitrate list, it is not locked.
        /// </summary>
        Dictionary<uint,List<int>> presetDic = new Dictionary<uint, List<int>>();
#endregion
        /// <summary>
        /// Starts empty so the RecvBitrateList getter never returns null.
        /// </summary>
        private List<VNP_BASE_UNIT> _RecvBitrateList = new List<VNP_BASE_UNIT>();
    }
}
