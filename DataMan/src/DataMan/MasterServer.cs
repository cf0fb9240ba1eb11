using System;
using DataMan;
using DataMan.EventArgs;
using DataMan.Structs;
using DataMan.Diagnostics;
using System.Collections.Generic;
using DataMan.Enumerations;
//-------------------------------------------------------------------------
/// <summary>
/// class for DataMan (class for Server)
/// this class inherite from "Server" class (class for Server)
/// please see "Server" class for others.
/// </summary>
/// <remarks>
///  ClassName : MasterServer
/// </remarks>
//-------------------------------------------------------------------------
namespace DataMan
{
	/// <summary>
	/// Thin wrapper over one MasterControlSession: connection and request calls are forwarded, and
	/// requests are dropped silently while not connected.
	/// </summary>
	internal sealed class MasterServer : Server
	{
		#region -----< Private variables for Class >-----
		/// <summary>
		/// Created once in the constructor and never replaced, so the event subscriptions made
		/// there stay valid for the object's lifetime.
		/// </summary>
		MasterControlSession _controlSession;
		/// <summary>
		/// Our own view of the login state, set only from responses; it must agree with the socket
		/// state for IsConnected to report true.
		/// </summary>
		bool _IsConnected = false;
		#endregion
		//--------------------------------------------------------------------------------
		/// <summary>
		/// ObjectList
		/// </summary>
		/// <value>
		/// List<ObjectList>
		/// </value>
		/// <example>
		/// <para>MasterServer 로 부터 RequestXml 로 전체 오브젝트 리스트를 요청하여 수신 한 후 처리가 모두 종료되면
		/// OnEvent를 CB를 호출하고 e.Event에 CE_XML_LOAD_COMPLETE가 도착한다.
		/// 이후 OBJECT_LIST를 Polling 하면서 List<ObjectList>를 사용 하면 된다.</para>
		/// <para> 장치 등록/수정/삭제나 동영상 서버 등록/수정/삭제가 발생하면
		/// e.Event에 CE_XML_NTFY_NEW_OBJECT/CE_XML_NTFY_CHANGE_OBJECT/CE_XML_NTFY_DELETE_OBJECT가 올 때
		/// List<ObjectList> 의 해당하는 인덱스를 검색해서 사용해야 한다.  </para>
		/// </example>
		//--------------------------------------------------------------------------------
		public List<VNP_BASE_UNIT> ObjectList
		{
			get
			{
				// Null only if construction did not complete; other members here do not make this
				// check and would throw instead.
				if (_controlSession == null)
					return null;
				return (_controlSession.ObjectList);
			}
		}

		#region -----< Public Properties >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// the string variable to put or get address.
		/// </summary>
		//-------------------------------------------------------------------------
		public string Address { get { return _controlSession.Address; } }
		//-------------------------------------------------------------------------
		/// <summary>
		/// the int variable to get control port .
		/// </summary>
		//-------------------------------------------------------------------------
		public int ControlPort { get { return _controlSession.Port; } }
		/// <summary>
		/// Writes go straight to the session, so a change takes effect on the next Connect or
		/// Reconnect, not on the current login.
		/// </summary>
		public override string UserID
		{
			get { return _controlSession.UserID; }
			set { _controlSession.UserID = value; }
		}
		public override string Password
		{
			get { return _controlSession.Password; }
			set { _controlSession.Password = value; }
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// the bool variable to read connected value. (connection status)
		/// </summary>
		//-------------------------------------------------------------------------
		public bool IsConnected
		{
			get
			{
				// Both flags are needed: the socket can be open before authentication succeeds,
				// and the response flag can lag a dropped socket.
				bool bControl = _controlSession.IsConnect;
				bool bSelf = _IsConnected;

				if (bControl && bSelf)
					return true;
				else if (bControl != bSelf)
				{
					// A mismatch is logged but reported as not connected, so callers never send
					// requests during a half-open or half-authenticated state.
					SolralixDebug.WriteLine(string.Format("[ERROR] MasterServer : Control Session Connection Status Conflict, CtrlSess[{0}] MstrSvr[{1}] -> Connected[false]", bControl, bSelf));
				}

				return false;
			}
			set
			{
				_IsConnected = value;
			}
		}
		#endregion

		#region -----< Constructor >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// constructor function of class MasterServer
		/// </summary>
		/// <param name="address">the address on Connect</param>
		/// <param name="controlPort">the control port on Connect</param>
		/// <param name="userID">the userID on authentication</param>
		/// <param name="password">the password on authentication</param>
		/// <param name="clientMode">the client mode on authentication</param>
		//-------------------------------------------------------------------------
		public MasterServer(string address, int controlPort, string userID, string password, VNPE_MODE clientMode)
		{
			// Cleared first so no request passes the IsConnected gate until an OK response
			// arrives.
			IsConnected = false;

			// The field is always null here on construction; the check only keeps a single session
			// per instance.
			if (_controlSession == null)
			{
				_controlSession = new MasterControlSession(address, controlPort, userID, password, clientMode);
				// Session events and responses are routed through this class so OnResponse can
				// update the login flag before passing them on.
				_controlSession.Event += OnEvent;
				_controlSession.Response += OnResponse;
			}
		}
		#endregion

		#region -----< Methods for Connection >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// connecting method.
		/// </summary>
		/// <param name="address">the address on Connect</param>
		/// <param name="controlPort">the control port on Connect</param>
		/// <param name="userID">the userID on authentication</param>
		/// <param name="password">the password on authentication</param>
		//-------------------------------------------------------------------------
		public override void Connect(string address, int controlPort, string userID, string password)
		{
			// Reset before connecting so requests issued during the handshake are dropped until
			// Connect_OK or Authenticate_OK arrives.
			IsConnected = false;

			if (_controlSession != null)
			{
				// The session is reused rather than rebuilt, which keeps the subscriptions from
				// the constructor; only its settings are replaced.
				_controlSession.Address = address;
				_controlSession.Port = controlPort;
				_controlSession.UserID = userID;
				_controlSession.Password = password;
				_controlSession.Connect();
			}
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// for disconnect
		/// </summary>
		//-------------------------------------------------------------------------
		public override void Disconnect()
		{
			// Cleared before the session call so requests stop immediately, even if no
			// Disconnect_OK response follows.
			IsConnected = false;

			if (_controlSession != null)
				_controlSession.Disconnect();
		}

		public void Reconnect()
		{
			// Same reset as Connect: the flag is raised again only by the next OK response.
			IsConnected = false;

			if (_controlSession != null)
				_controlSession.Reconnect();
		}
		#endregion
		#region -----< Methods for Xml >-----
		//-------------------------------------------------------------------------
		/// <summary>
		/// request XML
		/// </summary>
		/// <param name="cmdID">xml request type</param>
		/// <param name="seq">request seq</param>
		//-------------------------------------------------------------------------
		public void RequestXml(VNPE_COMMAND_ID cmdID, ushort seq)
		{
			// All request methods below share this gate; when not connected the call does nothing
			// and raises no error.
			if (IsConnected)
				_controlSession.RequestXml(cmdID, seq);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// request XML
		/// </summary>
		/// <param name="cmdID">xml request type</param>
		/// <param name="subCmdID">xml request sub type</param>
		/// <param name="seq">request seq</param>
		//-------------------------------------------------------------------------
		public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, ushort seq)
		{
			if (IsConnected)
				_controlSession.RequestXml(cmdID, subCmdID, seq);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// request XML
		/// </summary>
		/// <param name="cmdID">xml request type</param>
		/// <param name="body">xml body</param>
		/// <param name="seq">request seq</param>
		//-------------------------------------------------------------------------
		public void RequestXml(VNPE_COMMAND_ID cmdID, byte[] body, ushort seq)
		{
			if (IsConnected)
				_controlSession.RequestXml(cmdID, body, seq);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// request XML
		/// </summary>
		/// <param name="cmdID">xml request type</param>
		/// <param name="subCmdID">xml request sub type</param>
		/// <param name="body">xml body</param>
		/// <param name="seq">request seq</param>
		//-------------------------------------------------------------------------
		public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, ushort seq)
		{
			if (IsConnected)
				_controlSession.RequestXml(cmdID, subCmdID, body, seq);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// request XML
		/// </summary>
		/// <param name="cmdID">xml request type</param>
		/// <param name="subCmdID">xml request sub type</param>
		/// <param name="body">xml body</param>
		/// <param name="data">additional data</param>
		/// <param name="seq">request seq</param>
		//-------------------------------------------------------------------------
		public void RequestXml(VNPE_COMMAND_ID cmdID, VNPE_SUB_COMMAND_ID subCmdID, byte[] body, byte[] data, ushort seq)
		{
			if (IsConnected)
				_controlSession.RequestXml(cmdID, subCmdID, body, data, seq);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// change object
		/// </summary>
		/// <param name="obj">change object type</param>
		/// <param name="subType">change object sub type</param>
		//-------------------------------------------------------------------------
		public void ChangeObject(object obj, byte subType)
		{
			if (IsConnected)
				_controlSession.ChangeObject(obj, subType);
		}
		//-------------------------------------------------------------------------
		/// <summary>
		/// change object
		/// </summary>
		/// <param name="objStruct">change object type</param>
		/// <param name="subType">change object sub type</param>
		//-------------------------------------------------------------------------
		public void ChangeObject(byte[] objStruct, byte subType)
		{
			if (IsConnected)
				_controlSession.ChangeObject(objStruct, subType);
		}

		/// <summary>
		/// Lookups below are not gated on IsConnected; they read whatever object data the session
		/// currently holds, which may be stale after a disconnect.
		/// </summary>
		public VNP_BASE_UNIT GetObject(uint objectID)
		{
			return _controlSession.GetObject(objectID);
		}

		public VNP_BASE_UNIT GetObject(uint objectID, byte type, byte subType)
		{
			return _controlSession.GetObject(objectID, type, subType);
		}

		public VNP_BASE_UNIT GetObject(byte[] objectID2)
		{
			return _controlSession.GetObject(objectID2);
		}

		public VNP_BASE_UNIT GetContainingDevice(uint objectID)
		{
			return _controlSession.GetContainingDevice(objectID);
		}

		public VNP_NVR GetNVR()
		{
			return _controlSession.GetNVR();
		}

		public VNP_BASE_UNIT GetContainingStorageServer(uint objectID)
		{
			return _controlSession.GetContainingStorageServer(objectID);
		}

		public List<VNP_BASE_UNIT> GetAllStorageServers()
		{
			return _controlSession.GetAllStorageServers();
		}

        public List<VNP_BASE_UNIT> GetAllDevices()
        {
            return _controlSession.GetAllDevices();
        }

        public List<VNP_BASE_UNIT> GetAllCameras()
        {
            return _controlSession.GetAllCameras();
        }

		//-------------------------------------------------------------------------
		/// <summary>
		/// get all cameras by device id
		/// </summary>
		/// <param name="deviceID">device id to get cameras</param>
		/// <returns>camera list</returns>
		//-------------------------------------------------------------------------
        public List<VNP_BASE_UNIT> GetAllCameras(UInt32 deviceID)
        {
            return _controlSession.GetAllCameras(deviceID);
        }

		//-------------------------------------------------------------------------
		/// <summary>
		/// Get video settings list.
		/// </summary>
		/// <param name="cameraID">camera id</param>
		/// <returns>video settings list</returns>
		//-------------------------------------------------------------------------
		public List<VNP_BASE_UNIT> GetAllVideos(uint cameraID)
		{
			return _controlSession.GetAllVideos(cameraID);
		}

		public VNP_BASE_UNIT GetNtpServer()
		{
			return _controlSession.GetNtpServer();
		}

		public List<VNP_BASE_UNIT> GetAllAlarmIns(uint deviceID)
		{
			return _controlSession.GetAllAlarmIns(deviceID);
		}

		//-------------------------------------------------------------------------
		/// <summary>
		/// get all authorized camera ids by User Group UID.
		/// </summary>
		/// <param name="userGroupUID">User Group UID</param>
		/// <returns>camera ID list</returns>
		//-------------------------------------------------------------------------
		public List<uint> GetAllAuthCamera(UInt32 userGroupUID)
		{
			return _controlSession.GetAllAuthCamera(userGroupUID);
		}

		public List<VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, byte type)
		{
			return _controlSession.GetAllAlarmIns(cameraID, type);
		}

		public List<VNP_BASE_UNIT> GetAllAlarmIns(uint cameraID, uint emailID, byte type)
		{
			return _controlSession.GetAllAlarmIns(cameraID, emailID, type);
		}

		public List<VNP_BASE_UNIT> GetAllAlarmOuts()
		{
			return _controlSession.GetAllAlarmOuts();
		}

		public List<VNP_BASE_UNIT> GetAllLayouts()
		{
			return _controlSession.GetAllLayouts();
		}

		public List<VNP_BASE_UNIT> GetAllSchedules()
		{
			return _controlSession.GetAllSchedules();
		}

		public List<VNP_BASE_UNIT> GetAllScheduleLines(uint scheduleID)
		{
			return _controlSession.GetAllScheduleLines(scheduleID);
		}

		public List<VNP_BASE_UNIT> GetAllScheduleRemoteBackupLines(uint scheduleID)
		{
			return _controlSession.GetAllScheduleRemoteBackupLines(scheduleID);
		}

		public List<VNP_BASE_UNIT> GetAllHolidays()
		{
			return _controlSession.GetAllHolidays();
		}

		public List<VNP_BASE_UNIT> GetAllEmails()
		{
			return _controlSession.GetAllEmails();
		}

		public List<VNP_BASE_UNIT> GetAllEmailReceivers(uint emailID)
		{
			return _controlSession.GetAllEmailReceivers(emailID);
		}

		public List<VNP_BASE_UNIT> GetAllEmailCCs(uint emailID)
		{
			return _controlSession.GetAllEmailCCs(emailID);
		}

		public List<VNP_BASE_UNIT> GetAllEmailCameras(uint emailID)
		{
			return _controlSession.GetAllEmailCameras(emailID);
		}

		public List<VNP_BASE_UNIT> GetAllEmailCameraAlrams(uint emailID)
		{
			return _controlSession.GetAllEmailCameraAlrams(emailID);
		}

		public List<VNP_BASE_UNIT> GetAllBackupCommon()
		{
			return _controlSession.GetAllBackupCommon();
		}

		public List<VNP_BASE_UNIT> GetAllBackupSchedules()
		{
			return _controlSession.GetAllBackupSchedules();
		}

		public List<VNP_BASE_UNIT> GetAllBackupRemotes()
		{
			return _controlSession.GetAllBackupRemotes();
		}

		public List<VNP_BASE_UNIT> GetAllUserGroups()
		{
			return _controlSession.GetAllUserGroups();
		}

		public List<VNP_BASE_UNIT> GetAllUsers(UInt32 userGroupID)
		{
			return _controlSession.GetAllUsers(userGroupID);
		}

		public List<VNP_BASE_UNIT> GetAllDiskInfos()
		{
			return _controlSession.GetAllDiskInfos();
		}

		//-------------------------------------------------------------------------
		/// <summary>
		/// get list about ip filter
		/// </summary>
		/// <returns>VNP_BASE_UNIT list</returns>
		//-------------------------------------------------------------------------
		public List<VNP_BASE_UNIT> GetAllIpFilters()
		{
			return _controlSession.GetAllIpFilters();
		}

		public List<VNP_BASE_UNIT> GetAllDeviceSps()
		{
			return _controlSession.GetAllDeviceSps();
		}

		//-------------------------------------------------------------------------
		/// <summary>
		/// get list of vendor version
		/// </summary>
		/// <returns>VNP_BASE_UNIT list</returns>
		//-------------------------------------------------------------------------
		public List<VNP_BASE_UNIT> GetAllVendors()
		{
			return _controlSession.GetAllVendors();
		}

		//-------------------------------------------------------------------------
		/// <summary>
		/// get all event sounds
		/// </summary>
		/// <returns>event sound list</returns>
		//-------------------------------------------------------------------------
		public List<VNP_BASE_UNIT> GetAllEventSounds()
		{
			return _controlSession.GetAllEventSounds();
		}

		public List<VNP_BASE_UNIT> GetAllEventSoundFiles()
		{
			return _controlSession.GetAllEventSoundFiles();
		}
		#endregion

		#region -----< Methods for Event & Response >-----
		public override void OnEvent(DeviceEventArgs e) { base.OnEvent(e); }

		//-------------------------------------------------------------------------
		/// <summary>
		/// breakdown command
		/// </summary>
		/// <param name="e">the variable with the value of command etc</param>
		//-------------------------------------------------------------------------
		public override void OnResponse(DeviceEventArgs e)
		{
			// Login state follows server responses only; other codes leave the flag unchanged.
			switch (e.ResponseCode)
			{
			case ResponseCode.Authenticate_OK:
			case ResponseCode.Connect_OK:
				// Either OK code marks the server usable; IsConnected still requires the socket to
				// be up as well.
				IsConnected = true;
				break;
			case ResponseCode.Authenticate_Failed:
			case ResponseCode.Connect_Failed:
			case ResponseCode.Disconnect_OK:
				IsConnected = false;
				break;
			}

			// The flag is updated before subscribers see the response, so a handler can issue
			// requests as soon as it receives an OK.
			base.OnResponse(e);
		}
		#endregion

		#region -----< Video Methods Communicate with Live Server (Video) >-----
		/// <summary>
		/// Change Videio Settings
		/// </summary>
		/// <param name="videoSetting">Video Setting Information</param>
		/// <param name="videoSource">Video Source Type</param>
		public void ChangeVideoSettings(VNP_VIDEO_SETTING videoSetting, VideoSource videoSource)
		{
			if (IsConnected)
				_controlSession.ChangeVideoSettings(videoSetting, videoSource);
		}
		public void ChangeVideoSettings(byte[] videoSettingStructs, VideoSource source)
		{
			if (IsConnected)
				_controlSession.ChangeVideoSettings(videoSettingStructs, source);
		}
		#endregion

		#region -----< Utilities Serach A/V information in Master Server (Video) >-----
		public VNP_VIDEO_INFO GetVideoInfo(uint cameraID, VideoSource source)
		{
			VNP_VIDEO_INFO videoInfo = _controlSession.GetVideoInfo(cameraID, source);
			return videoInfo;
		}

		/// <summary>
		/// get codec type
		/// </summary>
		/// <param name="cameraUid">camera uid</param>
		/// <returns>VNP_CODEC_INFO list</returns>
		public List<VNP_CODEC_INFO> GetCodecType(uint cameraUid)
		{
			return _controlSession.GetCodecType(cameraUid);
		}
		#endregion

		#region -----< Methods for Windows Logon >-----
		public void RequestWindowsLogon(byte[] systemSettingStruct)
		{
			if (IsConnected)
				_controlSession.RequestWindowsLogon(systemSettingStruct);
		}
		#endregion

		#region -----< Methods for FTP Backup >-----
		public void TestFTPBackup<T>(T obj, byte subType)
		{
			if (IsConnected)
				_controlSession.TestFTPBackup<T>(obj, subType);
		}
		#endregion

		#region -----< Methods for Sctp Tick >-----
		public void RequestInternetTime(string url)
		{
			if (IsConnected)
				_controlSession.RequestInternetTime(url);
		}

        /// <summary>
        /// Tick values are passed through unchanged from the session.
        /// </summary>
        public uint GetLastRecvTick()
        {
            return _controlSession.GetLastRecvTick();
        }

        public uint GetLastSentTick()
        {
            return _controlSession.GetLastSentTick();
        }
		#endregion
	}
}
