/*
 * Handles service start and stop, login and logout, heartbeats and device connection requests for
 * the system manager, and writes one "[RES2]" debug line per response. Each Req_ handler either
 * answers at once with OnResponse or OnResponseEx, or updates m_DataCenter and forwards the
 * request with RequestEx, mostly to REQ_MAN_DASHER. ConnectDevices and DisConnectDevices build one
 * request per device from the channel tree in m_DataCenter. m_nStatus is shared by the login and
 * logout handlers, so a second login is refused until a logout has run. Res_RegisterCamera handles
 * a registration response in two passes, told apart by m_nParam being 0 or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Management;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using DataCenterLib;
using LogLib;

namespace DllSystemMan
{
    /// <summary>
    /// 시스템 매니져
    /// </summary>
    public partial class SystemMan : BaseMan
    {
        /// <summary>
        /// Builds one debug line whose fields depend on the command and, for some commands, the
        /// subcommand, and only reads the response. Most cases cast m_lstData[0] with "as" to the
        /// payload type they expect, such as MediaReq, MediaCtrl or SearchTime, so the response
        /// must carry that object first.
        /// </summary>
        private void DisplayResponseLog(RequestObj ResObj)
        {
            // The most recent manager on the request is read once here and logged as ReqMan by
            // several cases; the other cases call PeekLastManType again inline, which gives the
            // same value.
            MAN_TYPE nReqType = ResObj.PeekLastManType();

             REQ_TYPE nReqCommand = ResObj.m_nCommand;

             switch (nReqCommand)
             {
                 case REQ_TYPE.MODIFY:
                     // Only the STREAMING subcommand adds the UUID of the first data item; other
                     // MODIFY subcommands log the header and result code alone.
                     if (ResObj.m_nSubCommand == SUB_REQ_TYPE.STREAMING)
                     {
                         LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4}) RES({5})] : UUID({6}))",
                           ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.PeekLastManType(),
                           ResObj.m_nResCode, (ResObj.m_lstData[0] as BaseUnit).Uuid));
                    }
                    else
                    {
                        LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4}) RES({5})] )",
                                                   ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.PeekLastManType(),
                                                   ResObj.m_nResCode));
                    }
                    break;

                case REQ_TYPE.CONNECT:
                case REQ_TYPE.DISCONNECT:
                    // CONNECT and DISCONNECT log nothing when the data list is empty, and this
                    // format leaves out the session ID.
                    if (ResObj.m_lstData.Count > 0) LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),ReqMan({3})] : UUID({4}),RES({5}))",
                                               ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, nReqType, (ResObj.m_lstData[0] as BaseUnit).Uuid, ResObj.m_nResCode));
                    break;

                 case REQ_TYPE.STREAM:
                 case REQ_TYPE.DOWNLOAD:
                     // STREAM and DOWNLOAD both expect a MediaReq as the first data item.
                     MediaReq oMediaReq = ResObj.m_lstData[0] as MediaReq;

                     // Forensic streams log the current time but no start time.
                     if (oMediaReq.m_nStreamType == STREAM_TYPE.FORENSIC)
                     {
                         LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                                    ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.PeekLastManType()) +
                                                    string.Format(" : MID({0}/{1}),UUID({2}),VID({3}),TYPE({4}),RES({5}),TIME({6})",
                                                    oMediaReq.m_nMediaID, oMediaReq.m_nAgentMID, oMediaReq.Uuid, oMediaReq.m_nProfile, oMediaReq.m_nStreamType, ResObj.m_nResCode,
                                                    DateTime.Now));

                     }
                     else
                     {
                         // For a non-forensic stream the first time range's start is logged;
                         // DOWNLOAD goes to the shorter format further down.
                         if (ResObj.m_nCommand == REQ_TYPE.STREAM)
                         {
                             // When m_lstTime is empty the literal text "NULL" is logged in place
                             // of a start time, so an empty time list never reaches the index.
                             if (oMediaReq.m_lstTime.Count > 0)
                             {
                                 LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                             ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.PeekLastManType()) +
                                             string.Format(" : MID({0}/{1}),UUID({2}),VID({3}),TYPE({4}),START({5}),RES({6}),TIME({7})",
                                             oMediaReq.m_nMediaID, oMediaReq.m_nAgentMID, oMediaReq.Uuid, oMediaReq.m_nProfile, oMediaReq.m_nStreamType, oMediaReq.m_lstTime[0].m_tStart, ResObj.m_nResCode,
                                             DateTime.Now));
                             }
                             else
                             {
                                 LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                             ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.PeekLastManType()) +
                                             string.Format(" : MID({0}/{1}),UUID({2}),VID({3}),TYPE({4}),START({5}),RES({6}),TIME({7})",
                                             oMediaReq.m_nMediaID, oMediaReq.m_nAgentMID, oMediaReq.Uuid, oMediaReq.m_nProfile, oMediaReq.m_nStreamType, "NULL", ResObj.m_nResCode,
                                             DateTime.Now));
                             }
                         }
                         else
                         {
                             // Non-forensic downloads log neither a start time nor the current
                             // time.
                             LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                             ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.PeekLastManType()) +
                             string.Format(" : MID({0}/{1}),UUID({2}),VID({3}),TYPE({4}),RES({5})]",
                             oMediaReq.m_nMediaID, oMediaReq.m_nAgentMID, oMediaReq.Uuid, oMediaReq.m_nProfile, oMediaReq.m_nStreamType, ResObj.m_nResCode));
                         }
                     }
                     break;

                     case REQ_TYPE.MEDIA_CONTROL:
                     MediaCtrl oMediaCtrl = ResObj.m_lstData[0] as MediaCtrl;

                     // A STOP control has no start time, so m_tStart is logged only for the other
                     // control kinds.
                     if (oMediaCtrl.m_nControl != MEDIA_CONTROL.STOP)
                     {
                         LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                                    ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.PeekLastManType()) +
                                                    string.Format(" : MID({0}),UUID({1}),CTRL({2}),SPD({3}),START({4}),RES({5})",
                                                    oMediaCtrl.m_nMediaID, oMediaCtrl.Uuid, oMediaCtrl.m_nControl, oMediaCtrl.m_nSpeed, oMediaCtrl.m_tStart, ResObj.m_nResCode));
                     }
                     else
                     {
                         LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                                   ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.PeekLastManType()) +
                                                   string.Format(" : MID({0}),UUID({1}),CTRL({2}),SPD({3}),RES({4})",
                                                   oMediaCtrl.m_nMediaID, oMediaCtrl.Uuid, oMediaCtrl.m_nControl, oMediaCtrl.m_nSpeed, ResObj.m_nResCode));
                     }
                     break;

                case REQ_TYPE.F_SEARCH_AUTHORITY:
                    // Only the UUID of the search and the result code are added for an authority
                    // search.
                    SearchAuthority oSearchAuth = ResObj.m_lstData[0] as SearchAuthority;

                    LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})]",
                                             ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, ResObj.PeekLastManType()) +
                                             string.Format(" : UUID({0}),RES({1})", oSearchAuth.Uuid, ResObj.m_nResCode));
                    break;

                case REQ_TYPE.F_SEARCH_TIME_AREA:
                case REQ_TYPE.F_SEARCH_EVENT_TIME:
                    // RECORD is the number of entries in m_lstRecData; for example, a response
                    // holding three record entries logs RECORD(3).
                    SearchTime oSearchTime = ResObj.m_lstData[0] as SearchTime;

                    LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),ReqMan({3})]",
                                              ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.PeekLastManType()) +
                                              string.Format(" : UUID({0}),RECORD({1}),RES({2})", oSearchTime.Uuid, oSearchTime.m_lstRecData.Count, ResObj.m_nResCode));
                    break;

                case REQ_TYPE.DELETE:
                    // DELETE picks its format from the subcommand: DEVICE, VIDEO_INFO, or any
                    // other subcommand.
                    if (ResObj.m_nSubCommand == SUB_REQ_TYPE.DEVICE)
                    {
                        // A camera channel is logged with its own UUID and name.
                        if ((ResObj.m_lstData[0] as BaseUnit).ChannelType == CHANNEL_TYPE.CAMERA)
                        {
                            BaseUnit oUnit = ResObj.m_lstData[0] as BaseUnit;
                            BaseUnit oUnit2 = m_DataCenter.GetChannel(oUnit.ParentUuid);

                            string strDeleteMamsg = string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),ReqMan({3})] : RES({4})) nUID({5}),name({6}),Dev",
                                ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, nReqType, ResObj.m_nResCode, oUnit.Uuid, oUnit.Name);
                            LogManager.OutputDebugString(LogType.Normal, this, strDeleteMamsg);
                        }
                        else if (ResObj.m_lstData[0].DataType == DATA_TYPE.DEVICE)
                        {
                            BaseUnit oUnit = ResObj.m_lstData[0] as BaseUnit;
                            string strDeleteMamsg = string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),ReqMan({3})] : RES({4})) nUID({5}),name({6}),Dev",
                                ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, nReqType, ResObj.m_nResCode, oUnit.Uuid, oUnit.Name);
                            strDeleteMamsg += string.Format("({0}) )",
                                oUnit.Name2);
                            LogManager.OutputDebugString(LogType.Normal, this, strDeleteMamsg);
                        }
                    }
                    else if (ResObj.m_nSubCommand == SUB_REQ_TYPE.VIDEO_INFO)
                    {
                        VideoInfo oVideoInfo = ResObj.m_lstData[0] as VideoInfo;
                        // For VIDEO_INFO the channel is looked up by the video info's UUID, and a
                        // line is written only if it exists and is a camera; otherwise nothing is
                        // logged.
                        BaseUnit oUnit = m_DataCenter.GetChannel(oVideoInfo.Uuid);
                        if (oUnit != null && oUnit.ChannelType == CHANNEL_TYPE.CAMERA)
                        {
                            BaseUnit oUnit2 = m_DataCenter.GetChannel(oUnit.ParentUuid);
                            string strDeleteMamsg = string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),ReqMan({3})] : RES({4})) nUID({5}),name({6}),Dev",
                                ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, nReqType, ResObj.m_nResCode, oVideoInfo.Uuid, oUnit.Name);
                            LogManager.OutputDebugString(LogType.Normal, this, strDeleteMamsg);
                        }
                    }
                    else
                    {
                        // Other DELETE subcommands log only the header and the result code.
                        LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),ReqMan({3})] : RES({4}))",
                                              ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, nReqType, ResObj.m_nResCode));
                    }
                    break;

                case REQ_TYPE.UPGRADE:
                    // Upgrade progress is logged only when the response carries data.
                    if (ResObj.m_lstData.Count > 0)
                    {
                        SwUpgrade oSwUpgrade = ResObj.m_lstData[0] as SwUpgrade;
                        LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),ReqMan({3})] : Progress({4}), RES({5}))",
                                              ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, nReqType, oSwUpgrade.m_nProgress, ResObj.m_nResCode));
                    }
                    break;

                case REQ_TYPE.UPGRADE_VER_INFO:
                    LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),ReqMan({3})] : RES({4}))",
                                          ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, nReqType, ResObj.m_nResCode));
                    break;

                case REQ_TYPE.ACT_LOG:
                    // Activity-log responses are written at LogType.My rather than LogType.Normal.
                    LogManager.OutputDebugString(LogType.My, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] : RES({5}) )",
                                          ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, nReqType, ResObj.m_nResCode));
                    break;

                case REQ_TYPE.GET_PROFILE:
                    // For GET_PROFILE, nothing is logged unless the first data item is a
                    // VideoProfile.
                    if (ResObj.m_lstData.Count > 0)
                    {
                        VideoProfile oVideoProfile = ResObj.m_lstData[0] as VideoProfile;
                        if (oVideoProfile != null)
                        {
                            // This text begins with ",Profile:" and gets one parenthesized group
                            // per profile entry; for example, two entries give two
                            // "(CamUuid[..],Profile[..],CodecInfoCnt[..])" groups after the
                            // header.
                            string strDeleteMsg = ",Profile:";
                            foreach (VideoProfileInfo profileInfo in oVideoProfile.m_lstProfile)
                            {
                                // A null codec list is counted as 0, so a profile with no codec
                                // info still formats.
                                strDeleteMsg += string.Format("(CamUuid[{0}],Profile[{1}],CodecInfoCnt[{2}])", profileInfo.m_nCamUuid,
                                    profileInfo.m_nProfile, profileInfo.m_VideoGetInfo.m_lstCodecInfo == null ? 0 : profileInfo.m_VideoGetInfo.m_lstCodecInfo.Count);
                            }

                            LogManager.OutputDebugString(LogType.My, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] : RES({5}) )",
                                              ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, nReqType, ResObj.m_nResCode) + strDeleteMsg);
                        }
                    }
                    break;

                default:
                    // Any command not handled above logs the header with session ID and the result
                    // code.
                    LogManager.OutputDebugString(LogType.Normal, this, string.Format("[RES2] [CMD({0}/{1}),SEQ({2}),SessID({3}),ReqMan({4})] : RES({5}) )",
                                              ResObj.m_nCommand, ResObj.m_nSubCommand, ResObj.m_nSeqID, ResObj.m_nSessID, nReqType, ResObj.m_nResCode));
                    break;
             }
        }

        /// <summary>
        /// Sends a request to every input and a matching event to every sink whose DestManType is
        /// neither owner, so the owners are not told about their own change. It always returns 0.
        /// </summary>
        private int NotifyRequestWithoutOwner(RequestObj ReqObj, MAN_TYPE nOwnerMan, MAN_TYPE nOwnerMan2)
        {
            IManInput[] oInputList = GetInputList();
            IManInputSink[] oSinkList = GetInputSinkList();

            foreach (IManInput ManXface in oInputList)
            {
                if (ManXface.DestManType != nOwnerMan && ManXface.DestManType != nOwnerMan2)
                {
                    // Each input gets a new RequestObj with its own sequence number from
                    // GetNextSeqID, but m_lstData is assigned by reference, so all copies share
                    // the original data list.
                    RequestObj oNewReqObj = new RequestObj(ReqObj.m_nCommand, ReqObj.m_nSubCommand);
                    oNewReqObj.m_nParam = ReqObj.m_nParam;
                    oNewReqObj.m_nSeqID = GetNextSeqID();
                    oNewReqObj.m_lstData = ReqObj.m_lstData;

                    // Inputs without a Request handler are skipped silently.
                    if (ManXface.Request != null)
                    {
                        ManXface.Request(ref oNewReqObj);
                    }
                }
            }

            foreach (IManInputSink Sink in oSinkList)
            {
                if (Sink.DestManType != nOwnerMan && Sink.DestManType != nOwnerMan2)
                {
                    EventObj oEventObj = new EventObj();
                    // Maps the request command to an event command: DEVICE, CHNEL, REGISTER,
                    // DIRECTORY, MODIFY and CONNECT map to their event types, and any other
                    // command becomes EVENT_TYPE.NONE.
                    oEventObj.m_nCommand = ReqObj.m_nCommand == REQ_TYPE.DEVICE ? EVENT_TYPE.DEVICE : ReqObj.m_nCommand == REQ_TYPE.CHNEL ? EVENT_TYPE.CHANNEL : ReqObj.m_nCommand == REQ_TYPE.REGISTER ? EVENT_TYPE.REGISTER :
                                            ReqObj.m_nCommand == REQ_TYPE.DIRECTORY ? EVENT_TYPE.DIRECTORY : ReqObj.m_nCommand == REQ_TYPE.MODIFY ? EVENT_TYPE.MODIFY : ReqObj.m_nCommand == REQ_TYPE.CONNECT ? EVENT_TYPE.CONNECT : EVENT_TYPE.NONE;
                    // Maps the subcommand: REGISTER to REGISTER, STREAMING to RESETTING, RESETTING
                    // to EVENT_INFO, and anything else to DEFAULT.
                    oEventObj.m_nSubCommand = ReqObj.m_nSubCommand == SUB_REQ_TYPE.REGISTER ? SUB_EVENT_TYPE.REGISTER : ReqObj.m_nSubCommand == SUB_REQ_TYPE.STREAMING ? SUB_EVENT_TYPE.RESETTING :
                                            ReqObj.m_nSubCommand == SUB_REQ_TYPE.RESETTING ? SUB_EVENT_TYPE.EVENT_INFO : SUB_EVENT_TYPE.DEFAULT;
                    // Only these four commands copy a UUID into the event, read from the first
                    // data item as a BaseUnit; DEVICE and CHNEL events keep the event's default
                    // UUID.
                    if (ReqObj.m_nCommand == REQ_TYPE.REGISTER || ReqObj.m_nCommand == REQ_TYPE.DIRECTORY || ReqObj.m_nCommand == REQ_TYPE.MODIFY || ReqObj.m_nCommand == REQ_TYPE.CONNECT)
                    {
                        oEventObj.m_Uuid = (ReqObj.m_lstData[0] as BaseUnit).Uuid;
                    }
                    oEventObj.m_nParam = ReqObj.m_nParam;
                    oEventObj.m_lstData = ReqObj.m_lstData;
                    Sink.OnEvent(oEventObj);
                }
            }

            return 0;
        }

        /// <summary>
        /// Passes one event on to every sink except the two owners, giving each sink its own
        /// EventObj with the command, UUIDs and parameter copied. The data list is shared by
        /// reference, and it always returns 0.
        /// </summary>
        private int NotifyEventWithoutOwner(EventObj EvtObj, MAN_TYPE nOwnerMan, MAN_TYPE nOwnerMan2)
        {
            IManInputSink[] oSinkList = GetInputSinkList();

            foreach (IManInputSink Sink in oSinkList)
            {
                if (Sink.DestManType != nOwnerMan && Sink.DestManType != nOwnerMan2)
                {
                    EventObj oEventObj = new EventObj(EvtObj.m_nCommand, EvtObj.m_nSubCommand);
                    oEventObj.m_Uuid = EvtObj.m_Uuid;
                    oEventObj.m_ParentUuid = EvtObj.m_ParentUuid;
                    oEventObj.m_nParam = EvtObj.m_nParam;
                    oEventObj.m_lstData = EvtObj.m_lstData;

                    Sink.OnEvent(oEventObj);
                }
            }

            return 0;
        }

        /// <summary>
        /// 서비스 시작시 수행할 작업을 정의한다
        /// </summary>
        /// <param name="ReqObj">요청 객체</param>
        private int Req_ServiceStart(RequestObj ReqObj)
        {
            // 다른 곳으로 전송한다
            if (ReqObj != null)
            {
                // A start request that last passed through CONFIG_MAN is forwarded to its
                // m_DestMan, and 0 is returned whatever RequestEx gives back; from any other
                // manager it is answered at once. A null request is ignored.
                if (ReqObj.PeekLastManType() == MAN_TYPE.CONFIG_MAN)
                {
                    RequestEx(ref ReqObj, ReqObj.m_DestMan);

                }
                else
                {
                    return OnResponse(ReqObj);
                }
            }
            return 0;
        }

        /// <summary>
        /// Removes every media agent before Release runs, sends no response and returns 0.
        /// </summary>
        private int Req_ServiceStop(RequestObj ReqObj)
        {
            m_MedProvider.DeleteMediaAgentAll();
            Release();
            return 0;
        }
        /// <summary>
        /// 로그인 타스크
        /// </summary>
        /// <param name="ReqObj">요청 객체</param>
        private int Req_LogIn(RequestObj ReqObj)
        {
            // A login while already STARTED is answered with LOGIN_USER_DUP and the status is not
            // changed.
            if (m_nStatus == SERVICE_STATUS.STARTED)
            {
                ReqObj.m_nResCode = RES_CODE.LOGIN_USER_DUP;
                return OnResponse(ReqObj);
            }

            // A first login only sets the status and responds with whatever result code the
            // request already holds.
            m_nStatus = SERVICE_STATUS.STARTED;
            return OnResponse(ReqObj);
        }

        private int Req_LogOut(RequestObj ReqObj)
        {
            // Moving the status to STOPPING lets the next login pass the STARTED check above.
            m_nStatus = SERVICE_STATUS.STOPPING;

            // Every disconnect request built for this logout shares one new sequence number.
            DisConnectDevices(GetNextSeqID());

            return OnResponse(ReqObj);
        }

        private int Req_HeartBeat(RequestObj ReqObj)
        {
            // Heartbeats are not handled here and go straight to REQ_MAN_DASHER.
            return RequestEx(ref ReqObj, MAN_TYPE.REQ_MAN_DASHER);
        }

        private int Req_LogOutSession(RequestObj ReqObj)
        {
            // The media provider is told first, then the data center drops every object status
            // held under this session's ID, and only then is the request forwarded.
            m_MedProvider.Req_LogOutSession(ref ReqObj);
            m_DataCenter.DeleteObjectStatusWithSessID(ReqObj.m_nSessID);
            return RequestEx(ref ReqObj, MAN_TYPE.REQ_MAN_DASHER);
        }

        /// <summary>
        /// 새롭게 변경된 DataCenter에 존재하는 장비목록에 대하여 장비 연결 시도
        /// nSeqID는 별 의미는 없고 Connect, Disconnect 장비 를 구분하여 한번에 보낼수 있도록 구분
        /// </summary>
        public int ConnectDevices(uint nSeqID)
        {
            // Sends one CONNECT/STREAMING request per DEVICE channel in the data center, each
            // holding the list GetChannelWithSubChannels returns for that device. For example, two
            // devices that return three entries each give two requests with three items apiece,
            // all with the same nSeqID.
            List<BaseUnit> oList = m_DataCenter.GetAllChannelList().FindAll(item => item.DataType == DATA_TYPE.DEVICE);

            foreach (BaseUnit oDevice in oList)
            {
                RequestObj ReqObj = new RequestObj(REQ_TYPE.CONNECT, SUB_REQ_TYPE.STREAMING);
                ReqObj.m_nSeqID = nSeqID;

                List<BaseUnit> oChannelList = m_DataCenter.GetChannelWithSubChannels(oDevice.Uuid);

                foreach (BaseUnit oChannel in oChannelList)
                {
                    // When the device supports analog, the analog flag is added to each channel's
                    // capability, and its other bits are kept.
                    if ((((BaseUnit)oDevice).Capability & ENTITY_CAPABILITY.ANALOG_SUPPORT) == ENTITY_CAPABILITY.ANALOG_SUPPORT)
                        oChannel.Capability |= ENTITY_CAPABILITY.ANALOG_SUPPORT;
                    
                    ReqObj.m_lstData.Add(oChannel);
                }

                // The RequestEx result for each device is ignored, and the method always returns
                // 0.
                RequestEx(ref ReqObj, MAN_TYPE.REQ_MAN_DASHER);
            }
            return 0;
        }

        /// <summary>
        /// 새롭게 변경된 DataCenter에 존재하는 장비목록에 대하여 장비 연결 끊기
        /// nSeqID는 별 의미는 없고 Connect, Disconnect 장비 를 구분하여 한번에 보낼수 있도록 구분
        /// </summary>
        public int DisConnectDevices(uint nSeqID)
        {
            // Walks two levels below the media gateway: its sub channels are treated as devices,
            // and each device's own sub channels make up the payload of its DISCONNECT request.
            // Without a gateway nothing is sent.
            MediaGateway oMediaGateway = m_DataCenter.GetMediaGateway();
            if (oMediaGateway != null)
            {
                List<BaseUnit> oList = new List<BaseUnit>();
                m_DataCenter.GetSubChannels(oMediaGateway.Uuid, ref oList);

                foreach (BaseUnit oDevice in oList)
                {
                    RequestObj ReqObj = new RequestObj(REQ_TYPE.DISCONNECT);
                    ReqObj.m_nSeqID = nSeqID;

                    List<BaseUnit> oChannelList = new List<BaseUnit>();
                    m_DataCenter.GetSubChannels(oDevice.Uuid, ref oChannelList);
                    foreach (BaseUnit oChannel in oChannelList)
                    {
                        // A device with no sub channels still gets a DISCONNECT request, with an
                        // empty data list.
                        ReqObj.m_lstData.Add(oChannel);	//main,sub comp
                    }

                    RequestEx(ref ReqObj, MAN_TYPE.REQ_MAN_DASHER);
                }
            }
            return 0;
        }


        /// <summary>
        /// 통신 연결 요청 수신
        /// </summary>
        /// <param name="ReqObj">요청 객체</param>
        private int Req_DeviceConnect(RequestObj ReqObj)
        {
            // Handles REGISTER, DIRECTORY with RESETTING, and CONNECT, and the first data item
            // must be a DEVICE or the request fails with FAIL. Any other command skips every
            // branch below and is forwarded unchanged.
            BaseUnit Device = ReqObj.m_lstData[0] as BaseUnit;
            if (Device.DataType != DATA_TYPE.DEVICE)
            {
                ReqObj.m_nResCode = RES_CODE.FAIL;
                return OnResponseEx(ReqObj);
            }

            // These defaults are replaced by the out values from GetAddress.
            string strDstIP = "0.0.0.0";
            ushort usDstPort = 0;

            (Device as BaseComponent).NetInfo.GetAddress(ADDRESS_TYPE.DEVICE_CONTROL, out strDstIP, out usDstPort);
            if (usDstPort < 0 || usDstPort > (ushort)65535)
            {
                ReqObj.m_nResCode = RES_CODE.INVALID_DATA;
                return OnResponseEx(ReqObj);
            }

            if (ReqObj.m_nCommand == REQ_TYPE.REGISTER)
            {
                // The FORCED_CONNECT entry is created as "0" if missing, then set to "1" only when
                // m_nParam equals 8204.
                if (!Device.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.FORCED_CONNECT))
                {
                    Device.m_lstTempParam.Add(TEMP_PARAM_KEY.FORCED_CONNECT, "0");
                }
                Device.m_lstTempParam[TEMP_PARAM_KEY.FORCED_CONNECT] = ReqObj.m_nParam == 8204 ? "1" : "0";

                // m_nParam is cleared after being read, so the forwarded request carries 0.
                ReqObj.m_nParam = 0;
                // A RESETTING registration only marks the device NORMAL and adds nothing to the
                // data center.
                if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.RESETTING)
                {
                    Device.Status = ENTITY_STATUS.NORMAL;
                }
                else
                {
                    // bDualDevice follows the most recent DEVICE item in list order and is applied
                    // to the items after it. For example, [device with ANALOG_SUPPORT, component
                    // A, component B] gives both components the flag, while a later device without
                    // it turns the flag off for the items that follow.
                    bool bDualDevice = false;
                    for (int i = 0; i < ReqObj.m_lstData.Count; i++)
                    {
                        BaseObj obj = ReqObj.m_lstData[i];

                        if (obj.DataType == DATA_TYPE.DEVICE)
                        {
                            bDualDevice = ((((BaseUnit)obj as BaseUnit).Capability & ENTITY_CAPABILITY.ANALOG_SUPPORT) == ENTITY_CAPABILITY.ANALOG_SUPPORT) ? true : false;
                        }

                        if (obj.DataType == DATA_TYPE.COMPONENT || obj.DataType == DATA_TYPE.DEVICE)
                        {
                            BaseUnit oComp = obj as BaseUnit;
                            if (bDualDevice) oComp.Capability |= ENTITY_CAPABILITY.ANALOG_SUPPORT;
                            m_DataCenter.AddChannel(ref oComp);
                        }
                        else if (obj.DataType == DATA_TYPE.ENTITY)
                        {
                            // Entities are stored through AddEntity, and items of any other data
                            // type are not stored.
                            CommonLib.Channels.Entities.BaseEntity oEntity = obj as CommonLib.Channels.Entities.BaseEntity;
                            m_DataCenter.AddEntity(ref oEntity);
                        }
                    }
                }
            }
            else if (ReqObj.m_nCommand == REQ_TYPE.DIRECTORY && ReqObj.m_nSubCommand == SUB_REQ_TYPE.RESETTING)
            {
                // The stored channel is updated from the request, and the payload is cut down to
                // the device alone before the event is built from it.
                m_DataCenter.UpdateChannel(Device);
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(Device);

                if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.RESETTING)
                {
                    EventObj oEvent = new EventObj(EVENT_TYPE.RESETTING, SUB_EVENT_TYPE.RESETTING);
                    oEvent.m_Uuid = (ReqObj.m_lstData[0] as BaseUnit).Uuid;
                    oEvent.m_lstData = ReqObj.m_lstData;
                    // The RESETTING event carries the same data list object as the request and is
                    // passed with a list holding only DEVICE_MAN.
                    OnEventEx(oEvent, new List<MAN_TYPE>() { MAN_TYPE.DEVICE_MAN });
                }
            }
            else if(ReqObj.m_nCommand == REQ_TYPE.CONNECT)
            {
                // CONNECT needs the device to be in the data center already, or the request is
                // answered with UNIT_NOT_FOUND.
                BaseComponent cam = m_DataCenter.GetChannel(Device.Uuid) as BaseComponent;
                if (cam == null)
                {
                    ReqObj.m_nResCode = RES_CODE.UNIT_NOT_FOUND;
                    return OnResponseEx(ReqObj);
                }
                cam.Disable = false;
                if (!cam.m_lstTempParam.ContainsKey(TEMP_PARAM_KEY.FORCED_CONNECT))
                {
                    cam.m_lstTempParam.Add(TEMP_PARAM_KEY.FORCED_CONNECT, "0");
                }
                // Here the flag becomes "1" when either the subcommand's integer value or m_nParam
                // equals 8204.
                cam.m_lstTempParam[TEMP_PARAM_KEY.FORCED_CONNECT] = ((int)ReqObj.m_nSubCommand) == 8204 || ReqObj.m_nParam == 8204 ? "1" : "0";

                ReqObj.m_nParam = 0;
                // The stored object is enabled, saved, and sent in place of the incoming one, so
                // the dasher gets the data center's copy.
                m_DataCenter.UpdateChannel(cam);
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(cam);
            }

            // Every path that does not return early ends here and returns the dasher's RequestEx
            // result.
            return RequestEx(ref ReqObj, MAN_TYPE.REQ_MAN_DASHER);
        }

        /// <summary>
        /// A non-OK response is passed straight back. On OK with m_nParam 0, the returned devices,
        /// components and entities are written to the data center and the response goes on to
        /// CONFIG_MAN. On OK with any other m_nParam, video info is requested for each camera
        /// component and the response is then returned.
        /// </summary>
        private int Res_RegisterCamera(RequestObj ResObj)
        {
            int ret = 0;

            if (ResObj.m_nResCode == RES_CODE.OK)
            {
                if(ResObj.m_nParam == 0)
                {
                    foreach (BaseObj oBaseObj in ResObj.m_lstData)
                    {
                        if (oBaseObj.DataType == DATA_TYPE.DEVICE || oBaseObj.DataType == DATA_TYPE.COMPONENT)
                        {
                            // The stored CreateTime is copied onto the returned object before
                            // UpdateChannel, so the update does not replace it with the response's
                            // value.
                            BaseUnit oComp = m_DataCenter.GetChannel(oBaseObj.Uuid);
                            ((BaseUnit)oBaseObj).CreateTime = oComp.CreateTime;
                            m_DataCenter.UpdateChannel(oBaseObj as BaseUnit);
                        }
                        else if (oBaseObj.DataType == DATA_TYPE.ENTITY)
                        {
                            m_DataCenter.UpdateEntity(oBaseObj as CommonLib.Channels.Entities.BaseEntity);
                        }
                    }

                    // Setting m_nParam to 1 means that if this response comes back here, it takes
                    // the video-info branch instead of repeating the update.
                    ResObj.m_nParam = 1;
                    return RequestEx(ref ResObj, MAN_TYPE.CONFIG_MAN);
                }
                else
                {
                    IEnumerable<BaseObj> oCameraList =  ResObj.m_lstData.FindAll(obj => obj.DataType == DATA_TYPE.COMPONENT && 
                                                                            (obj as BaseChannel).ChannelType == CHANNEL_TYPE.CAMERA);
                    if (oCameraList != null)
                    {
                        // Each matched object is cast to Camera as the loop runs.
                        foreach (Camera cam in oCameraList)
                        {
                            // Cameras with SVR_VIDEOINFO_REQUEST get a single request for all
                            // their video info; the others get one RequestVideoInfo per profile of
                            // the stored CameraEx, and nothing when the stored channel is not a
                            // CameraEx.
                            if ((cam.Capability & ENTITY_CAPABILITY.SVR_VIDEOINFO_REQUEST) == ENTITY_CAPABILITY.SVR_VIDEOINFO_REQUEST)//Request AllVideoInfo from One RequestObj.
                                RequestAllVideoInfo(cam.Uuid);
                            else
                            {
                                DataCenterLib.CameraEx oCam = m_DataCenter.GetChannel(cam.Uuid) as DataCenterLib.CameraEx;
                                if(oCam != null)
                                foreach (VideoProfileInfo oVpInfo in oCam.GetAllVideoProfileInfos())
                                {
                                    RequestVideoInfo(oCam.Uuid, oVpInfo);
                                }
                            }
                        }
                    }

                    // The response goes back only after all video-info requests for the cameras
                    // have been issued.
                    ret = OnResponseEx(ResObj);
                }
            }
            else
            {
                ret = OnResponseEx(ResObj);
            }

            return ret;
        }
    }
}
