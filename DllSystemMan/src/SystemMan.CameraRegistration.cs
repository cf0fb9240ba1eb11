/*
 * Handles camera registration events and device-connect responses for the system manager. Incoming
 * channels and entities are written into the m_DataCenter store, and the results are sent as
 * events to MAN_SM and MAN_CONSOLE and as follow-up requests to MAN_MMCENTER. Res_DeviceConnect
 * often runs twice per request. On the first pass (m_nParam 0) it checks and updates the data,
 * then sends the request back to MAN_SM with m_nParam set to 1. A response with a nonzero m_nParam
 * skips that work. After either pass it may ask for video details through RequestVideoInfo or
 * RequestAllVideoInfo.
 */
namespace DllSystemMan
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	using EVENT_TYPE = CommonLib.EVENT_TYPE;
	using SUB_EVENT_TYPE = CommonLib.SUB_EVENT_TYPE;
	using REQ_TYPE = CommonLib.REQ_TYPE;
	using RES_CODE = CommonLib.RES_CODE;
	using SUB_REQ_TYPE = CommonLib.SUB_REQ_TYPE;
	using MAN_TYPE = CommonLib.MAN_TYPE;
	using ENTITY_STATUS = CommonLib.ENTITY_STATUS;

	using BaseObj = CommonLib.BaseObj;
	using RequestObj = CommonLib.RequestObj;
	using EventObj = CommonLib.EventObj;
	using CommUtil = CommonLib.CommUtil;

	using Control = CommonLib.Control;
	using Entities = CommonLib.Channels.Entities;
	using Channels = CommonLib.Channels;
	using BaseUnit = CommonLib.BaseUnit;
	using BaseComponent = CommonLib.Channels.BaseComponent;
	using Camera = CommonLib.Channels.Camera;

	using DataCenterLib;

	using LogLib;

	public partial class SystemMan : CommonLib.IManager.BaseMan
	{
		/// <summary>
		/// Drops null entries and writes each channel or entity into the store. On a Discovery
		/// transfer it also tells the console, and it always forwards the event to MAN_SM,
		/// returning the result of that last call.
		/// </summary>
		private int Evt_RegisterCamera(EventObj EvtObj)
		{
			// The filtered list replaces the event's own list, so both events sent below carry the
			// list without nulls.
			EvtObj.m_lstData = EvtObj.m_lstData.FindAll(obj =>
			{
				return obj != null;
			});

			foreach (BaseObj Channel in EvtObj.m_lstData)
			{
				if (Channel.DataType == CommonLib.DATA_TYPE.DATA_TYPE_DEPENDENT_CHANNEL || Channel.DataType == CommonLib.DATA_TYPE.DATA_TYPE_INDEPENDENT_CHANNEL)
				{
					// The stored CreateTime is copied onto the incoming channel before the update,
					// so an update never changes the original creation time. The Uuid must already
					// be in the store, because unit is used without a null check.
					BaseUnit unit = m_DataCenter.GetChannel(Channel.Uuid);
					((BaseUnit)Channel).CreateTime = unit.CreateTime;
					m_DataCenter.UpdateChannel((BaseUnit)Channel);
				}
				else if (Channel.DataType == CommonLib.DATA_TYPE.DATA_TYPE_ENTITY)
				{
					m_DataCenter.UpdateEntity((Entities.BaseEntity)Channel);
				}
			}

			// Console에 보낼 Event
			if (EvtObj.m_nParam2 == (int)EDataTransType.Discovery)
			{
				// The console event shares the same list object as EvtObj rather than a copy.
				EventObj Evt = new EventObj(CommonLib.EVENT_TYPE.CHANNEL_INFO_UPDATED, CommonLib.SUB_EVENT_TYPE.CAMERA_DISCOVERY);
				Evt.m_lstData = EvtObj.m_lstData;
				OnEventEx(Evt, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_CONSOLE });
			}

			return OnEventEx(EvtObj, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_SM });
		}

		/// <summary>
		/// Dispatches on command. NVR_CTRLCMD covers DEVICE_CONNECT and, through the else branch,
		/// the verify case. The set-param, query and bulk-query commands share one branch. A common
		/// tail then handles success follow-ups, recording servers and DEVICE_ADD_COMPLETE. The
		/// early returns give back the RequestEx result. Otherwise the method returns nResult,
		/// which stays 0 unless an OnResponseEx call sets it.
		/// </summary>
		private int Res_DeviceConnect(RequestObj ResObj)
		{
			int nResult = 0;
			CommonLib.MAN_TYPE TargetMan = ResObj.PeekLastManType();
			if (ResObj.m_nCommand == REQ_TYPE.NVR_CTRLCMD
				)
			{
				if (ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_CONNECT)
				{
					if (ResObj.m_nResCode == RES_CODE.RES_SUCCESS)
					{
						// A zero m_nParam marks the first pass; the else branch further down
						// commits the data once the request comes back with m_nParam 1.
						if (ResObj.m_nParam == 0)
						{
							bool isAlreadyAddedDevice = false;
							// The first DEPENDENT_CHANNEL element is taken as the device itself.
							// Its MAC address is compared with each recorder already in the store.
							BaseComponent component = (BaseComponent)ResObj.m_lstData.Find(obj =>
							{
								return obj.DataType == CommonLib.DATA_TYPE.DATA_TYPE_DEPENDENT_CHANNEL;
							});

							if (component != null)
							{
								List<CommonLib.BaseUnit> lstRecord;

								lstRecord = m_DataCenter.GetAllRecorderList();

								// Recorder Server List에 이미 있는 Recorder Device라면 TRUE
								if (lstRecord != null)
								{
									foreach (CommonLib.BaseUnit channel in lstRecord)
									{
										// A plain string comparison of MAC addresses. Every entry
										// of the recorder list is cast to BaseComponent.
										if (component.NetInfo.m_strMacAddress == ((BaseComponent)channel).NetInfo.m_strMacAddress)
										{
											isAlreadyAddedDevice = true;
											break;
										}
									}
								}
							}
							else
							{
								LogManager.OutputDebugString(1, this, string.Format("[ERROR] [CMD({0}/{1}) SEQ({2})] ReqMan({3})) ResCode({4}) - NO COMPONENT OBJECT",
									ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.PeekLastManType(), ResObj.m_nResCode));
							}

							// Recorder Server List에 이미 있는 Recorder Device 라면 DEVICE_ALREADY_ADDED 에러 발생하고
							// 기존에 연결되어있던 Recorder Server들 연결 상태 받아옴(RequestRecorderServerList)
							if (isAlreadyAddedDevice || component == null)
							{
								// A duplicate device and a missing component both end here. The
								// failure response goes out first, then a SYSTEM_DB_BUILD request
								// with the same data goes to MAN_MMCENTER, and that request's
								// result is returned. No channels are added to the store.
								if (isAlreadyAddedDevice == true)
								{
									ResObj.m_nResCode = RES_CODE.RES_DEVICE_ALREADY_ADDED;
								}
								else
								{
									ResObj.m_nResCode = RES_CODE.RES_INVALID_OBJECT;
								}

								LogManager.OutputDebugString(1, this, string.Format("[ERROR] [CMD({0}/{1}) SEQ({2})] ReqMan({3})) ResCode({4})",
									ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.PeekLastManType(), ResObj.m_nResCode));

								// Console Client 에게 실패 했음을 알림 - 디바이스 추가를 실패하였습니다 / 이미 존재합니다.
								OnResponseEx(ResObj);

								// DB 제거
								RequestObj DeleteDataObj = new RequestObj(REQ_TYPE.NVR_SYSTEMCTRLCMD, SUB_REQ_TYPE.SYSTEM_DB_BUILD);
								DeleteDataObj.m_nSeqID = base.GetNextSeqID();
								DeleteDataObj.m_lstData = ResObj.m_lstData;
								return RequestEx(ref DeleteDataObj, MAN_TYPE.MAN_MMCENTER);
							}

							// 디바이스 생성될 때 Recorder Device Default VideoProfile set
							foreach (BaseUnit channel in ResObj.m_lstData.FindAll(obj => { return (obj.DataType == CommonLib.DATA_TYPE.DATA_TYPE_INDEPENDENT_CHANNEL && ((BaseUnit)obj).ChannelType == CommonLib.Channels.CHANNEL_BASE_TYPE.CAM_EX); }))
							{
								// GetType is compared exactly, so only objects whose runtime type
								// is CameraEx itself get a default profile. The Result flag is
								// ignored on this path.
								if (channel.GetType() == typeof(CameraEx))
								{
									CameraEx camera = (CameraEx)channel;
									bool Result;
									SetDefaultVideoProfile(ref camera, out Result);
								}
							}

							// Sends the request back to MAN_SM. A response carrying a nonzero
							// m_nParam takes the else branch below, which adds the data to the
							// store and answers the requester.
							ResObj.m_nParam = 1;
							return RequestEx(ref ResObj, MAN_TYPE.MAN_SM);
						}
						else
						{
							List<BaseUnit> lstChannel = new List<BaseUnit>();
							List<Entities.BaseEntity> lstEntity = new List<Entities.BaseEntity>();
							
							// Elements are split by DataType, and any other type is ignored.
							// Channels are added before entities.
							foreach (BaseObj element in ResObj.m_lstData)
							{
								if (element.DataType == CommonLib.DATA_TYPE.DATA_TYPE_DEPENDENT_CHANNEL || element.DataType == CommonLib.DATA_TYPE.DATA_TYPE_INDEPENDENT_CHANNEL)
								{
									lstChannel.Add((BaseUnit)element);
								}
								else if (element.DataType == CommonLib.DATA_TYPE.DATA_TYPE_ENTITY)
								{
									lstEntity.Add((Entities.BaseEntity)element);
								}
							}

							m_DataCenter.AddChannels(ref lstChannel);
							m_DataCenter.AddEntities(ref lstEntity);
							nResult = OnResponseEx(ResObj);
						}
					}
					else
					{
						// On a failed connect, the device and its sub-channels are removed using
						// the first element's Uuid. When that Uuid is empty, DeleteChannel is
						// called with Guid.Empty instead.
						if (((BaseUnit)ResObj.m_lstData[0]).Uuid != Guid.Empty)
						{
							m_DataCenter.DeleteChannelWithSubChannels(((BaseUnit)ResObj.m_lstData[0]).Uuid);
						}
						else
						{
							m_DataCenter.DeleteChannel(Guid.Empty);
						}
						
						// DB 제거
						RequestObj DeleteDataObj = new RequestObj(REQ_TYPE.NVR_SYSTEMCTRLCMD, SUB_REQ_TYPE.SYSTEM_DB_BUILD);
						DeleteDataObj.m_nSeqID = base.GetNextSeqID();
						DeleteDataObj.m_lstData = ResObj.m_lstData;
						RequestEx(ref DeleteDataObj, MAN_TYPE.MAN_MMCENTER);

						// Unlike the duplicate-device path, the result of the SYSTEM_DB_BUILD
						// request is discarded here; the method returns the OnResponseEx result
						// instead.
						nResult = OnResponseEx(ResObj);
					}
				}
				else //DEVICE_REQUEST_VERIFY
				{
					// Verify path. EvtObj collects elements whose values changed, for MAN_SM.
					// ConsoleEvtObj collects elements whose status changed, for MAN_CONSOLE. One
					// element may go into both.
					EventObj EvtObj = new EventObj(EVENT_TYPE.CHANNEL_INFO_UPDATED);
					EventObj ConsoleEvtObj = new EventObj(EVENT_TYPE.CHANNEL_INFO_UPDATED);

					/// 모든 장치를 조회하면서 Channel Value가 Updated 되었다면 Event 전송 
					BaseComponent component = (BaseComponent)ResObj.m_lstData.Find(obj => { return obj.DataType == CommonLib.DATA_TYPE.DATA_TYPE_DEPENDENT_CHANNEL; });
					List<BaseUnit> lstUpdatedChannels = new List<BaseUnit>();
					// With no DEPENDENT_CHANNEL element, both events keep their default m_Uuid.
					if (component != null)
					{
						EvtObj.m_Uuid = component.Uuid;
						ConsoleEvtObj.m_Uuid = component.Uuid;
					}

					foreach (BaseObj element in ResObj.m_lstData)
					{
						bool IsChannelUpdated = false;
						bool IsConsoleChannelUpdated = false;

						if (element.DataType == CommonLib.DATA_TYPE.DATA_TYPE_INDEPENDENT_CHANNEL || element.DataType == CommonLib.DATA_TYPE.DATA_TYPE_DEPENDENT_CHANNEL)
						{
							BaseUnit oldChannel = (BaseUnit)m_DataCenter.GetChannel(((BaseUnit)element).Uuid);
							// A channel not in the store is skipped entirely, so it never reaches
							// either event.
							if (oldChannel == null)
							{
								continue;
							}

							BaseUnit newChannel = (BaseUnit)element;

							//DB에 갱신할 ChannelList 생성 및 불필요한 element 데이터 초기화
							m_DataCenter.CopyChannelWithoutClientData(oldChannel, newChannel);

							/// Device Add시에는, 전체 검색이 이루어 지지 않기 때문에 CameraEx Channel의 확장성을 고려하여 임시저장한 XML Data로 Channel 구성
							if (newChannel.ChannelType == CommonLib.Channels.CHANNEL_BASE_TYPE.CAM_EX)
							{
								CameraEx camera = (CameraEx)newChannel;

								// A default profile is applied only on a successful response. If
								// it reports a change, the element goes to MAN_SM even when
								// UpdateChannel below reports no value change.
								if (ResObj.m_nResCode == RES_CODE.RES_SUCCESS)
								{
									bool Result = false;
									SetDefaultVideoProfile(ref camera, out Result);

									if (Result)
									{
										IsChannelUpdated = true;
									}
								}
								
							}
							
							bool bValueChanged;
							bool bStatusChanged;

							// bValueChanged routes the element to the MAN_SM event and
							// bStatusChanged to the console event.
							m_DataCenter.UpdateChannel(element as BaseUnit, out bValueChanged, out bStatusChanged);

							if (bValueChanged)
							{
								IsChannelUpdated = true;
							}

							if (bStatusChanged)
							{
								IsConsoleChannelUpdated = true;
							}
						}
						else if (element.DataType == CommonLib.DATA_TYPE.DATA_TYPE_ENTITY)
						{
							// As with channels, an entity that is not in the store is skipped.
							if (m_DataCenter.GetEntity(((Entities.BaseEntity)element).Uuid) == null)
							{
								continue;
							}

							bool bValueChanged;
							bool bStatusChanged;
							m_DataCenter.UpdateEntity(element as CommonLib.Channels.Entities.BaseEntity, out bValueChanged, out bStatusChanged);

							if (bValueChanged)
							{
								IsChannelUpdated = true;
							}

							if (bStatusChanged)
							{
								IsConsoleChannelUpdated = true;
							}
						}
						
						if (IsChannelUpdated)
						{
							EvtObj.m_lstData.Add(element);
						}
						
						if (IsConsoleChannelUpdated)
						{
							ConsoleEvtObj.m_lstData.Add(element);
						}
					}

					// The response always goes out before any event. The events below are sent
					// only when the response code is success.
					nResult = OnResponseEx(ResObj);

					if (ResObj.m_nResCode == RES_CODE.RES_SUCCESS)
					{
						// A CHANNEL_CONNECTED event holding every element, with m_Uuid taken from
						// the first. It is sent both through NotifyEventWithoutOwner and directly
						// to MAN_SM.
						EventObj EventUdateStatus = new EventObj(EVENT_TYPE.CHANNEL_CONNECTED);
						if (ResObj.m_lstData.Count > 0)
						{
							EventUdateStatus.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
							for (int Pos = 0; Pos < ResObj.m_lstData.Count; Pos++)
							{
								EventUdateStatus.m_lstData.Add(ResObj.m_lstData[Pos]);
							}

							NotifyEventWithoutOwner(EventUdateStatus, CommonLib.MAN_TYPE.MAN_SM, CommonLib.MAN_TYPE.MAN_UNDEFINED);
							OnEventEx(EventUdateStatus, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_SM });
						}

						// Update된 Channel 정보가 있는 경우 SM으로 전송
						if (EvtObj.m_lstData.Count > 0)
						{
							LogManager.OutputDebugString(1, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_SEQ({2})] : DATA COUNT({3})) => SM_MAN", EvtObj.m_nCommand, EvtObj.m_nSubCommand, ResObj.m_nSeqID, EvtObj.m_lstData.Count));
							OnEventEx(EvtObj, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_SM });
						}

						// Update된 Channel 정보가 있는 경우 TARGET에게 전송
						if (ConsoleEvtObj.m_lstData.Count > 0)
						{
							LogManager.OutputDebugString(1, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_SEQ({2})] : DATA COUNT({3})) => CONSOLE_MAN", ConsoleEvtObj.m_nCommand, ConsoleEvtObj.m_nSubCommand, ResObj.m_nSeqID, ConsoleEvtObj.m_lstData.Count));
							OnEventEx(ConsoleEvtObj, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_CONSOLE });
						}
					}
				}
			}
			else if ((ResObj.m_nCommand == REQ_TYPE.NVR_REQ_SET_PARAM && ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_CONNECT)
				 || ResObj.m_nCommand == REQ_TYPE.NVR_REQ_QUERY || ResObj.m_nCommand == REQ_TYPE.NVR_REQ_BULK_QUERY 
				 || (ResObj.m_nCommand == REQ_TYPE.NVR_REQ_SET_PARAM && ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_INFO_UPDATE_ELE))
			{
				if (ResObj.m_nParam == 0)
				{
					bool bChanged = false;
					bool bStatusChanged = false;

					EventObj EvtObj = new EventObj(EVENT_TYPE.CHANNEL_INFO_UPDATED);
					EventObj ConsoleEvtObj = new EventObj(EVENT_TYPE.CHANNEL_INFO_UPDATED);

					// m_Uuid comes from the first element, which is cast to BaseUnit, so that
					// element must be a channel.
					if (ResObj.m_lstData.Count > 0)
					{
						EvtObj.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
						ConsoleEvtObj.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
					}

					foreach (BaseObj Channel in ResObj.m_lstData)
					{
						// Only bChanged is reset for each element. bStatusChanged is declared
						// before the loop and never cleared, so once any element sets it, every
						// later element that reaches the end of the loop is also added to
						// ConsoleEvtObj.
						bChanged = false;
						if (Channel.DataType == CommonLib.DATA_TYPE.DATA_TYPE_DEPENDENT_CHANNEL)
						{
							BaseUnit oldChannel = (BaseUnit)m_DataCenter.GetChannel(((BaseUnit)Channel).Uuid);
							if (oldChannel == null)
							{
								continue;
							}
							
							// The stored status is compared with the incoming one. ONLINE raises
							// CHANNEL_CONNECTED and OFFLINE raises CHANNEL_DISCONNECTED, while
							// other statuses raise no event. Both events carry the whole list and
							// the first element's Uuid, not this channel's own.
							if (oldChannel.Status != ((BaseUnit)Channel).Status)
							{
								// ON LINE event
								if (((BaseUnit)Channel).Status == CommonLib.ENTITY_STATUS.ENTITY_STATUS_ONLINE)
								{
									// Device Connection Request
									EventObj ConnEvtObj = new EventObj(CommonLib.EVENT_TYPE.CHANNEL_CONNECTED, CommonLib.SUB_EVENT_TYPE.TP_DEVICE);
									ConnEvtObj.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
									ConnEvtObj.m_lstData = ResObj.m_lstData;
									OnEventEx(ConnEvtObj, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_SM });
								}
								// OFF LINE event
								else if (((BaseUnit)Channel).Status == CommonLib.ENTITY_STATUS.ENTITY_STATUS_OFFLINE)
								{
									// Device Disconnection Request
									EventObj DisconEvtObj = new EventObj(CommonLib.EVENT_TYPE.CHANNEL_DISCONNECTED, CommonLib.SUB_EVENT_TYPE.TP_DEVICE);
									DisconEvtObj.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
									DisconEvtObj.m_lstData = ResObj.m_lstData;
									OnEventEx(DisconEvtObj, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_SM });
								}
							}

							// For DEVICE_INFO_UPDATE_ELE, the MAC address and the OID temp
							// parameter are written onto the stored channel before
							// CopyChannelWithoutClientData runs.
							if (ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_INFO_UPDATE_ELE)
							{
								if (Channel.DataType == CommonLib.DATA_TYPE.DATA_TYPE_DEPENDENT_CHANNEL)
								{
									((BaseComponent)oldChannel).NetInfo.m_strMacAddress = ((BaseComponent)Channel).NetInfo.m_strMacAddress;
								}
								oldChannel.m_lstTempParam[DataCenterLib.TEMP_PARAM_KEY.OID] = ((BaseUnit)Channel).m_lstTempParam[DataCenterLib.TEMP_PARAM_KEY.OID];
							}

							m_DataCenter.CopyChannelWithoutClientData(oldChannel, (BaseUnit)Channel);

							bool bValueChanged, bAuthChanged;
							// Here the second out flag is named bAuthChanged, and it feeds
							// bStatusChanged.
							m_DataCenter.UpdateChannel((BaseUnit)Channel, out bValueChanged, out bAuthChanged);
							if (bValueChanged)
							{
								bChanged = true;
							}
							if (bAuthChanged)
							{
								bStatusChanged = true; 
							}
						}
						else if (Channel.DataType == CommonLib.DATA_TYPE.DATA_TYPE_INDEPENDENT_CHANNEL)
						{
							// As in the dependent branch, an element whose Uuid is not in the
							// store is skipped.
							BaseUnit oldChannel = (BaseUnit)m_DataCenter.GetChannel(((BaseUnit)Channel).Uuid);
							if (oldChannel == null)
							{
								continue;
							}

							m_DataCenter.CopyChannelWithoutClientData(oldChannel, (BaseUnit)Channel);

							if (Channel.DataType == CommonLib.DATA_TYPE.DATA_TYPE_INDEPENDENT_CHANNEL)
							{
								if (((BaseUnit)Channel).ChannelType == CommonLib.Channels.CHANNEL_BASE_TYPE.CAM_EX)
								{
									CameraEx camera = (CameraEx)Channel;

									if (ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_INFO_UPDATE_ELE)
									{
										((Camera)oldChannel).NetInfo.m_strMacAddress = ((Camera)camera).NetInfo.m_strMacAddress;
										oldChannel.m_lstTempParam[DataCenterLib.TEMP_PARAM_KEY.OID] = ((BaseUnit)Channel).m_lstTempParam[DataCenterLib.TEMP_PARAM_KEY.OID];
									}

									// 모델명에 대한 XML 정보를 읽어들이지 않을 때
									if ((((BaseUnit)camera).Capability & CommonLib.CommConsts.DEVICE_CAPABILITY_EXTRACTED_FROM_XML) != CommonLib.CommConsts.DEVICE_CAPABILITY_EXTRACTED_FROM_XML)
									{
										SetDefaultVideoProfile(ref camera, out bChanged);
									}
								}

								// When both flags are already set, the plain UpdateChannel
								// overload is used. Otherwise the flagged overload may still raise
								// either flag.
								if (bChanged && bStatusChanged)
								{
									m_DataCenter.UpdateChannel((BaseUnit)Channel);
								}
								else
								{
									bool bValueChanged, bAuthChanged;
									m_DataCenter.UpdateChannel((BaseUnit)Channel, out bValueChanged, out bAuthChanged);
									if (bValueChanged)
									{
										bChanged = true;
									}
									if (bAuthChanged)
									{
										bStatusChanged = true;
									}
								}
							}
						}
						else if (Channel.DataType == CommonLib.DATA_TYPE.DATA_TYPE_ENTITY)
						{
							bool bValueChanged, bAuthChanged;
							// Unlike the channel branches, entities are updated without first
							// checking that they exist in the store.
							m_DataCenter.UpdateEntity((Entities.BaseEntity)Channel, out bValueChanged, out bAuthChanged);
							if (bValueChanged)
							{
								bChanged = true;
							}
							if (bAuthChanged)
							{
								bStatusChanged = true;
							}
						}

						if (bChanged)
						{
							EvtObj.m_lstData.Add(Channel);
						}
						if (bStatusChanged)
						{
							ConsoleEvtObj.m_lstData.Add(Channel);
						}
					}

					// Update된 Channel 정보가 있는 경우 Request를 보낸 MAN에게 전송
					if (EvtObj.m_lstData.Count > 0)
					{
						LogManager.OutputDebugString(1, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_SEQ({2})] : DATA COUNT({3})) => SM_MAN", EvtObj.m_nCommand, EvtObj.m_nSubCommand, ResObj.m_nSeqID, EvtObj.m_lstData.Count));
						OnEventEx(EvtObj, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_SM });
					}

					// Update된 Channel 정보가 있는 경우 Request를 보낸 MAN에게 전송
					if (ConsoleEvtObj.m_lstData.Count > 0)
					{
						LogManager.OutputDebugString(1, this, string.Format("[SEND EVENT] [CMD({0}/{1}), P_SEQ({2})] : DATA COUNT({3})) => CONSOLE_MAN", ConsoleEvtObj.m_nCommand, ConsoleEvtObj.m_nSubCommand, ResObj.m_nSeqID, ConsoleEvtObj.m_lstData.Count));
						OnEventEx(ConsoleEvtObj, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_CONSOLE });
					}

					// Every command except a plain bulk query goes back to MAN_SM with m_nParam 1,
					// and so does a bulk query with DEVICE_INFO_UPDATE_ELE. That return skips all
					// the tail steps below, including the response.
					if (ResObj.m_nCommand != REQ_TYPE.NVR_REQ_BULK_QUERY || ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_INFO_UPDATE_ELE)
					{
						ResObj.m_nParam = 1;
						return RequestEx(ref ResObj, MAN_TYPE.MAN_SM);
					}
				}

				// Reached by a plain bulk query on the first pass, or by any of these commands
				// when m_nParam is nonzero.
				nResult = OnResponseEx(ResObj);
			

				// Device Connection Request 인 경우 Client에게 Connection이 완료되었음을 알림
				if (ResObj.m_nResCode == RES_CODE.RES_SUCCESS && ResObj.m_nCommand == REQ_TYPE.NVR_REQ_BULK_QUERY)
				{
					// After a successful bulk query, MAN_SM gets a disconnect event and then, 300
					// ms later, a connect event, both with the full list. The sleep blocks the
					// calling thread.
					EventObj EvtObj = new EventObj(EVENT_TYPE.CHANNEL_DISCONNECTED, CommonLib.SUB_EVENT_TYPE.TP_DEVICE);
					EvtObj.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
					EvtObj.m_lstData = ResObj.m_lstData;
					OnEventEx(EvtObj, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_SM });

					System.Threading.Thread.Sleep(300);

					EventObj EvtOnlineObj = new EventObj(EVENT_TYPE.CHANNEL_CONNECTED, CommonLib.SUB_EVENT_TYPE.TP_DEVICE);
					EvtOnlineObj.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
					EvtOnlineObj.m_lstData = ResObj.m_lstData;
					OnEventEx(EvtOnlineObj, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_SM });
				}

				// Runs for any code except RES_FAIL. A bulk query first broadcasts a disconnect,
				// with the session id in m_nParam, and marks the media as
				// CHANNEL_CONNECTION_FAILED. For example, a successful bulk query gives:
				// disconnect broadcast, media failed, connected broadcast, media online. Any other
				// non-success code leads to CHANNEL_DISCONNECTED and CONNECTION_FAILED.
				if (ResObj.m_nResCode != RES_CODE.RES_FAIL)
				{
					if (ResObj.m_nCommand == REQ_TYPE.NVR_REQ_BULK_QUERY)
					{
						// Device Disconnection Request
						EventObj DisconEvtObj = new EventObj(CommonLib.EVENT_TYPE.CHANNEL_DISCONNECTED, CommonLib.SUB_EVENT_TYPE.TP_DEVICE);
						DisconEvtObj.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
						DisconEvtObj.m_lstData = ResObj.m_lstData;
						DisconEvtObj.m_nParam = (int)ResObj.m_nSessID;

						NotifyEventWithoutOwner(DisconEvtObj, CommonLib.MAN_TYPE.MAN_SM
							, CommonLib.MAN_TYPE.MAN_UNDEFINED);

						//Server 연결 상태 확인
						m_MedProvider.ChangeMediaStatus(ResObj.m_lstData, CommonLib.EVENT_TYPE.CHANNEL_CONNECTION_FAILED);
					}

					EventObj EvtObj = new EventObj(ResObj.m_nResCode == RES_CODE.RES_SUCCESS ? CommonLib.EVENT_TYPE.CHANNEL_CONNECTED : CommonLib.EVENT_TYPE.CHANNEL_DISCONNECTED, CommonLib.SUB_EVENT_TYPE.TP_DEVICE);
					EvtObj.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
					EvtObj.m_lstData = ResObj.m_lstData;
					EvtObj.m_nParam = (int)ResObj.m_nSessID;
					NotifyEventWithoutOwner(EvtObj, CommonLib.MAN_TYPE.MAN_SM
						, CommonLib.MAN_TYPE.MAN_UNDEFINED);

					//Server 연결 상태 확인
					m_MedProvider.ChangeMediaStatus(ResObj.m_lstData, ResObj.m_nResCode == RES_CODE.RES_SUCCESS ? CommonLib.EVENT_TYPE.CHANNEL_ONLINE : CommonLib.EVENT_TYPE.CHANNEL_CONNECTION_FAILED);
				}
			}
			
			// Shared tail for every path that did not return early, including commands that
			// matched neither branch. After a 5 ms pause on success, an NVR_CTRLCMD_MM request
			// carrying the first element goes to MAN_MMCENTER.
			if (ResObj.m_nResCode == RES_CODE.RES_SUCCESS)
			{
				System.Threading.Thread.Sleep(5);
				RequestObj Control = new RequestObj(REQ_TYPE.NVR_CTRLCMD_MM);
				Control.m_lstData.Add(ResObj.m_lstData[0]);
				RequestEx(ref Control, MAN_TYPE.MAN_MMCENTER);

				// Request Recording Server's Video Info
				if (IsRecordingServer(((BaseUnit)ResObj.m_lstData[0]))
					&& (((BaseUnit)ResObj.m_lstData[0]).Capability & CommonLib.CommConsts.DEVICE_CAPABILITY_SUPPORT_IP_DEVICE_INFO_CAPBILITY) == CommonLib.CommConsts.DEVICE_CAPABILITY_SUPPORT_IP_DEVICE_INFO_CAPBILITY)
				{
					RequestAllVideoInfo(((BaseObj)ResObj.m_lstData[0]).Uuid);
				}
				else
				{
					// Refresh Camera Media Caps
					foreach (BaseUnit channel in ResObj.m_lstData.FindAll(obj => { return (obj.DataType == CommonLib.DATA_TYPE.DATA_TYPE_INDEPENDENT_CHANNEL && ((BaseUnit)obj).ChannelType == CommonLib.Channels.CHANNEL_BASE_TYPE.CAM_EX); }))
					{
						List<CommonLib.Control.VideoProfileInfo> VProfiles = ((CameraEx)channel).GetAllVideoProfileInfos();
						if (VProfiles != null)
						{
							foreach (CommonLib.Control.VideoProfileInfo info in VProfiles)
							{
								RequestVideoInfo(info.m_nCamUuid, info);
							}
						}
					}
				}
			}

			// Needs at least one element, and for recording servers that element must be a
			// BaseComponent. On success, the event discard duration is sent only when a management
			// server exists; the schedule request and the license update always run. On failure,
			// only the license update runs, with false.
			if (IsRecordingServer(((BaseUnit)ResObj.m_lstData[0])))
			{
				// 사용자 수 조회
				if(ResObj.m_nResCode == RES_CODE.RES_SUCCESS)
				{
					Channels.ManagementServer ManSvr = m_DataCenter.GetManagementServer();
					
					if (ManSvr != null)
					{
						Req_UpdateMediaServerEventDiscardDuration(((Channels.BaseComponent)ResObj.m_lstData[0]).Uuid, (uint)ManSvr.m_nEventDiscardDuration);
					}
					
					Req_GetMediaServerSchedule(((Channels.BaseComponent)ResObj.m_lstData[0]).Uuid);

					UpdateDeviceLicense((Channels.BaseComponent)ResObj.m_lstData[0], true);
				}
				else
				{
					UpdateDeviceLicense((Channels.BaseComponent)ResObj.m_lstData[0], false);
				}
			}

			// Device Add 까지 모두 완료됨
			if (ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE_ADD_COMPLETE)
			{
				// Once a device add is complete, the console gets an info-updated event with the
				// full list. MAN_SM gets a DEVICE_ADD_COMPLETE request carrying only the first
				// element.
				EventObj ConsoleEvent = new EventObj(EVENT_TYPE.CHANNEL_INFO_UPDATED, CommonLib.SUB_EVENT_TYPE.TP_DEVICE);
				ConsoleEvent.m_Uuid = ((BaseUnit)ResObj.m_lstData[0]).Uuid;
				ConsoleEvent.m_lstData = ResObj.m_lstData;
				OnEventEx(ConsoleEvent, new List<CommonLib.MAN_TYPE>() { CommonLib.MAN_TYPE.MAN_CONSOLE });

				RequestObj AddCompleteObj = new RequestObj(REQ_TYPE.NVR_CTRLCMD, SUB_REQ_TYPE.DEVICE_ADD_COMPLETE);
				AddCompleteObj.m_lstData.Add(ResObj.m_lstData[0]);
				RequestEx(ref AddCompleteObj, MAN_TYPE.MAN_SM);
			}

			return nResult;
		}

		// Recorder Channel에서 Video에 관한 정보인 m_VideoGetInfo 를 변경
		// 카메라 drop, 드라이버 연결, 미디어 프로파일 변경
		private void RequestVideoInfo(Guid camChannelUuid, Control.VideoProfileInfo videoProfileInfo)
		{
			// The type is compared exactly, so any subclass of VideoProfileInfo is ignored.
			if (videoProfileInfo.GetType() != typeof(Control.VideoProfileInfo))
			{
				return;
			}

			CameraEx camera = (CameraEx)m_DataCenter.GetChannel(camChannelUuid);
			// Only cameras found in the store whose status has the online filter bit set get a
			// request.
			if (camera != null && (camera.Status & CommonLib.CommConsts.ENTITY_FILTER_STATUS_ONLINE) == CommonLib.CommConsts.ENTITY_FILTER_STATUS_ONLINE)
			{
				RequestObj requestVideoInfo = new RequestObj(REQ_TYPE.NVR_REQ_GET_PARAM, SUB_REQ_TYPE.DEVICE_GET_VIDEO_INFO);
				Control.VideoInfo videoInfoData = new Control.VideoInfo();
				videoInfoData.Uuid = camera.Uuid;
				videoInfoData.m_nProfile = videoProfileInfo.m_nProfile;

				requestVideoInfo.m_nSeqID = CommUtil.GetNextSeqID();
				requestVideoInfo.m_lstData.Add(videoInfoData);
				
				//Profile별로 Encoding 값을 받아와야 하는 모델의 경우
				if ((videoProfileInfo.Capability & CommonLib.CommConsts.DEVICE_CAPABILITY_DEVICE_INFO_RESOLUTION_LMIT) != CommonLib.CommConsts.DEVICE_CAPABILITY_DEVICE_INFO_RESOLUTION_LMIT)
				{
					// maybe get video info by each video profile
					if ((camera.Capability & CommonLib.CommConsts.DEVICE_CAPABILITY_VIDEO_PROFILE) == CommonLib.CommConsts.DEVICE_CAPABILITY_VIDEO_PROFILE
						|| (camera.Capability & CommonLib.CommConsts.DEVICE_CAPABILITY_VIDEO_ADVANCEDPROFILE) == CommonLib.CommConsts.DEVICE_CAPABILITY_VIDEO_ADVANCEDPROFILE
						|| (camera.Capability & CommonLib.CommConsts.DEVICE_CAPABILITY_VIDEO_MULTICAST) == CommonLib.CommConsts.DEVICE_CAPABILITY_VIDEO_MULTICAST)
					{
						RequestEx(ref requestVideoInfo, MAN_TYPE.MAN_MMCENTER);
					}
				}
				// 명확히 카메라의 설정을 알 수 있는 모델은 바로 Res_GetObject호출하여 video info set
				else
				{
					videoInfoData.m_nProfile = videoProfileInfo.m_nProfile;
					videoInfoData.m_lstCodecInfo = videoProfileInfo.m_VideoGetInfo.m_lstCodecInfo;
					videoInfoData.m_nCodecCount = videoProfileInfo.m_VideoGetInfo.m_nCodecCount;
					videoInfoData.m_nCurrentCodecID = videoProfileInfo.m_VideoGetInfo.m_nCurrentCodecID;
					Res_GetObject(requestVideoInfo);
				}
			}
		}

		/// <summary>
		/// Returns early if the Uuid is not in the store, if the capability has the XML-extracted
		/// flag, or if it lacks IP-device info support. The stored unit's capability is checked
		/// again here even though the caller checked the response copy.
		/// </summary>
		private void RequestAllVideoInfo(Guid uuid)
		{
			BaseUnit BaseUnit = m_DataCenter.GetChannel(uuid);
			
			if (BaseUnit == null)
			{
				return;
			}
			
			if ((BaseUnit.Capability & CommonLib.CommConsts.DEVICE_CAPABILITY_EXTRACTED_FROM_XML) == CommonLib.CommConsts.DEVICE_CAPABILITY_EXTRACTED_FROM_XML)
			{
				return;
			}
			
			if ((BaseUnit.Capability & CommonLib.CommConsts.DEVICE_CAPABILITY_SUPPORT_IP_DEVICE_INFO_CAPBILITY) != CommonLib.CommConsts.DEVICE_CAPABILITY_SUPPORT_IP_DEVICE_INFO_CAPBILITY)
			{
				return;
			}

			// Thanks to the && short-circuit, the cast to Recorder only happens for RECORDER
			// channels. Only CAM_EX channels and RTSP recorders get a DEVICE_GET_ALL_VIDEOPROFILE
			// request.
			if (BaseUnit.ChannelType == CommonLib.Channels.CHANNEL_BASE_TYPE.CAM_EX || (BaseUnit.ChannelType == CommonLib.Channels.CHANNEL_BASE_TYPE.RECORDER && ((CommonLib.Channels.Recorder)BaseUnit).RecorderType == CommonLib.RECORDER_TYPE.SVR_RTSP))
			{
				RequestObj Request = new RequestObj(REQ_TYPE.NVR_REQ_GET_PARAM, SUB_REQ_TYPE.DEVICE_GET_ALL_VIDEOPROFILE);
				Request.m_nSeqID = CommUtil.GetNextSeqID();
				Request.m_lstData.Add(BaseUnit);
				RequestEx(ref Request, MAN_TYPE.MAN_MMCENTER);
			}
		}
	}
}
