/*
 * Handles device connect and disconnect events and the add/delete object requests and their
 * replies, keeping the DataCenter's stored channels and entities in step with what devices and
 * clients report. Requests arrive in the Req_ methods, which check or change the DataCenter and
 * then pass the request on to DEVICE_MAN, DATA_ACCESS_MAN or CONSOLE_MAN through RequestEx.
 * Replies come back through the Res_ methods, which finish the DataCenter work and answer the
 * caller with OnResponseEx. Device events are merged into the DataCenter and re-sent as
 * info-changed or status-changed events, and m_MedProvider is told about connects, disconnects and
 * talk status along the way. Recording servers also get license, schedule and discard-duration
 * handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LogLib;
using System.Management;
using System.Xml.Serialization;
using XmlLib;
using CommonLib.Control;
using System.Runtime.InteropServices;
using System.Threading;
using System.ServiceProcess;
using DllTranscoderWrapper;
using DllSystemMan;
using DataCenterLib;
using CommonLib;
using DataCenterLib.Seamless;
using CommonLib.IManager;
using CommonLib.Channels;
using CommonLib.Channels.Entities;

namespace DllSystemMan
{
	public partial class SystemMan : BaseMan
	{
		/// <summary>
		/// Merges each reported channel or entity into its stored record and collects the items
		/// whose info or status changed. It then forwards those collections and the original event,
		/// and asks DEVICE_MAN for capabilities. Follow-up work depends on whether the first data
		/// item is a recording server. The return value is the result of forwarding the original
		/// event.
		/// </summary>
		private int Evt_DeviceConnect(EventObj EvtObj)
		{
			int nResult = 0;
			// There are two collectors so info changes can go to DATA_ACCESS_MAN and status
			// changes to CONSOLE_MAN. One item may be added to both.
			EventObj ChangedChannelInfoEvt = new EventObj(EVENT_TYPE.CHANNEL_INFO_CHANGED);
			EventObj ChangedChannelStatusEvt = new EventObj(EVENT_TYPE.CHANNEL_INFO_CHANGED);		

			foreach (BaseObj DataInfo in EvtObj.m_lstData)
			{
				bool bInfoUpdated = false, bStatusUpdated = false;
				if (DataInfo.DataType == DATA_TYPE.CHANNEL || DataInfo.DataType == DATA_TYPE.HIGH_CHANNEL)
				{
					BaseUnit UpdatedData = (BaseUnit)DataInfo;

					BaseUnit DbChannel = ((DataCenter)m_DataCenter).GetChannel(DataInfo.Uuid);
					// An item whose UUID has no stored channel is skipped. It is neither updated
					// nor put into either change event.
					if (DbChannel == null)
					{
						continue;
					}

					m_DataCenter.CopyChannelWithoutClientData(DbChannel, UpdatedData);
					if (UpdatedData.ChannelType == CHANNEL_TYPE.LIVE_NETWORKCAMERA)
					{
						// A LIVE_NETWORKCAMERA channel is expected to be a CameraEx here, or this
						// cast throws.
						CameraEx dbCameraUnit = (CameraEx)UpdatedData;
						if (EvtObj.m_nResCode == RES_CODE.SUCCESS)
						{
							bool bPlrUpdated = false;
							// The default profile is only chosen when the event reports SUCCESS.
							// If that changes the profile, the item counts as an info update even
							// when UpdateChannel reports no info change.
							SetDefaultVideoProfile(ref dbCameraUnit, out bPlrUpdated);

							if (bPlrUpdated)
							{
								bInfoUpdated = true;
							}																				
						}
					}

					bool bInfoChanged = false, bStatusChanged = false;
					// UpdateChannel reports info and status changes separately, and each one sets
					// its own flag.
					m_DataCenter.UpdateChannel(UpdatedData, out bInfoChanged, out bStatusChanged);

					if (bInfoChanged)
					{
						bInfoUpdated = true;
					}
					if (bStatusChanged)
					{
						bStatusUpdated = true;
					}

					// A plain CHANNEL item in a connect event must carry the CONNECTED bit. If it
					// is missing, the bit is ORed into both the incoming and the stored object,
					// and the item counts as a status change. Example: a Status without CONNECTED
					// gains it and bStatusUpdated becomes true. HIGH_CHANNEL items are not forced.
					if (UpdatedData.DataType == DATA_TYPE.CHANNEL && (UpdatedData.Status & ENTITY_STATUS.CONNECTED) != ENTITY_STATUS.CONNECTED)
					{
						LogManager.OutputDebugString(1, this, string.Format("[ERROR] [CMD({0}/{1}), UUID({2})] : DEVICE IS NOT CONNECT STATUS, ADD CONNECT STATUS!!", EvtObj.m_nCommand, EvtObj.m_nSubCommand, EvtObj.m_Uuid));
						UpdatedData.Status = UpdatedData.Status | ENTITY_STATUS.CONNECTED;
						DbChannel.Status = DbChannel.Status | ENTITY_STATUS.CONNECTED;
						bStatusUpdated = true;
					}
				}
				else if (DataInfo.DataType == DATA_TYPE.ENTITY)
				{
					BaseEntity DbEntity = ((DataCenter)m_DataCenter).GetEntity(DataInfo.Uuid);
					if (DbEntity == null)
					{
						continue;
					}

					BaseEntity UpdatedEntity = (BaseEntity)DataInfo;

					bool bInfoChanged = false, bStatusChanged = false;
					m_DataCenter.UpdateEntity(UpdatedEntity, out bInfoChanged, out bStatusChanged);

					if (bInfoChanged)
					{
						bInfoUpdated = true;
					}
					if (bStatusChanged)
					{
						bStatusUpdated = true;
					}
				}

				if (bInfoUpdated)
				{
					ChangedChannelInfoEvt.m_lstData.Add(DataInfo);
				}

				if (bStatusUpdated)
				{
					ChangedChannelStatusEvt.m_lstData.Add(DataInfo);
				}
			}

			if (ChangedChannelInfoEvt.m_lstData.Count > 0)
			{
				LogManager.OutputDebugString(1, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_UUID({2})] : DATA COUNT({3})) => SM_MAN", ChangedChannelInfoEvt.m_nCommand, ChangedChannelInfoEvt.m_nSubCommand, EvtObj.m_Uuid, ChangedChannelInfoEvt.m_lstData.Count));
				OnEventEx(ChangedChannelInfoEvt, new List<MAN_TYPE>() { MAN_TYPE.DATA_ACCESS_MAN });
			}

			if (ChangedChannelStatusEvt.m_lstData.Count > 0)
			{			
				LogManager.OutputDebugString(1, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_UUID({2})] : DATA COUNT({3})) => CONSOLE_MAN", ChangedChannelStatusEvt.m_nCommand, ChangedChannelStatusEvt.m_nSubCommand, EvtObj.m_Uuid, ChangedChannelStatusEvt.m_lstData.Count));
				OnEventEx(ChangedChannelStatusEvt, new List<MAN_TYPE>() { MAN_TYPE.CONSOLE_MAN });
			}

			// The media provider sees the event before it is forwarded to DATA_ACCESS_MAN and
			// CONSOLE_MAN.
			m_MedProvider.Evt_DeviceConnect(EvtObj);
			
			//send event to DB and view
			nResult = OnEventEx(EvtObj, new List<MAN_TYPE>() { MAN_TYPE.DATA_ACCESS_MAN, MAN_TYPE.CONSOLE_MAN });

			Thread.Sleep(200);
			// From here on, m_lstData[0] is treated as the connected device, so the event must
			// hold at least one item.
			RequestObj GetCapabilityReq = new RequestObj(REQ_TYPE.GET_CAPABILITY);
			GetCapabilityReq.m_lstData.Add(EvtObj.m_lstData[0]);
			RequestEx(ref GetCapabilityReq, MAN_TYPE.DEVICE_MAN);
			// A recording server whose Capability has the ELASTICSEARCH bit gets one video-info
			// request for the whole server. In every other case, each HIGH_CHANNEL network camera
			// in the event gets a request per video profile. The first item is cast to Recorder
			// only after IsRecordingServer returns true.
			if ((IsRecordingServer((BaseUnit)EvtObj.m_lstData[0]) == true) &&
				(((Recorder)EvtObj.m_lstData[0]).Capability & (long)enMediaServerCapability.ELASTICSEARCH) == (long)enMediaServerCapability.ELASTICSEARCH)
			{
				RequestAllVideoInfo(((BaseUnit)EvtObj.m_lstData[0]).Uuid);
			}
			else
			{
				//camera일 경우 all video info check
				List<BaseObj> CameraList = EvtObj.m_lstData.FindAll(obj => obj.DataType == DATA_TYPE.HIGH_CHANNEL
					&& ((BaseUnit)obj).ChannelType == CHANNEL_TYPE.LIVE_NETWORKCAMERA);
				if (CameraList != null)
				{
					foreach (BaseObj DataInfo in CameraList)
					{
						CameraEx pCamera = (CameraEx)(Camera)DataInfo;
						foreach (VideoProfileInfo pProfileInfo in pCamera.GetAllVideoProfileInfos())
						{
							RequestVideoInfo(pCamera.Uuid, pProfileInfo);
						}

						bool bPlrUpdated = false;
						// The default profile is checked again after the video-info requests. If
						// it changes, a separate COMMON_UPDATE info event for this one camera goes
						// to DATA_ACCESS_MAN.
						SetDefaultVideoProfile(ref pCamera, out bPlrUpdated);
						if (bPlrUpdated)
						{
							EventObj PlrChanedEvt = new EventObj(EVENT_TYPE.CHANNEL_INFO_CHANGED, SUB_EVENT_TYPE.COMMON_UPDATE);
							PlrChanedEvt.m_Uuid = pCamera.Uuid;
							PlrChanedEvt.m_lstData.Add(pCamera);
							OnEventEx(PlrChanedEvt, new List<MAN_TYPE>() { MAN_TYPE.DATA_ACCESS_MAN });
						}						
					}
				}
			}				

			//recorder일 경우 media server sechdule 요청			
			if (IsRecordingServer((BaseUnit)EvtObj.m_lstData[0]))
			{
				// For a recording server, the management server's event discard duration is pushed
				// only if a management server exists. The schedule request and the license update
				// with true always follow.
				ManagementServer pServer = m_DataCenter.GetManagementServer();
				if (pServer != null)
				{
					Req_UpdateMediaServerEventDiscardDuration(((BaseComponent)EvtObj.m_lstData[0]).Uuid, (uint)pServer.m_nEventDiscardDuration);
				}
				Req_GetMediaServerSchedule(((BaseComponent)EvtObj.m_lstData[0]).Uuid);				
				UpdateDeviceLicense((BaseComponent)EvtObj.m_lstData[0], true);
			}
			else if(EvtObj.m_nResCode == RES_CODE.PRODUCT_ACCESS_ERROR)
			{
				// A non-recording device that connected with PRODUCT_ACCESS_ERROR gets
				// UpdateDeviceLicense called with false.
				UpdateDeviceLicense((BaseComponent)EvtObj.m_lstData[0], false);
			}
			return nResult;
		}

		/// <summary>
		/// Returns -1 when the request has no data or the first UUID is not stored. Otherwise it
		/// swaps the first item for the stored component, so DEVICE_MAN and the reply handler work
		/// on the DataCenter copy. It does per-command preparation and then sends the request to
		/// DEVICE_MAN.
		/// </summary>
		private int Req_DeviceDisConnect(RequestObj ReqObj)
		{
			if (ReqObj.m_lstData.Count == 0)
			{
				return -1;
			}

			BaseComponent DbComonent = (BaseComponent)((DataCenter)m_DataCenter).GetChannel(ReqObj.m_lstData[0].Uuid);
			if (DbComonent == null)
			{
				LogManager.OutputDebugString(1, this, string.Format("[ERROR] [CMD({0}/{1}) SEQ({2})] ReqMan({3})) Uuid({4}) - No Object",
					ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ReqObj.PeekLastManType(), ReqObj.m_lstData[0].Uuid));
				return -1;
			}
			//DB에 있는 내용으로 Media Agent stop 요청
			ReqObj.m_lstData[0] = DbComonent;
			if (ReqObj.m_nCommand == REQ_TYPE.DEVICE_DISCONNECT)
			{
				m_MedProvider.DeleteMediaAgentWithDeviceUuid(DbComonent.Uuid, false);
			}
			else if (ReqObj.m_nCommand == REQ_TYPE.DISCONNECT_MEDIA_GATEWAY)
			{
				// For a gateway, every sub-channel is saved as disabled and appended to the
				// request, together with each entity it lists that the DataCenter still holds.
				// Res_DeviceDisConnect then receives all of them in the reply.
				List<BaseUnit> lstSubChannels = new List<BaseUnit>();
				((DataCenter)m_DataCenter).GetSubChannels(DbComonent.Uuid, ref lstSubChannels);
				if (lstSubChannels == null)
				{
					ReqObj.m_nResCode = RES_CODE.TARGET_NOT_EXIST;		//객체 없음
					return OnResponseEx(ReqObj);
				}

				DbComonent.Disable = true;
				foreach (BaseUnit Channel in lstSubChannels)
				{					
					Channel.Disable = true;					
					((DataCenter)m_DataCenter).UpdateChannel(Channel);							
					ReqObj.m_lstData.Add(Channel);

					foreach (KeyValuePair<Guid, ENTITY_TYPE> EntityPair in Channel.m_lstEntity)
					{
						// GetEntity may return null for an entity id the channel still lists. Only
						// entities that are found are added to the request data.
						BaseEntity DbEntity = ((DataCenter)m_DataCenter).GetEntity(EntityPair.Key);
						if (DbEntity != null)
						{
							ReqObj.m_lstData.Add(DbEntity);
						}
					}
				}								
			}

			return RequestEx(ref ReqObj, MAN_TYPE.DEVICE_MAN);
		}

		/// <summary>
		/// Finishes a disconnect once DEVICE_MAN replies. Talk status is cleared first for the
		/// component in m_lstData[0], whichever command this is.
		/// </summary>
		private int Res_DeviceDisConnect(RequestObj ResObj)
		{
			int nResult = 0;

			BaseComponent Comonent = (BaseComponent)ResObj.m_lstData[0];
			m_MedProvider.ClearTalkStatus(Comonent);

			if (ResObj.m_nCommand == REQ_TYPE.DEVICE_DISCONNECT)
			{
				// Component의 Child 포함
				m_DataCenter.DeleteObjectStatusByParant(Comonent.Uuid);
				((DataCenter)m_DataCenter).DeleteChannelWithSubChannels(Comonent.Uuid);

				// m_nParam works as a once-only flag for DEVICE_DELETE. With a requester on the
				// stack and m_nParam 0, it is set to 1 and the request goes to DATA_ACCESS_MAN.
				// When that reply returns with m_nParam 1, the caller is answered. The DataCenter
				// deletions above run on both passes.
				if (ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_DELETE)
				{
					if (ResObj.PeekLastManType() != MAN_TYPE.NONE && ResObj.m_nParam == 0)
					{
						ResObj.m_nParam = 1;
						return RequestEx(ref ResObj, MAN_TYPE.DATA_ACCESS_MAN);
					}
					else
					{						
						return OnResponseEx(ResObj);
					}
				}
				else if (ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_RECONNECT)
				{
					// Only DEVICE_DELETE and DEVICE_RECONNECT answer the caller here. Any other
					// DEVICE_DISCONNECT subcommand returns 0 without calling OnResponseEx.
					nResult = OnResponseEx(ResObj);
				}
			}
			else if (ResObj.m_nCommand == REQ_TYPE.DISCONNECT_MEDIA_GATEWAY)
			{
				EventObj ChannelInfoChanged = new EventObj(EVENT_TYPE.CHANNEL_INFO_CHANGED, SUB_EVENT_TYPE.DEFAULT);

				foreach (BaseObj Data in ResObj.m_lstData)
				{
					// Channels from the gateway reply always go into the info event. Entities go
					// in only when CheckEntityChanged reports an info change.
					if (Data.DataType == DATA_TYPE.CHANNEL || Data.DataType == DATA_TYPE.HIGH_CHANNEL)
					{
						ChannelInfoChanged.m_lstData.Add(Data);
					}
					else if (Data.DataType == DATA_TYPE.ENTITY)
					{
						bool bUpdatedInfo = false, bUpdatedStatus = false;
						m_DataCenter.CheckEntityChanged((BaseEntity)Data, out bUpdatedInfo, out bUpdatedStatus);

						//media gateway의 하위 Unit에 대해서만 메시지를 전달한다.
						if (bUpdatedInfo)
						{
							ChannelInfoChanged.m_lstData.Add(Data);
						}
					}
				}

				if (ChannelInfoChanged.m_lstData.Count > 0)
				{
					LogManager.OutputDebugString(1, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_SEQ({2})] : DATA COUNT({3})) => SM_MAN", ChannelInfoChanged.m_nCommand, ChannelInfoChanged.m_nSubCommand, ResObj.m_nSeqID, ChannelInfoChanged.m_lstData.Count));
					OnEventEx(ChannelInfoChanged, new List<MAN_TYPE>() { MAN_TYPE.DATA_ACCESS_MAN });
				}
				
				nResult = OnResponseEx(ResObj);

				if(ResObj.m_nResCode == RES_CODE.SUCCESS)
				{
					// The gateway-disconnected event uses the same list object as the reply, not a
					// copy. nResult is overwritten with the result of sending that event.
					EventObj Evt = new EventObj(EVENT_TYPE.MEDIA_GATEWAY_DISCONNECTED, SUB_EVENT_TYPE.DEFAULT);
					Evt.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
					Evt.m_lstData = ResObj.m_lstData;					

					m_MedProvider.ChangeMediaStatus(ResObj.m_lstData, EVENT_TYPE.DEVICE_DISCONNECTED);

					if(IsRecordingServer((BaseUnit)ResObj.m_lstData[0]))
					{
						UpdateDeviceLicense((BaseComponent)ResObj.m_lstData[0], false);
					}

					nResult = OnEventEx(Evt, new List<MAN_TYPE>() { MAN_TYPE.CONSOLE_MAN, MAN_TYPE.DATA_ACCESS_MAN});
				}
			}

			return nResult;						
		}		

		/// <summary>
		/// Turns a DDNS registration reply into a DdnsTest result for the console. Only an
		/// m_nStatus of 200 gives m_bStatus true; for example, 404 or 0 gives false. The reply
		/// itself is not answered through OnResponseEx here.
		/// </summary>
		private int Res_DdnsRegister(RequestObj ResObj)
		{
			DdnsRegister pDdnsInfo = (DdnsRegister)ResObj.m_lstData[0];
			DdnsTest ddnsTest = new DdnsTest();
			ddnsTest.m_bStatus = (pDdnsInfo.m_nStatus == 200) ? true : false;
			ddnsTest.m_strDdnsID = pDdnsInfo.m_strDdnsID;
			ddnsTest.m_strAddress = pDdnsInfo.m_strAddress;
			ddnsTest.m_nPort = pDdnsInfo.m_nPort;

			ddnsTest.Uuid		= ((BaseObj)pDdnsInfo).Uuid;
			ddnsTest.ParentUuid = ((BaseObj)pDdnsInfo).ParentUuid;

			EventObj DdnsTestEvt = new EventObj(EVENT_TYPE.DDNS_TEST_RESULT);
			DdnsTestEvt.m_lstData.Add(ddnsTest);
			return OnEventEx(DdnsTestEvt, new List<MAN_TYPE>() { MAN_TYPE.CONSOLE_MAN });
		}

		/// <summary>
		/// On SUCCESS, copies the additional passwords into the stored component and sends an
		/// info-changed event to DATA_ACCESS_MAN. The response is sent in every case.
		/// </summary>
		private int Res_SetMultiPassword(RequestObj ResObj)
		{
			if (ResObj.m_nResCode == RES_CODE.SUCCESS)
			{
				MultiPasswordInfo multiPasswordInfo = (MultiPasswordInfo)ResObj.m_lstData[0];
				BaseComponent component = (BaseComponent)((DataCenter)m_DataCenter).GetChannel(multiPasswordInfo.Uuid);
				// Up to three entries are read, as many as the list holds.
				if (component != null && multiPasswordInfo.AdditionalPasswordList.Count > 0)
				{
					// Example: a list of 5 fills slots 0 to 2. A list of 2 fills slots 0 and 1 and
					// leaves slot 2 as it was.
					for (int i = 0; i < multiPasswordInfo.AdditionalPasswordList.Count && i < 3; i++)
					{
						component.NetInfo.m_arrAdditionalPassword[i] = multiPasswordInfo.AdditionalPasswordList[i];
					}
					EventObj SetPasswordEvt = new EventObj(EVENT_TYPE.CHANNEL_INFO_CHANGED);					
					SetPasswordEvt.m_lstData.Add(component);
					OnEventEx(SetPasswordEvt, new List<MAN_TYPE>() { MAN_TYPE.DATA_ACCESS_MAN });
				}
			}
			
			return OnResponseEx(ResObj);
		}

		/// <summary>
		/// Copies the reported status onto the stored channels and entities, and keeps the last
		/// COMPONENT item seen. It informs the media provider and forwards the event to
		/// DATA_ACCESS_MAN and CONSOLE_MAN. It always returns 0.
		/// </summary>
		private int Evt_DeviceDisConnect(EventObj EvtObj)
		{			
			BaseComponent Component = null;
			
			foreach (BaseObj Data in EvtObj.m_lstData)
			{
				if (Data.DataType == DATA_TYPE.COMPONENT)
				{
					Component = (BaseComponent)Data;
				}

				if (Data.DataType == DATA_TYPE.CHANNEL || Data.DataType == DATA_TYPE.HIGH_CHANNEL)
				{
					BaseUnit Channel = ((DataCenter)m_DataCenter).GetChannel(((BaseUnit)Data).Uuid);
					if (Channel != null)
					{
						Channel.Status = ((BaseUnit)Data).Status;
						((DataCenter)m_DataCenter).UpdateChannel(Channel);
					}
				}
				else if (Data.DataType == DATA_TYPE.ENTITY)
				{
					BaseEntity Entity = ((DataCenter)m_DataCenter).GetEntity(((BaseEntity)Data).Uuid);
					if (Entity != null)
					{
						// The entity status is read through a BaseUnit cast of the incoming data.
						Entity.Status = ((BaseUnit)Data).Status;
						((DataCenter)m_DataCenter).UpdateEntity(Entity);
					}
				}
			}
			
			// Component is still null here if the event held no COMPONENT item.
			m_MedProvider.ClearTalkStatus(Component);
			m_MedProvider.Evt_DeviceDisConnect(EvtObj);

			// The list is trimmed only after the media provider has seen it in full. Example: a
			// component plus three channels is forwarded as the component alone. An event holding
			// only the component is forwarded unchanged.
			if (Component != null && EvtObj.m_lstData.Count > 1)
			{
				EvtObj.m_lstData.Clear();
				EvtObj.m_lstData.Add(Component);
			}

			OnEventEx(EvtObj, new List<MAN_TYPE>() { MAN_TYPE.DATA_ACCESS_MAN, MAN_TYPE.CONSOLE_MAN });

			if (IsRecordingServer(Component) == true)
			{
				UpdateDeviceLicense(Component, false);
			}

			return 0;
		}
		
		/// <summary>
		/// Marks the reply TARGET_NOT_EXIST when the channel is not stored or is not a network
		/// camera. Otherwise the reply is passed on unchanged.
		/// </summary>
		private int Res_DeviceRecord(RequestObj ResObj)
		{
			MediaCtrl Ctrl = (MediaCtrl)ResObj.m_lstData[0];

			BaseUnit DbUnit = ((DataCenter)m_DataCenter).GetChannel(Ctrl.Uuid);
			if (DbUnit == null || DbUnit.ChannelType != CHANNEL_TYPE.LIVE_NETWORKCAMERA)
			{
				ResObj.m_nResCode = RES_CODE.TARGET_NOT_EXIST;
				return OnResponseEx(ResObj);
			}			

			return OnResponseEx(ResObj);
		}

		/// <summary>
		/// Dispatches on the subcommand, and the order of the checks matters. Requests for device
		/// connection go to Req_DeviceConnect. FORCE_ADD_OBJECT only stores the objects.
		/// IMPORT_CONFIG and REGISTER_CAMERA are passed straight on. Every other subcommand stores
		/// the objects first and then notifies DEVICE_MAN.
		/// </summary>
		private int Req_AddObject(ref RequestObj ReqObj)
		{
			if (ReqObj.m_lstData.Count == 0)
			{
				return -1;
			}

			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_ADD)
			{
				// DEVICE_ADD expects the first item to be a Recorder. A duplicate is answered with
				// ALREADY_EXIST and never reaches Req_DeviceConnect.
				if (((DataCenter)m_DataCenter).IsDuplicatedRecorder((Recorder)ReqObj.m_lstData[0]))
				{
					ReqObj.m_nResCode = RES_CODE.ALREADY_EXIST;
					return OnResponseEx(ReqObj);
				}

				return Req_DeviceConnect(ReqObj);
			}

			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_RECONNECT || ReqObj.m_nSubCommand == SUB_REQ_TYPE.CHANGE_DEVICE_ADDRESS)
			{
				return Req_DeviceConnect(ReqObj);
			}

			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.FORCE_ADD_OBJECT)
			{
				foreach (BaseObj DataInfo in ReqObj.m_lstData)
				{
					if (DataInfo.DataType == DATA_TYPE.CHANNEL || DataInfo.DataType == DATA_TYPE.HIGH_CHANNEL)
					{
						BaseUnit Channel = (BaseUnit)DataInfo;
						((DataCenter)m_DataCenter).AddChannel(ref Channel);
					}
					else if (DataInfo.DataType == DATA_TYPE.ENTITY)
					{
						BaseEntity Entity = (BaseEntity)DataInfo;
						((DataCenter)m_DataCenter).AddEntity(ref Entity);
					}
				}

				return OnResponseEx(ReqObj);
			}

			if(ReqObj.m_nSubCommand == SUB_REQ_TYPE.IMPORT_CONFIG)
			{
				return RequestEx(ref ReqObj, MAN_TYPE.DATA_ACCESS_MAN);
			}			

			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SEARCH_DEVICE)
			{
				// The exact-type comparison means only a MediaGateway object itself is stored, not
				// an instance of a derived type.
				if (ReqObj.m_lstData[0].GetType() == typeof(MediaGateway))
				{
					BaseUnit Gateway = (BaseUnit)ReqObj.m_lstData[0];
					((DataCenter)m_DataCenter).AddChannel(ref Gateway);
				}

				// SEARCH_DEVICE returns 0 without calling OnResponseEx.
				return 0;
			}

			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REGISTER_CAMERA)
			{
				return RequestEx(ref ReqObj, MAN_TYPE.DEVICE_MAN);
			}
			
			//선추가 후 요청
			foreach (BaseObj DataInfo in ReqObj.m_lstData)
			{
				if (DataInfo.DataType == DATA_TYPE.CHANNEL || DataInfo.DataType == DATA_TYPE.HIGH_CHANNEL)
				{
					BaseUnit Channel = (BaseUnit)DataInfo;
					((DataCenter)m_DataCenter).AddChannel(ref Channel);
				}
				else if (DataInfo.DataType == DATA_TYPE.ENTITY)
				{
					BaseEntity Entity = (BaseEntity)DataInfo;
					((DataCenter)m_DataCenter).AddEntity(ref Entity);
				}
			}

			// The request data is cut down to the first CHANNEL item, which is null if there is
			// none. NewReqObj shares this same list instance.
			BaseComponent Component = (BaseComponent)ReqObj.m_lstData.Find(obj => obj.DataType == DATA_TYPE.CHANNEL);
			ReqObj.m_lstData.Clear();
			ReqObj.m_lstData.Add(Component);

			RequestObj NewReqObj = new RequestObj(ReqObj.m_nCommand, ReqObj.m_nSubCommand);
			NewReqObj.m_nParam = ReqObj.m_nParam;
			NewReqObj.m_lstData = ReqObj.m_lstData;

			// The requester is notified and DEVICE_MAN is sent the copy. The original request is
			// then answered at once, without waiting for DEVICE_MAN's result.
			NotifyRequestWithoutOwner(NewReqObj, ReqObj.PeekLastManType(), MAN_TYPE.NONE);
			RequestEx(ref NewReqObj, MAN_TYPE.DEVICE_MAN);

			return OnResponseEx(ReqObj);
		}

		/// <summary>
		/// Routes replies for connect-type subcommands and REGISTER_CAMERA to their handlers. Any
		/// other reply is answered as is.
		/// </summary>
		private int Res_AddObject(RequestObj ResObj)
		{
			if(ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_ADD
				|| ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_RECONNECT
				|| ResObj.m_nSubCommand == SUB_REQ_TYPE.CHANGE_DEVICE_ADDRESS)
			{
				return Res_DeviceConnect(ResObj);
			}

			if(ResObj.m_nSubCommand == SUB_REQ_TYPE.REGISTER_CAMERA)
			{
				return Res_RegisterCamera(ResObj);
			}
			
			return OnResponseEx(ResObj);
		}

		/// <summary>
		/// Dispatches deletions by subcommand. RESET_DB and REMOVE_CAMERA are handled before the
		/// empty-data check. A missing target is answered with TARGET_NOT_EXIST.
		/// </summary>
		private int Req_DeleteObject(RequestObj ReqObj)
		{
			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.RESET_DB)
			{
				List<BaseUnit> Chanels = ((DataCenter)m_DataCenter).GetAllChannelList().FindAll(obj => obj.DataType == DATA_TYPE.CHANNEL);
                foreach (BaseComponent Channel in Chanels)
                {
                    // Every stored CHANNEL except MANAGER and CONSOLE is removed through
                    // Req_DeviceDisConnect, with its own sequence id, so DEVICE_MAN is involved.
                    // Manager and console channels are only deleted from the DataCenter.
                    if (Channel.ChannelType != CHANNEL_TYPE.MANAGER && Channel.ChannelType != CHANNEL_TYPE.CONSOLE)
                    {
                        //Entity까지 지우기 위해
                        RequestObj DelReq = new RequestObj(REQ_TYPE.DEVICE_DISCONNECT, SUB_REQ_TYPE.DEVICE_RECONNECT);
                        DelReq.m_nSeqID = GetNextSeqID();
                        DelReq.m_lstData.Add(Channel);

                        Req_DeviceDisConnect(DelReq);
                    }
                    else
                    {
                        ((DataCenter)m_DataCenter).DeleteChannel(Channel.Uuid);
                    }
                }

				// After all channels are handled, CONSOLE_MAN is sent a
				// DEVICE_DISCONNECT/DEVICE_LOAD request, and then the caller is answered.
				RequestObj InitPreConfig = new RequestObj(REQ_TYPE.DEVICE_DISCONNECT, SUB_REQ_TYPE.DEVICE_LOAD);
				InitPreConfig.m_nSeqID = GetNextSeqID();
				RequestEx(ref InitPreConfig, MAN_TYPE.CONSOLE_MAN);

				return OnResponseEx(ReqObj);
			}

			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.REMOVE_CAMERA)
			{
				BaseUnit DbChannelInfo = ((DataCenter)m_DataCenter).GetChannel((ReqObj.m_lstData[0]).Uuid);

				// The camera is processed only if it is stored and bit 1 of its Capability is
				// clear. Example: Capability 5 gives 5 & 1 = 1, so it is answered as already
				// deleted. Capability 4 gives 0, so it proceeds.
				if(DbChannelInfo != null && ((long)DbChannelInfo.Capability & 1L) != 1L)
				{
					MediaServerConfig Config = (MediaServerConfig)ReqObj.m_lstData.Find(cmd => cmd.DataType == DATA_TYPE.CTRL_MS_CONFIG && cmd.GetType() == typeof(MediaServerConfig));
					if (Config != null)
					{
						// DELETE_REC_DATA becomes "1" for an eDel_Camera MediaServerConfig and "0"
						// for any other config command. When no config is present, "0" is added
						// only if the key is absent, so an earlier value is kept.
						if (Config.m_nMsCommand == (uint)DataCenterLib.Seamless.SEAMLESS_REC_MSG_TYPE.eDel_Camera)
						{
							if (DbChannelInfo.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.DELETE_REC_DATA))
							{
								DbChannelInfo.m_lstTempParam[TEMP_PARAM_KEY.DELETE_REC_DATA] = "1";
							}
							else
							{
								DbChannelInfo.m_lstTempParam.Add(TEMP_PARAM_KEY.DELETE_REC_DATA, "1");
							}
						}
						else
						{
							if (DbChannelInfo.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.DELETE_REC_DATA))
							{
								DbChannelInfo.m_lstTempParam[TEMP_PARAM_KEY.DELETE_REC_DATA] = "0";
							}
							else
							{
								DbChannelInfo.m_lstTempParam.Add(TEMP_PARAM_KEY.DELETE_REC_DATA, "0");
							}
						}
					}
					else
					{
						if (!DbChannelInfo.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.DELETE_REC_DATA))
						{
							DbChannelInfo.m_lstTempParam.Add(TEMP_PARAM_KEY.DELETE_REC_DATA, "0");
						}
					}
					
					// The stored channel, carrying the temp parameter, replaces the request data
					// before it goes to DEVICE_MAN.
					ReqObj.m_lstData.Clear();
					ReqObj.m_lstData.Add(DbChannelInfo);
					return RequestEx(ref ReqObj, MAN_TYPE.DEVICE_MAN);
				}
				else
				{
					ReqObj.m_nResCode = RES_CODE.SUCCESS;
					LogManager.OutputDebugString(1, this, string.Format("[REQ] [CMD({0}/{1}) SEQ({2})]) Already Deleted Camera - Uuid({3}) ", 
						ReqObj.m_nCommand, ReqObj.m_nSubCommand, ReqObj.m_nSeqID, ((BaseUnit)ReqObj.m_lstData[0]).Uuid));
					return OnResponseEx(ReqObj);
				}
				
			}

			if (ReqObj.m_lstData.Count == 0)
			{
				return -1;
			}

			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.FORCE_DELETE_OBJECT)
			{
				// Only HIGH_CHANNEL items are removed, each with its entities. Other items in the
				// request are ignored before the caller is answered.
				List<BaseObj> DeleteChannels = ReqObj.m_lstData.FindAll(obj => obj.DataType == DATA_TYPE.HIGH_CHANNEL);
				foreach (BaseUnit Channel in DeleteChannels)
				{
					//Entity까지 지우기 위해
					m_DataCenter.DeleteChannelWithEntity(Channel.Uuid);
				}

				return OnResponseEx(ReqObj);
			}

			//use data center
			if (((DataCenter)m_DataCenter).GetChannel(((BaseUnit)ReqObj.m_lstData[0]).Uuid) == null)
			{
				ReqObj.m_nResCode = RES_CODE.TARGET_NOT_EXIST;		//객체 없음
				return OnResponseEx(ReqObj);
			}

			if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_DELETE
				|| ReqObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_RECONNECT)
			{
				// DEVICE_DELETE and DEVICE_RECONNECT go through DEVICE_MAN. The caller is answered
				// later from Res_DeviceDisConnect.
				return Req_DeviceDisConnect(ReqObj);
			}

			//Delete Channels in advance
			List<BaseObj> DeleteChannels20 = ReqObj.m_lstData.FindAll(obj => obj.DataType == DATA_TYPE.HIGH_CHANNEL);
			// For the remaining subcommands, HIGH_CHANNEL items are deleted locally first. A
			// DEVICE_DISCONNECT with a new sequence id is then only notified, not sent to
			// DEVICE_MAN, and the caller is answered at once.
			foreach (BaseUnit Channel in DeleteChannels20)
			{
				//Entity까지 지우기 위해
				m_DataCenter.DeleteChannelWithEntity(Channel.Uuid);
			}

			RequestObj NewReqObj = new RequestObj(REQ_TYPE.DEVICE_DISCONNECT);
			NewReqObj.m_nSeqID = GetNextSeqID();
			NewReqObj.m_lstData = ReqObj.m_lstData;

			NotifyRequestWithoutOwner(NewReqObj, ReqObj.PeekLastManType(), MAN_TYPE.NONE);

			return OnResponseEx(ReqObj);
		}

		/// <summary>
		/// DEVICE_RECONNECT replies are handed to Res_DeviceConnect. All other replies are answered
		/// as is.
		/// </summary>
		private int Res_DeleteObject(RequestObj ResObj)
		{
			if (ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_RECONNECT)
			{
				return Res_DeviceConnect(ResObj);
			}

			return OnResponseEx(ResObj);
		}
	}
}
