/*
 * Routes system requests to device handlers and sends each reply back to the manager that asked.
 * AcceptInput registers a sink per calling manager type. Request switches on the command: most
 * commands go to DeviceCenter, some are answered at once, and a fixed set is refused with
 * BADREQUEST. Replies pass through OnResponseEx, which looks up the sink for the requestor type;
 * events and media go to the newest sink only. An auto-scan request runs one scan now and two more
 * on a one-shot timer, and Dispose stops that timer before releasing the sinks and DeviceCenter.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using CommonLib;
using CommonLib.Control;
using CommonLib.IManager;
using DataCenterLib;
using LogLib;
using XnsSdk;

namespace DllDeviceMan
{
	///<summary>
	///DeviceMan클래스는 CommonLib.IManager.BaseMan 클래스로부터 상속을 받슴니다.
	///시스템으로부터 요청을 수행하는 main 기능을 수행합니다.
	///
	///responsed function
	///Req_ServiceStart
	///Req_ServiceStop
	///Req_DeviceAutoScan
	///Req_HeartBeat
	///</summary>
	///
	public class DeviceMan : BaseMan, IDisposable
	{
		/// <summary>
		/// Return codes of this manager; the two no-matching codes share the value 1077, so a
		/// caller cannot tell them apart by number.
		/// </summary>
		private const int IOT_SUCCESS = 0;
		private const int IOT_ERROR_UndefinedRequestor = 1;
		private const int IOT_ERROR_ManInstanceNotStarted = 260;
		private const int IOT_ERROR_NoMatchingEventMan = 1077;
		private const int IOT_ERROR_NoMatchingMediaMan = 1077;
		private const int IOT_ERROR_EXCEPTION = 65535;
		/// <summary>
		/// Returned for a delete with no data and for commands the switch does not list; in both
		/// cases no reply is sent.
		/// </summary>
		private const int IOT_ERROR_InvalidParameter = -1;

		/// <summary>
		/// Maps a GET or UPDATE sub command to the RESP_ sub its reply is sent under; two request
		/// subs both map to RESP_GET_VIDEO_CHANNEL_INFO.
		/// </summary>
		private static readonly Dictionary<SUB_REQ_TYPE, SUB_REQ_TYPE> m_dicResSub = new Dictionary<SUB_REQ_TYPE, SUB_REQ_TYPE> {
			{ SUB_REQ_TYPE.SUB_REQ_TYPE_MEDIA_INFO, SUB_REQ_TYPE.RESP_GET_VIDEO_CHANNEL_INFO }, { SUB_REQ_TYPE.REQ_GET_VIDEO_CHANNEL_INFO, SUB_REQ_TYPE.RESP_GET_VIDEO_CHANNEL_INFO },
			{ SUB_REQ_TYPE.REQ_DISCONNECT_CAMERA, SUB_REQ_TYPE.RESP_DISCONNECT_CAMERA }, { SUB_REQ_TYPE.REQ_DISCONNECT_DEVICE, SUB_REQ_TYPE.RESP_DISCONNECT_DEVICE },
			{ SUB_REQ_TYPE.REQ_GET_NETWORK_INFO, SUB_REQ_TYPE.RESP_GET_NETWORK_INFO }, { SUB_REQ_TYPE.REQ_TEST_NETWORK, SUB_REQ_TYPE.RESP_TEST_NETWORK },
			{ SUB_REQ_TYPE.REQ_TEST_DEV_CONNECTION, SUB_REQ_TYPE.RESP_TEST_DEV_CONNECTION } };

		private MGDataCenter m_DataCenter;
		/// <summary>
		/// Newest sink from AcceptInput; null before the first input and after Release, and then
		/// events and media are refused.
		/// </summary>
		private IManInputSink m_ISystemSink;
		private DeviceCenter m_DevCenter;
		/// <summary>
		/// Created on the first auto-scan request and reused after that; Release disposes it.
		/// </summary>
		private System.Threading.Timer m_hAutoScanTimer;
		/// <summary>
		/// Number of timer scans still to run; each auto-scan request sets it to 2.
		/// </summary>
		private int m_nAutoScanIterator;

		public DeviceMan(MGDataCenter dc, MAN_TYPE nManType)
		{
			try
			{
				m_DataCenter = dc;
				m_nManType = nManType;
				// DeviceCenter gets this manager so it can hand results back through it.
				m_DevCenter = new DeviceCenter(dc, this);

				m_ISystemSink = null;
				m_hAutoScanTimer = null;
				m_nAutoScanIterator = 0;

			}
			catch (System.Exception)
			{
				// Releases what was built so far, then rethrows the original exception.
				Dispose(true);

				throw;
			}
		}

		/// <summary>
		/// Release wrapped in debug trace lines for the dispose path.
		/// </summary>
		private void ReleaseOnDispose()
		{
			Debug.WriteLine("[ENTER] MediaMan::~MediaMan()");
			Release();
			Debug.WriteLine("[EXIT] MediaMan::~MediaMan()");
		}

		public override int AcceptInput(IManInput Input)
		{
			// The system's requests come in through this sink; events, media and replies go back
			// through it to the manager that handed over the input.
			ISystemInputSink pSink = new ISystemInputSink(this, m_nManType, Input.ManType);
			// Kept in the base class's sink set, where OnResponseEx finds it by manager type.
			AddInputSink(pSink);
			pSink.AcceptInput(Input);
			// A later AcceptInput replaces this for events and media, while earlier sinks still
			// get responses by type.
			m_ISystemSink = pSink;

			return IOT_SUCCESS;
		}

		public override int Request(ref RequestObj ReqObj)
		{
			// The return value is the handler's code; a reply to the caller goes through
			// OnResponseEx.
			switch (ReqObj.m_nCommand)
			{
				case REQ_TYPE.SERVICE_START:
					return Req_ServiceStart(ReqObj);
				case REQ_TYPE.SERVICE_STOP:
					return Req_ServiceStop(ReqObj);
				case REQ_TYPE.REQ_HEARTBEAT:
					return Req_HeartBeat(ReqObj);
				case REQ_TYPE.DELETE_OBJECT:
					return Req_DeleteObject(ReqObj);
				case REQ_TYPE.REQ_DeviceAutoScan:
					return Req_DeviceAutoScan(ReqObj);
				case REQ_TYPE.CONNECT:
					return m_DevCenter.Req_DeviceConnect(ReqObj);
				case REQ_TYPE.ADD_OBJECT:
					// Only a device add or reconnect reaches the device; other adds are answered
					// unchanged.
					if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_ADD || ReqObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_RECONNECT || ReqObj.m_nSubCommand == SUB_REQ_TYPE.CHANGE_DEVICE_ADDRESS)
						return m_DevCenter.Req_DeviceConnect(ReqObj);
					return OnResponseEx(ReqObj);
				case REQ_TYPE.DEVICE_DISCONNECT:
					return m_DevCenter.Req_DeviceDisConnect(ReqObj);
				case REQ_TYPE.MEDIA_OPEN:
					return m_DevCenter.Req_MediaOpen(ReqObj);
				case REQ_TYPE.MEDIA_CLOSE:
					return m_DevCenter.Req_MediaClose(ReqObj);
				case REQ_TYPE.PTZ_CTRL:
					return m_DevCenter.Req_PtzControl(ReqObj);
				case REQ_TYPE.CMD_DEVICE_RECORD_START:
				case REQ_TYPE.CMD_DEVICE_RECORD_STOP:
					return m_DevCenter.Req_DeviceRecord(ReqObj);
				case REQ_TYPE.CMD_SEARCH_OPEN:
					return m_DevCenter.Req_SearchOpen(ReqObj);
				case REQ_TYPE.CMD_SEARCH_CLOSE:
					return m_DevCenter.Req_SearchClose(ReqObj);
				case REQ_TYPE.CMD_TIMELIST_OPEN:
					return m_DevCenter.Req_TimeList(ReqObj);
				case REQ_TYPE.CMD_MEDIA_SERVER_CONFIG:
					return m_DevCenter.Req_MediaServerConfig(ReqObj);
				case REQ_TYPE.WS_TALK_CONTROL:
					// The hub's talk start/stop carries m_nParam 1, a console's talk status 0: both
					// start or stop talk at the device, and the reply keeps m_nParam.
					return m_DevCenter.Req_TalkControl(ReqObj);
				case REQ_TYPE.MP_TALK_DATA:
					return m_DevCenter.Req_TalkData(ReqObj);
				case REQ_TYPE.CMD_CONFIG_EXPORT:
				case REQ_TYPE.CMD_CONFIG_IMPORT:
				case REQ_TYPE.CMD_SW_UPLOAD:
				case REQ_TYPE.CMD_DELETE_CHANNEL_RECORD:
				case REQ_TYPE.CMD_SET_MULTI_PASSWORD:
				case REQ_TYPE.CMD_ALARM_MANUAL:
					return m_DevCenter.Req_DeviceSetting(ReqObj);
				case REQ_TYPE.CMD_TIMELIST_CLOSE:
					// A time list holds nothing open at the device.
					return OnResponseEx(ReqObj);
				case REQ_TYPE.NVR_REQ_GET_PARAM:
				case REQ_TYPE.RT_EVENT_REFRESH:
					// A refresh reads the camera's video settings again and keeps them.
					return m_DevCenter.Req_VideoInfo(ReqObj);
				case REQ_TYPE.CMD_MEDIA_CONTROL:
					return m_DevCenter.Req_MediaControl(ReqObj);
				case REQ_TYPE.CMD_CAMERA_CONNECT:
				case REQ_TYPE.CMD_CAMERA_DISCONNECT:
					return m_DevCenter.Req_CameraConnect(ReqObj);
				case REQ_TYPE.CMD_GET_OBJECT:
				case REQ_TYPE.CMD_UPDATE_OBJECT:
					// The hub reads these replies under their RESP_ subs; other subs are refused.
					SUB_REQ_TYPE nResSub;
					// A sub not in the map falls into the refused branch below. Example:
					// REQ_TEST_NETWORK becomes RESP_TEST_NETWORK and goes to Req_DeviceUpdate.
					if (!m_dicResSub.TryGetValue(ReqObj.m_nSubCommand, out nResSub))
						goto case REQ_TYPE.CMD_RECORD_LIST;
					// Rewritten in place, so the handler and the reply both carry the RESP_ sub.
					ReqObj.m_nSubCommand = nResSub;
					if (nResSub == SUB_REQ_TYPE.RESP_GET_VIDEO_CHANNEL_INFO)
						return m_DevCenter.Req_VideoInfo(ReqObj);
					if (nResSub == SUB_REQ_TYPE.RESP_DISCONNECT_CAMERA)
						return m_DevCenter.Req_CameraConnect(ReqObj);
					return m_DevCenter.Req_DeviceUpdate(ReqObj);
				// Requests nothing gives the device side a behaviour for: refused as the hub refuses
				// a request it cannot serve, so the caller is answered.
				case REQ_TYPE.CMD_RECORD_LIST:
				case REQ_TYPE.CMD_DEVICE_SETTING_GENERAL:
				case REQ_TYPE.CMD_STORAGE_SETTING_GENERAL:
				case REQ_TYPE.CMD_PLAY:
				case REQ_TYPE.CMD_DSP_LOG_STATUS_RATE:
				case REQ_TYPE.CMD_DSP_LOG_MODIFY:
				case REQ_TYPE.CMD_DASHER_PLAY_OPEN:
				case REQ_TYPE.CMD_DASHER_PLAY_CONTROL:
				case REQ_TYPE.CMD_DASHER_PLAY_PAUSE_RESUME:
				case REQ_TYPE.CMD_DASHER_PLAY_CLOSE:
				case REQ_TYPE.CMD_DDNS_GET_STATUS:
				case REQ_TYPE.CMD_DDNS_UPDATE_LIST:
				case REQ_TYPE.CMD_DDNS_UPDATE_SERVER:
				case REQ_TYPE.CMD_DDNS_NATPMP_GET_STATUS_LIST:
				case REQ_TYPE.CMD_UPNP_NAT_FORWARD:
				case REQ_TYPE.CMD_WEB_CONNECT_STATUS:
				case REQ_TYPE.CMD_GET_SNMP:
				case REQ_TYPE.CMD_DEFOG:
				case REQ_TYPE.CMD_CAMERA_IP_INSTALL:
				case REQ_TYPE.CMD_METADATA_OPEN:
				case REQ_TYPE.CMD_METADATA_CLOSE:
				case REQ_TYPE.GET_CAPABILITY:
				case REQ_TYPE.NVR_CTRLCMD_MM:
				case REQ_TYPE.NVR_SYSTEMCTRLCMD:
				case REQ_TYPE.REQ_SESSION:
				case REQ_TYPE.SET_DDNS_INFO:
					// Marked refused and still answered, so the requestor is not left waiting.
					ReqObj.m_nResCode = RES_CODE.BADREQUEST;
					return OnResponseEx(ReqObj);
				default:
					// Commands the devices do not take are not answered.
					return IOT_ERROR_InvalidParameter;
			}
		}

		public override int OnResponse(RequestObj ResObj)
		{
			return this.OnResponseEx(ResObj);
		}

		/// <summary>
		/// Returns 260 when no input has been accepted yet.
		/// </summary>
		public override int OnEvent(EventObj EvtObj)
		{
			IManInputSink pSink = this.m_ISystemSink;
			if (pSink == null)
				return IOT_ERROR_ManInstanceNotStarted;

			return pSink.OnEvent(EvtObj);
		}

		public override int OnMedia(MediaObj MedObj)
		{
			IManInputSink pSink = this.m_ISystemSink;
			if (pSink == null)
				return IOT_ERROR_NoMatchingMediaMan;

			return pSink.OnMedia(MedObj);
		}

		/// <summary>
		/// PopRequestor yields the manager type the reply goes to. A negative result gives 1, a
		/// type with no sink gives 1077, and any exception is logged and gives 65535.
		/// </summary>
		public override int OnResponseEx(RequestObj ResObj)
		{
			int ret;
			MAN_TYPE nMan = default(MAN_TYPE);

			try
			{
				IManInputSink pSink;

				if (ResObj.PopRequestor(ref nMan) < 0)
				{
					ret = IOT_ERROR_UndefinedRequestor;
				}
				else
				{
					pSink = GetInputSink(nMan);
					if (pSink == null)
					{
						ret = IOT_ERROR_NoMatchingEventMan;
					}
					else
					{
						ret = pSink.OnResponse(ResObj);
					}
				}
			}
			catch (Exception e)
			{
				LogManager.OutputDebugString((int)LogManager.LEVEL.level_error, this, String.Format("[EXCEPTION] OnResponseEx : {0}\n{1}", e.Message, e.StackTrace));
				return IOT_ERROR_EXCEPTION;
			}

			return ret;
		}

		public override int StartService()
		{
			// Only the status changes; no device work starts here.
			m_nStatus = SERVICE_STATUS.SERVICE_RUNNING;
			return IOT_SUCCESS;
		}

		public override int StopService()
		{
			// The status is set before the device calls; this method never moves it past
			// STOP_PENDING.
			m_nStatus = SERVICE_STATUS.SERVICE_STOP_PENDING;
			m_DevCenter.Req_CallbackEvent(false, 0);
			m_DevCenter.DeleteAllDeviceSession();

			return IOT_SUCCESS;
		}

		public void AC_OnResponse(IAsyncResult ar)
		{
			RequestObj obj = (RequestObj)ar.AsyncState;
		}

		public void Release()
		{
			if (m_hAutoScanTimer != null)
			{
				// Dispose(WaitHandle) signals once any running timer callback has finished. After
				// 2000 ms, release goes on even if a scan tick is still running.
				AutoResetEvent signal = new AutoResetEvent(false);
				m_hAutoScanTimer.Dispose(signal);
				signal.WaitOne(2000);
				signal.Close();

			}
			m_hAutoScanTimer = null;
			m_ISystemSink = null;

			// Sinks are cleared before DeviceCenter is released, so responses can no longer find a
			// requestor.
			ClearInputSink();
			this.m_DevCenter.Release();
		}

		/// <summary>
		/// When the service is already running, it is stopped and started again, which deletes all
		/// device sessions; either way the request is answered.
		/// </summary>
		protected int Req_ServiceStart(RequestObj ReqObj)
		{
			if (m_nStatus == SERVICE_STATUS.SERVICE_RUNNING)
				StopService();
			StartService();

			return OnResponseEx(ReqObj);
		}

		protected int Req_ServiceStop(RequestObj ReqObj)
		{
			StopService();
			return OnResponseEx(ReqObj);
		}

		protected int Req_HeartBeat(RequestObj ReqObj)
		{
			LogManager.OutputDebugString((int)LogManager.LEVEL.level_trace, this, "Req_HeartBeat");
			return OnResponseEx(ReqObj);
		}

		/// <summary>
		/// An empty data list gives -1 with no reply. Otherwise the first item's type decides:
		/// device info disconnects the device. Failing that, a discovery-scan sub deletes a camera,
		/// and anything else is answered unchanged.
		/// </summary>
		protected int Req_DeleteObject(RequestObj ReqObj)
		{
			if (ReqObj.m_lstData.Count == 0)
				return IOT_ERROR_InvalidParameter;

			if (ReqObj.m_lstData[0].DataType == DATA_TYPE.DT_DEVICE_INFO)
				return this.m_DevCenter.Req_DeviceDisConnect(ReqObj);
			else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.DEV_DISCOVERY_SCAN)
				return this.m_DevCenter.Req_CameraDelete(ReqObj);

			return this.OnResponse(ReqObj);
		}

		/// <summary>
		/// Scans at once with the caller's request, then arms a one-shot tick after 4000 ms. Trace:
		/// scan at 0 s; at about 4 s, scan and count 2→1, rearm; at about 8 s, scan and count 1→0,
		/// no rearm. A new request during this resets the count to 2 and restarts the 4 s wait.
		/// </summary>
		protected int Req_DeviceAutoScan(RequestObj ReqObj)
		{
			this.m_DevCenter.Req_DeviceAutoScan(ReqObj);
			if (m_hAutoScanTimer == null)
			{
				m_hAutoScanTimer = new System.Threading.Timer(new TimerCallback(OnTimer_AutoScan));
			}

			m_nAutoScanIterator = 2;
			m_hAutoScanTimer.Change(4000, 0);

			return IOT_SUCCESS;
		}

		/// <summary>
		/// Each tick builds its own REQ_DeviceAutoScan carrying a DeviceIpScan with wait time 10,
		/// and the loop body runs once because of the break.
		/// </summary>
		protected void OnTimer_AutoScan(object state)
		{
			try
			{
				LogManager.OutputDebugString((int)LogManager.LEVEL.level_error, this, "[INFO] OnTimer_AutoScan : Start");
				for (;;)
				{
					DeviceIpScan scan;
					RequestObj ResObj = new RequestObj(REQ_TYPE.REQ_DeviceAutoScan);

					scan = new DeviceIpScan();
					scan.m_nScanWaitTime = 10;
					ResObj.m_lstData.Add((BaseObj)scan);
					this.m_DevCenter.Req_DeviceAutoScan(ResObj);

					// Lowered only when the scan call returns. If it throws, the count stays the
					// same and the finally block still rearms the timer.
					m_nAutoScanIterator--;
					break;
				}
			}
			catch (System.Exception e)
			{
				Trace.WriteLine("[EXCEPTION] DeviceMan::OnTimer_AutoScan : " + e.Message);
			}
			finally
			{
				if (m_nAutoScanIterator > 0)
				{
					// Rearmed only while scans remain, so the sequence ends by itself when the
					// count reaches 0.
					CommUtil.RearmTimer(m_hAutoScanTimer, 4000);
				}
				LogManager.OutputDebugString((int)LogManager.LEVEL.level_error, this, "[INFO] OnTimer_AutoScan : End");
			}

		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose(bool disposing)
		{
			// With disposing false nothing is released; base.Dispose runs in finally even if
			// Release throws.
			if (disposing)
			{
				try
				{
					ReleaseOnDispose();
				}
				finally
				{
					base.Dispose();
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Holds this manager's type, the destination type and the owning manager; requests sent into
	/// the sink come back to that manager.
	/// </summary>
	internal class ISystemInputSink : IManInputSink
	{
		public ISystemInputSink(BaseMan baseMan, MAN_TYPE nManType, MAN_TYPE nDstMan)
		{
			m_nManType = nManType;
			m_nDestManType = nDstMan;
			m_BaseMan = baseMan;
		}

		public override int Request(ref RequestObj ReqObj)
		{
			// Loops back into DeviceMan.Request, so a request through the sink takes the same
			// switch as a direct call.
			return this.m_BaseMan.Request(ref ReqObj);
		}
	}

	/// <summary>
	/// Callback signatures taking raw pointers to the SDK's native structures, so they need unsafe
	/// code; the pointers are valid only during the call unless the data is copied.
	/// </summary>
	public unsafe delegate int Dele_OnAudio(uint handle, xns_audio_header2_tag* audioHeader);
	public unsafe delegate int Dele_OnEvent(xns_event_tag* eventInfo);
	public unsafe delegate int Dele_OnLog(uint level, sbyte* category, sbyte* message);
	public unsafe delegate int Dele_OnMetadata(uint handle, xns_metadata_header_tag* metadataHeader);
	public unsafe delegate int Dele_OnResponse(xns_request_tag* request);
	public unsafe delegate int Dele_OnVideo(uint handle, xns_video_header2_tag* videoHeader);
}
