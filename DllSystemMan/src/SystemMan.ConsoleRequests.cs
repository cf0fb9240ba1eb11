/*
 * Dispatches requests that SystemMan receives as RequestObj instances. In each one, m_lstData
 * carries the payload and m_nCommand, m_nSubCommand and m_nParam select the case. Each handler
 * does one of three things: it answers at once through OnResponseEx using channel data read from
 * m_DataCenter, it passes the request to m_MedProvider, or it forwards it with RequestEx to the
 * device manager or the media provider. Several handlers rewrite the payload before forwarding, by
 * filling passwords, decrypting a key, attaching a certificate file or copying an OID. Many
 * handlers cast m_lstData[0] without checking the list, so callers must supply a first element of
 * the expected type.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using ConvertLib;
using DataCenterLib;
using DataManMS.Enumerations;

using LogLib;
using XmlLib;
using System.IO;

namespace DllSystemMan
{
    public partial class SystemMan : BaseMan
    {
        #region ÀÎÆ®·Î, ÇÔ¼ö

        /// <summary>
        /// Returns channel data for a get request: gateway channel trees, a device's units, an
        /// echo, a batched device list or a single camera. Otherwise it forwards component or
        /// camera objects to the device manager. The incoming ReqObj is reused as the reply, so
        /// m_lstData is cleared and refilled before OnResponseEx.
        /// </summary>
        int Req_GetObject(ref RequestObj ReqObj)
        {
            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_REQ_GW_CHANNELS)
            {
                // FindAll keeps only DT_COMPONENT entries; sub-units in the full list are reached
                // later through their component's tree.
                List<BaseUnit> lstGW = m_DataCenter.GetAllChannelList().FindAll(obj =>
                {
                    if (obj.DataType == DATA_TYPE.DT_COMPONENT) return true;
                    return false;
                });

                // Any payload sent with the request is discarded here; the reply is built only
                // from the data center.
                ReqObj.m_lstData.Clear();
                foreach (BaseComponent GW in lstGW)
                {
                    // Each component's tree is appended flat, in the order the data center returns
                    // it, so trees of different components follow one another in one list.
                    List<BaseUnit> lstChild = m_DataCenter.GetChannelWithSubChannels(GW.Uuid);
                    foreach (BaseUnit tmp in lstChild)
                        ReqObj.m_lstData.Add(tmp);
                }

                return OnResponseEx(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_REQ_GET_CFG_INITILIZE)
            {
                // With m_nParam 1, the first payload object is replaced by its channel and all its
                // sub-channels, answered in one reply.
                if (ReqObj.m_nParam == 1 && ReqObj.m_lstData.Count > 0)
                {
                    // Only the UUID of the first element is used; any further payload elements are
                    // dropped by the Clear below.
                    List<BaseUnit> lstDeviceUnit = m_DataCenter.GetChannelWithSubChannels(ReqObj.m_lstData[0].Uuid);
                    ReqObj.m_lstData.Clear();
                    foreach (BaseUnit tmp in lstDeviceUnit)
                        ReqObj.m_lstData.Add(tmp);
                    return OnResponseEx(ReqObj);
                }
                else if (ReqObj.m_nParam == 5 && ReqObj.m_lstData.Count > 0)
                {
                    // With m_nParam 5, the request is echoed back unchanged.
                    return OnResponseEx(ReqObj);
                }
                else if (ReqObj.m_lstData.Count > 0)
                {
                    // This fallback is taken only with a first element (an empty m_lstData falls to
                    // the end and is answered as an invalid UUID); a first element that is not a
                    // BaseComponent fails the cast.
                    BaseComponent GW = (BaseComponent)ReqObj.m_lstData[0];
                    List<BaseUnit> lstDeviceUnit = new List<BaseUnit>();
                    List<BaseUnit> lstDevice = new List<BaseUnit>();
                    List<BaseUnit> lstOtherDevice = new List<BaseUnit>();

                    // The gateway's tree is split into components and sub-units so each component
                    // can be followed directly by its own sub-units in the reply.
                    lstDeviceUnit = m_DataCenter.GetChannelWithSubChannels(GW.Uuid);
                    lstDevice = lstDeviceUnit.FindAll(obj => { return obj.DataType == DATA_TYPE.DT_COMPONENT; });
                    lstOtherDevice = lstDeviceUnit.FindAll(obj => { return obj.DataType == DATA_TYPE.DT_SUBUNIT; });

                    uint uiTotalCount = 0;

                    List<BaseObj> lstFinalList = new List<BaseObj>();
                    foreach (BaseUnit Unit in lstDevice)
                    {
                        List<BaseUnit> lstOtherDeviceInDevice = new List<BaseUnit>();
                        // Only sub-units whose ParentUuid equals a listed component are kept; a
                        // sub-unit under any other parent is left out of the reply.
                        lstOtherDeviceInDevice = lstOtherDevice.FindAll(obj => { return obj.ParentUuid == Unit.Uuid; });
                        lstFinalList.Add(Unit);
                        lstFinalList.AddRange(lstOtherDeviceInDevice);
                    }
                    // uiTotalCount starts as the number of objects still to send and is lowered by
                    // each full batch sent below.
                    uiTotalCount = (uint)lstFinalList.Count;
                    // Cleared before the loop, so an empty lstFinalList skips the loop, leaves
                    // m_lstData empty and ends at the invalid-UUID reply further down.
                    ReqObj.m_lstData.Clear();

                    // Captured once so it can be pushed back after each partial reply.
                    CommonLib.MAN_TYPE ManType = ReqObj.PeekLastManType();
                    foreach (BaseObj Data in lstFinalList)
                    {
                        ReqObj.m_lstData.Add(Data);

                        // Replies go out in batches of 100 marked RES_MORE_INFO. With 250 objects,
                        // batch one sends 100 and leaves 150, and batch two sends 100 and leaves
                        // 50. The last 50 then match the count and go out as RES_SUCCESS.
                        if (ReqObj.m_lstData.Count >= 100)
                        {
                            uiTotalCount -= (uint)ReqObj.m_lstData.Count;
                            ReqObj.m_nResCode = CommonLib.RES_CODE.RES_MORE_INFO;
                            OnResponseEx(ReqObj);

                            // Pushes back the requestor type captured before the loop, so the next
                            // batch is answered to the same manager as the first.
                            ReqObj.PushRequestor(ManType);
                            ReqObj.m_lstData.Clear();
                        }

                        // With exactly 100 objects, the batch branch sends all of them and lowers
                        // the count to 0. This check then matches the now empty list, and a final
                        // RES_SUCCESS reply with no data follows.
                        if (ReqObj.m_lstData.Count == uiTotalCount)
                        {
                            ReqObj.m_nResCode = CommonLib.RES_CODE.RES_SUCCESS;
                            return OnResponseEx(ReqObj);
                        }
                    }
                }
            }
            else if (ReqObj.m_nSubCommand == CommonLib.SUB_REQ_TYPE.SUB_REQ_TYPE_MEDIA_INFO)
            {
                // Media information requests are answered by Req2_VideoInfo.
                return Req2_VideoInfo(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == CommonLib.SUB_REQ_TYPE.SUB_REQ_GET_CHANNELS && ReqObj.m_lstData.Count > 0)
            {
                // A channel that is not a CameraEx is left as it is. Only the first element is
                // replaced, and no response is sent here; the caller gets only the return code 0.
                // An empty list falls to the end and is answered as an invalid UUID.
                DataCenterLib.CameraEx tgCam = m_DataCenter.GetChannel(ReqObj.m_lstData[0].Uuid) as DataCenterLib.CameraEx;
                if (tgCam != null)
                {
                    ReqObj.m_lstData[0] = tgCam;
                }
                return 0;
            }

            #region send DeviceManager

            // Requests not answered above reach this routing. A component, or a sub-unit whose
            // channel type is camera, goes to the device manager; anything else, including an
            // empty list, is answered as an invalid UUID.
            if (ReqObj.m_lstData.Count != 0)
            {
                if (ReqObj.m_lstData[0].DataType == DATA_TYPE.DT_COMPONENT)
                {
                    return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
                }
                else if (ReqObj.m_lstData[0].DataType == DATA_TYPE.DT_SUBUNIT && ((BaseUnit)ReqObj.m_lstData[0]).ChannelType == CommonLib.CHANNEL_TYPE.DT_CH_CAMERA)
                {
                    return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
                }
            }
            #endregion
            ReqObj.m_nResCode = CommonLib.RES_CODE.RES_OBJECT_UUID_INVALID;
            return OnResponseEx(ReqObj);
        }

        int Req_MediaOpen(ref RequestObj ReqObj)
        {
            // Opening is passed to the media provider with the same request reference.
            return m_MedProvider.Req_MediaOpen(ref ReqObj);
        }

        int Req_MediaClose(CommonLib.RequestObj ReqObj)
        {
            // The first payload element must be a MediaReq; a DASHER output stream is answered
            // here without calling the media provider.
            MediaReq OpenSess = (MediaReq)ReqObj.m_lstData[0];
            if (OpenSess.m_nStreamType == STREAM_TYPE.STREAM_OUT_STREAMING_DASHER)
            {
                return OnResponseEx(ReqObj);
            }
            return m_MedProvider.Req_MediaClose(ReqObj);
        }

        /// <summary>
        /// Prepares an authority check and forwards it to the device manager. It resolves the UUID
        /// for media agent callers, supplies stored additional passwords, and for a manual login
        /// first closes this session's current streams.
        /// </summary>
        int Req_SearchAuthority(CommonLib.RequestObj ReqObj)
        {
            // ÀÎÃ¢ ¼­¹öÇÊ¿ä
            CommonLib.Control.SearchAuthority SearchAU = (CommonLib.Control.SearchAuthority)ReqObj.m_lstData[0];
            // A null first element is answered as an invalid UUID; an element of another type
            // fails the cast before this test.
            if (SearchAU == null)
            {
                ReqObj.m_nResCode = CommonLib.RES_CODE.RES_OBJECT_UUID_INVALID;
                return OnResponseEx(ReqObj);
            }

            // When the last requestor is the media agent, SearchAU.Uuid names a channel, so it is
            // replaced by that channel's parent. An unknown channel is answered as invalid.
            if (ReqObj.PeekLastManType() == MAN_TYPE.MEDIA_AGENT)
            {
                CommonLib.BaseUnit channelInfo = m_DataCenter.GetChannel(SearchAU.Uuid);
                if (channelInfo == null)
                {
                    ReqObj.m_nResCode = CommonLib.RES_CODE.RES_OBJECT_UUID_INVALID;
                    return OnResponseEx(ReqObj);
                }
                SearchAU.Uuid = channelInfo.ParentUuid;
            }

            /// CAMERA UUID ·Î ȣÃâµÈ°æ¿ì PASSWORD CHECK°¡ Camera µ¥ÀÌÅÍ¿¡ ÀúÀåµÇ¾îÀÖÀ¸¹Ç·Î.. Device·Î º¯°æ
            if (SearchAU.m_MultiPasswordInfo.AdditionalPasswordList == null ||
                SearchAU.m_MultiPasswordInfo.AdditionalPasswordList.Count == 0)
            {
                // Stored passwords are used only when the request supplies none and the UUID is a
                // component; any other channel gets no passwords here.
                BaseUnit tmpUnit = m_DataCenter.GetChannel(SearchAU.Uuid);
                if (tmpUnit != null && tmpUnit.DataType == DATA_TYPE.DT_COMPONENT)
                {
                    BaseComponent tgDevice = ((BaseComponent)tmpUnit);
                    if (SearchAU.m_MultiPasswordInfo.AdditionalPasswordList == null)
                        SearchAU.m_MultiPasswordInfo.AdditionalPasswordList = new List<string>();
                    foreach (string PW in tgDevice.NetInfo.m_arrAdditionalPassword)
                    {
                        // Copying stops at the first null or empty entry, so passwords after a gap
                        // in m_arrAdditionalPassword are not added.
                        if (String.IsNullOrEmpty(PW)) break;
                        SearchAU.m_MultiPasswordInfo.AdditionalPasswordList.Add(PW);
                    }
                }
            }

            #region Ä«¸Þ¶ó º¯°æÀ¸·Î ÀÎÇÑ Profile  - DASHER - Close

            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_REQ_MANUAL_LOGIN)
            {
                // For a manual login, each streaming or HLS media agent of this device that holds
                // a token for the caller's session gets a close request before the login is
                // forwarded.
                List<MediaAgent> lstMA = m_MedProvider.GetMediaAgentWithDeviceUuid(SearchAU.Uuid);
                if (lstMA != null)
                {
                    foreach (MediaAgent MA in lstMA)
                    {
                        if (MA.m_nStreamType == STREAM_TYPE.STREAM_OUT_STREAMING || MA.m_nStreamType == STREAM_TYPE.STREAM_OUT_STREAMING_HLS)
                        {
                            if (MA.m_lstToken != null)
                            {
                                // The token list is copied to an array under its lock, so the loop
                                // iterates that copy rather than the live list.
                                lock (MA.m_lstToken)
                                {
                                    MediaToken[] arToken = new MediaToken[MA.m_lstToken.Count];
                                    MA.m_lstToken.CopyTo(arToken);
                                    foreach (MediaToken Token in arToken)
                                    {
                                        if (Token.m_nSessID == ReqObj.m_nSessID)
                                        {
                                            CommonLib.Control.MediaReq CloseSess = new CommonLib.Control.MediaReq();
                                            CloseSess.m_nMediaID = Token.m_nMediaID;
                                            CloseSess.ParentUuid = MA.m_DeviceUuid;
                                            CloseSess.Uuid = MA.m_CamUuid;
                                            CloseSess.m_nProfile = MA.m_nVideoProfile;	// VIDEO_PROFILE
                                            CloseSess.m_nAgentMID = MA.m_nAgentMID;
                                            CloseSess.m_nStreamType = MA.m_nStreamType;
                                            CloseSess.m_nPtclType = MA.m_nPtclType;
                                            // The close request reuses the caller's session ID,
                                            // takes a fresh sequence ID and sets m_nParam to
                                            // CHANGE_PARAM_PROFILE; its return value is not
                                            // checked.
                                            RequestObj Req = new RequestObj(CommonLib.REQ_TYPE.REQ_CLOSE_SESS);
                                            Req.m_nSeqID = this.GetNextSeqID();
                                            Req.m_nParam = (int)(CommonLib.CHANGE_PARAM.CHANGE_PARAM_PROFILE);
                                            Req.m_nSessID = ReqObj.m_nSessID;  // PEER session
                                            Req.m_lstData.Add(CloseSess);
                                            m_MedProvider.Req_MediaClose(Req);       // Á¤»ó Close
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion
            // Every path that gets past the invalid-UUID checks ends here at the device manager.
            return RequestEx(ref ReqObj, MAN_TYPE.DEVICE_MANAGER);
        }

        int Req_MediaControl(CommonLib.RequestObj ReqObj)
        {
            // Control requests go to the media provider unchanged.
            return m_MedProvider.Req_MediaControl(ReqObj);
        }
        int Req_MediaTalk(CommonLib.RequestObj ReqObj)
        {
            // Talk requests go to the device manager unchanged.
            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
        }
        int Req_DeviceRecord(CommonLib.RequestObj ReqObj)
        {
            MediaCtrl MediaCtrl = (CommonLib.Control.MediaCtrl)ReqObj.m_lstData[0];

            CommonLib.BaseUnit CamInfo = m_DataCenter.GetChannel(MediaCtrl.Uuid);
            // The target must exist and be a camera channel; otherwise the reply is an invalid
            // UUID and nothing is forwarded.
            if (CamInfo == null || CamInfo.ChannelType != CHANNEL_TYPE.DT_CH_CAMERA)
            {
                ReqObj.m_nResCode = CommonLib.RES_CODE.RES_OBJECT_UUID_INVALID;
                return OnResponseEx(ReqObj);
            }

            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
        }

        int Req_SwUpload(CommonLib.RequestObj ReqObj)
        {
            CommonLib.Control.SwUpgrade UploadInfo = (CommonLib.Control.SwUpgrade)ReqObj.m_lstData[0];

            // Both sides are compared as int because m_nResCode is matched against a RESVC_CODE
            // value. A request already marked LDAP-disconnected is answered without forwarding.
            if ((int)ReqObj.m_nResCode == (int)(CommonLib.RESVC_CODE.LDAP_IS_DISCONNECT))
            {
                return OnResponseEx(ReqObj);
            }

            // An upload with channel type DT_CH_NONE is answered as it arrived, with its current
            // result code.
            if (UploadInfo.m_nChannelType == CommonLib.CHANNEL_TYPE.DT_CH_NONE)
            {
                return OnResponseEx(ReqObj);
            }

            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
        }

        /// <summary>
        /// Accepts only a payload whose exact runtime type is CfgInitilize, so a subclass is
        /// refused too. It then stops the service; the return code is the only result, with no
        /// OnResponseEx.
        /// </summary>
        int Req_ConfigInitialize(CommonLib.RequestObj ReqObj)
        {
            // ¿øº¹
            if (ReqObj.m_lstData[0].GetType() != typeof(CommonLib.Control.CfgInitilize))
            {
                return (int)CommonLib.RES_CODE.RES_INVALID_DATA;
            }

            this.StopService();

            return (int)CommonLib.RES_CODE.RES_SUCCESS;
        }

        int Req_ConfigImport(CommonLib.RequestObj ReqObj)
        {
            // »èÁ¦ - unknwonÀº Answord°¡ ¾Æ´Ï±ò ¹Ù²î±â¸¸ Çϸé µÉµíÇÔ
            CommonLib.Control.CfgImport Cfg = (CommonLib.Control.CfgImport)ReqObj.m_lstData[0];

            // Channel type DT_CH_NONE stands for the whole configuration. The service-stop handler
            // runs with a fresh request, the service itself is then stopped, and only a success
            // code is returned.
            if (Cfg.m_nChannelType == CommonLib.CHANNEL_TYPE.DT_CH_NONE)
            {
                // All ALL
                Req_ServiceStop(new RequestObj(CommonLib.REQ_TYPE.REQ_SERVICE_STOP));
                this.StopService();
                return (int)CommonLib.RES_CODE.RES_SUCCESS;
            }
            // Any other channel type is forwarded to the device manager.
            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
        }

        /// <summary>
        /// Export requests are forwarded unchanged to the device manager; the cast below requires a
        /// CfgExport as first element.
        /// </summary>
        int Req_ConfigExport(CommonLib.RequestObj ReqObj)
        {
            // »èÁ¦ - unknwonÀº Answord°¡ ¾Æ´Ï±ò ¹Ù²î±â¸¸ Çϸé µÉµíÇÔ
            CommonLib.Control.CfgExport Cfg = (CommonLib.Control.CfgExport)ReqObj.m_lstData[0];

            // µ¥ÀÌÅÍ µè°í¿À±â.
            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
        }

        /// <summary>
        /// RTSP authentication is passed to the media provider through RequestEx.
        /// </summary>
        int Req_RtspAuthority(CommonLib.RequestObj ReqObj)
        {
            // rtspÀÎÁõÂÊÀº ¿©·Á¸².. ÀÎÁõÀº ÁøÇàÇÏµÇ 
            /// rtspÀÎÁõÂÊÀº ÀÖ°í »ç¿ëÀÚÀÎÁõÀº ¾øÀ¸¹Ç·Î, ÇöÀç´Â ÀÎÁõ½ÇÆÐ¹ÝÈ¯ÇÏµµ·Ï ÇÕ´Ï´Ù.
            //RTSP_OK (0)
            //RTSP_UNAUTHORIZED (1)
            //RTSP_ERROR_RESPONSE (2)

            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.MEDIA_PROVIDER);
        }

        int Req_GetSnmp(CommonLib.RequestObj ReqObj)
        {
            // SNMP reads go to the device manager; Res_GetSnmp passes the reply back unchanged.
            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
        }

        int Res_GetSnmp(CommonLib.RequestObj ReqObj)
        {
            return OnResponseEx(ReqObj);
        }

        int Req_RtspInfo(CommonLib.RequestObj ReqObj)
        {
            // Checks only that the camera UUID in the RtspInfo payload names a known channel, and
            // returns the result code without sending a reply.
            RtspInfo lstRequests = (RtspInfo)ReqObj.m_lstData[0];

            CommonLib.BaseUnit channelInfo = m_DataCenter.GetChannel(lstRequests.cameraUuid);

            if (channelInfo == null)
            {
                return (int)CommonLib.RES_CODE.RES_OBJECT_UUID_INVALID; // RESVC_STRING_DEVICEUUID_ISNULL	
            }

            return (int)CommonLib.RES_CODE.RES_SUCCESS;
        }

        int Req_DdnsRegister(CommonLib.RequestObj ReqObj)
        {
            // DDNS registration is forwarded to the media provider.
            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.MEDIA_PROVIDER);
        }
        int Req_MediaServerConfig(CommonLib.RequestObj ReqObj)
        {
            // Device scan and IP install requests are converted into REQ_MEDIA_SERVER_CONFIG
            // requests. Direct media server configuration requests get their XML payload adjusted
            // per m_nMsCommand; all of these end at the device manager.
            switch (ReqObj.m_nCommand)
            {
                case CommonLib.REQ_TYPE.REQ_DEVICE_AUTO_SCAN:
                    {
                        DeviceIpScan devIPScan = (DeviceIpScan)ReqObj.m_lstData[0];

                        // The command and sub-command numbers are fixed values set as they stand.
                        MediaServerConfig tmpMsCfg = new MediaServerConfig();
                        tmpMsCfg.m_nMsCommand = 31;//Ä·Ä¶°í Å½»ö
                        tmpMsCfg.m_nMsSubCommand = 7;

                        // The scan request is converted to an AutoScan object and carried as XML
                        // in m_strXmlData.
                        AutoScan tmpScan = ConvertLib.MediaServerConverter.ConvDeviceIpScanMS(devIPScan);

                        tmpMsCfg.m_strXmlData = XMLSerializeManager.SerializeString<AutoScan>(tmpScan);

                        // The forwarded request is a new object holding only the wrapped config;
                        // the sequence ID, session ID and requestor of ReqObj are not copied into
                        // it.
                        RequestObj newRequestObj = new RequestObj(REQ_TYPE.REQ_MEDIA_SERVER_CONFIG); // ³»ÆîÆ®·Î°¡¾ßµÊ	

                        tmpMsCfg.Uuid = devIPScan.Uuid;
                        newRequestObj.m_lstData.Add(tmpMsCfg);
                        return RequestEx(ref newRequestObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
                    }
                case CommonLib.REQ_TYPE.REQ_DEVICE_IP_INSTALL:
                    {
                        // IP install follows the same path as the scan above, with its own fixed
                        // command pair and converter.
                        DeviceIpInstall devIpInstall = (DeviceIpInstall)ReqObj.m_lstData[0];
                        MediaServerConfig tmpMsCfg = new MediaServerConfig();
                        tmpMsCfg.m_nMsCommand = 32;
                        tmpMsCfg.m_nMsSubCommand = 22;
                        MsDeviceIpInstall tmpMSDevIpInstall = ConvertLib.MediaServerConverter.ConvertMsDeviceIpInstall(devIpInstall);
                        tmpMsCfg.m_strXmlData = XMLSerializeManager.SerializeString<MsDeviceIpInstall>(tmpMSDevIpInstall);

                        RequestObj newRequestObj = new RequestObj(REQ_TYPE.REQ_MEDIA_SERVER_CONFIG); // ³»ÆîÆ®·Î°¡¾ßµÊ
                        tmpMsCfg.Uuid = devIpInstall.Uuid;
                        newRequestObj.m_lstData.Add(tmpMsCfg);
                        return RequestEx(ref newRequestObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
                    }
                case CommonLib.REQ_TYPE.REQ_MEDIA_SERVER_CONFIG:
                    {
                        if (ReqObj.m_nSubCommand == CommonLib.SUB_REQ_TYPE.SUB_REQ_GET_DEVICE_SCHEDULE)
                        {
                            // Schedule reads are not forwarded as such: one schedule request is
                            // issued per ONVIF recorder, and 0 is returned with no reply to
                            // ReqObj. Every channel in the recorder list must be a Recorder for
                            // the cast in FindAll.
                            List<CommonLib.BaseUnit> lstRecorders = m_DataCenter.GetChannelList(CommonLib.CHANNEL_TYPE.DT_CH_RECORDER).FindAll(obj => { return ((CommonLib.Channels.Recorder)obj).RecorderType == CommonLib.RECORDER_TYPE.RECORDER_TYPE_ONVIF; });
                            foreach (CommonLib.Channels.BaseComponent Rec in lstRecorders)
                            {
                                this.Req_GetMediaServerSchedule(Rec.Uuid); //·¹Äڴ崩±¸/mep_GetDeviceSchedule
                            }
                            return 0;
                        }
                        else
                        {
                            // Other requests carry a MediaServerConfig whose m_nMsCommand and
                            // m_nMsSubCommand select the payload rewrite below; command values not
                            // listed are forwarded untouched.
                            MediaServerConfig databuf = (MediaServerConfig)ReqObj.m_lstData[0];

                            if (databuf.m_nMsCommand == 8)//·¹Äڴ崩±¸/dgt_set_recorder_info
                            {
                                if (databuf.m_nMsSubCommand == 61)
                                {
                                    if (databuf.m_strXmlData != null)
                                    {
                                        // For this command pair, the first RecordInfo entry has
                                        // its encryption key decrypted with StrongPW before the
                                        // list is serialized back. An empty key is left as it is.
                                        ObjectList objList = XMLSerializeManager.DeserializeObject<ObjectList>(databuf.m_strXmlData);

                                        RecordInfo tmpRecInfo = objList.RecordInfo[0];//·¹Äڴ崩±¸/dgt_oid_set_recorder_info_param/ set_recorder_info
                                        if (tmpRecInfo != null)
                                        {
                                            if (!string.IsNullOrEmpty(tmpRecInfo.RecEncryptKey))
                                            {
                                                CommonLib.StrongPW SPW = new CommonLib.StrongPW();
                                                tmpRecInfo.RecEncryptKey = SPW.DecryptPW(SPW.GetByte(tmpRecInfo.RecEncryptKey));
                                            }
                                            databuf.m_strXmlData = XMLSerializeManager.SerializeString<ObjectList>(objList);
                                        }
                                    }
                                }
                                else if (databuf.m_nMsSubCommand == 70)
                                {
                                    if (databuf.m_strXmlData != null)
                                    {
                                        ObjectList objList = XMLSerializeManager.DeserializeObject<ObjectList>(databuf.m_strXmlData);

                                        // SSL settings are checked only when the first entry asks
                                        // for SSL and m_nParam is 0; otherwise the XML is
                                        // forwarded as it came.
                                        if (objList.MsSSLCfg != null && objList.MsSSLCfg.Length > 0)
                                        {
                                            MsSSLCfg mssl = new MsSSLCfg();//·¹Äڴ崩±¸/dgt_set_ssl_oid_config/ ssl_config
                                            mssl = objList.MsSSLCfg[0];

                                            if (mssl.UseSSL != 0 && ReqObj.m_nParam == 0)
                                            {
                                                // The first management server channel decides. If it
                                                // does not use SSL, the request is lowered to UseSSL
                                                // 0 and logged.
                                                CommonLib.Channels.ManagementServer ms = (CommonLib.Channels.ManagementServer)m_DataCenter.GetChannelList(CommonLib.CHANNEL_TYPE.MANAGEMENT_SERVER)[0];
                                                if (ms.NetInfo.m_bUseSSL == false)
                                                {
                                                    //VMSÀÇ SSL»ç¿ëÀ¯¹«¿¡ µû¶ó Áö¿ø°¡ ³ªµÚ´Ù.
                                                    mssl.UseSSL = 0;
                                                    LogManager.OutputDebugString(1, this, string.Format("[ERROR] [CMD({0}/{1}) VNP_CMD({2}/{3}),SEQ({4}),SessID({5}),ReqMan({6})] : UUID({7}) Can not use SSL, Server Not Use SSL)", 
                                                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, databuf.m_nMsCommand, databuf.m_nMsSubCommand, ReqObj.m_nSeqID, ReqObj.m_nSessID, ReqObj.PeekLastManType(), databuf.Uuid));
                                                }
                                                else
                                                {
                                                    // With server SSL on, the certificate file is read
                                                    // whole into m_btMsBinaryData and its length stored
                                                    // in CertFileSize. A missing file lowers the request
                                                    // to UseSSL 0 instead.
                                                    if (File.Exists(CommonLib.DEF_VALUE.CERTIFICATION_FILENAME) == true)
                                                    {
                                                        FileInfo fInfo = new FileInfo(DEF_VALUE.CERTIFICATION_FILENAME);
                                                        // Convert.ToUInt32 throws OverflowException for a
                                                        // file of 4 GiB or more.
                                                        mssl.CertFileSize = Convert.ToUInt32(fInfo.Length);

                                                        using (FileStream stream = new FileStream(DEF_VALUE.CERTIFICATION_FILENAME, FileMode.Open, FileAccess.Read))
                                                        using (BinaryReader br = new BinaryReader(stream))
                                                            databuf.m_btMsBinaryData = br.ReadBytes((Int32)stream.Length);
                                                    }
                                                    else
                                                    {
                                                        mssl.UseSSL = 0;
                                                        LogManager.OutputDebugString(1, this, string.Format("[ERROR] [CMD({0}/{1}) VNP_CMD({2}/{3}),SEQ({4}),SessID({5}),ReqMan({6})] : UUID({7}) Can not use SSL, Can not find Certification file)",
                                                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, databuf.m_nMsCommand, databuf.m_nMsSubCommand, ReqObj.m_nSeqID, ReqObj.m_nSessID, ReqObj.PeekLastManType(), databuf.Uuid));
                                                    }
                                                }
                                                // objList is serialized back into m_strXmlData after
                                                // the SSL checks, whichever branch ran.
                                                databuf.m_strXmlData = XMLSerializeManager.SerializeString<ObjectList>(objList);
                                            }
                                        }
                                        else
                                        {
                                            // Without SSL entries, the payload is only logged and
                                            // still forwarded unchanged.
                                            LogManager.OutputDebugString(1, this, string.Format("[ERROR] [CMD({0}/{1}) VNP_CMD({2}/{3}),SEQ({4}),SessID({5}),ReqMan({6})] : UUID({7}) No SSLCfg data)",
                                                        ReqObj.m_nCommand, ReqObj.m_nSubCommand, databuf.m_nMsCommand, databuf.m_nMsSubCommand, ReqObj.m_nSeqID, ReqObj.m_nSessID, ReqObj.PeekLastManType(), databuf.Uuid));
                                        }
                                    }
                                }
                            }
                            else if (databuf.m_nMsCommand == 35)//¿©°¡ swupgrade
                            {
                                // The same OID step runs here and for commands 111 and 112, each
                                // with its own payload type. DbGuid must parse as a GUID; if that
                                // channel exists and holds an OID temp parameter, the OID is
                                // written into the payload.
                                if (databuf.m_strXmlData != null)
                                {
                                    MsSwUpgrade SwUpgrade = XMLSerializeManager.DeserializeObject<MsSwUpgrade>(databuf.m_strXmlData);
                                    System.Guid CamUuid;
                                    if (System.Guid.TryParse(SwUpgrade.DbGuid, out CamUuid))
                                    {
                                        CommonLib.BaseUnit Cam = (CommonLib.BaseUnit)m_DataCenter.GetChannel(CamUuid);
                                        string strOID = null;
                                        // A missing channel or missing OID leaves the XML
                                        // unchanged, and the request still goes to the device
                                        // manager.
                                        if (Cam != null && Cam.m_lstTempParam.TryGetValue(TEMP_PARAM_KEY.OID, out strOID))
                                        {
                                            SwUpgrade.OID = strOID;
                                            databuf.m_strXmlData = XMLSerializeManager.SerializeString<MsSwUpgrade>(SwUpgrade);
                                        }
                                    }
                                    else
                                    {
                                        // An unparsable DbGuid ends the request here with
                                        // RES_VALUE_INVALID_DATA.
                                        ReqObj.m_nResCode = RES_CODE.RES_VALUE_INVALID_DATA;
                                        LogManager.OutputDebugString(3, this, string.Format("[ERROR] Req_MediaServerConfig UUID({0}), CMD({1}) RES({2}) CamUuid({3}) - invalid uuid", databuf.Uuid, databuf.m_nMsCommand, ReqObj.m_nResCode, SwUpgrade.DbGuid));
                                        return OnResponseEx(ReqObj);
                                    }
                                }
                                else
                                {
                                    // A null XML payload is refused the same way.
                                    ReqObj.m_nResCode = RES_CODE.RES_VALUE_INVALID_DATA;
                                    LogManager.OutputDebugString(3, this, string.Format("[ERROR] Req_MediaServerConfig UUID({0}), CMD({1}) RES({2}) - xml binary is null", databuf.Uuid, databuf.m_nMsCommand, ReqObj.m_nResCode));
                                    return OnResponseEx(ReqObj);
                                }
                            }
                            else if (databuf.m_nMsCommand == 111)
                            {
                                //     ´ÜÀÏÀåºñ
                                if (databuf.m_strXmlData != null)
                                {
                                    // Same OID step as above, for an MsCamCfgImport payload.
                                    MsCamCfgImport MsCamConfig = XMLSerializeManager.DeserializeObject<MsCamCfgImport>(databuf.m_strXmlData);
                                    System.Guid CamUuid;
                                    if (System.Guid.TryParse(MsCamConfig.DbGuid, out CamUuid))
                                    {
                                        CommonLib.BaseUnit Cam = (CommonLib.BaseUnit)m_DataCenter.GetChannel(CamUuid);
                                        string strOID = null;
                                        if (Cam != null && Cam.m_lstTempParam.TryGetValue(TEMP_PARAM_KEY.OID, out strOID))
                                        {
                                            MsCamConfig.OID = strOID;
                                            databuf.m_strXmlData = XMLSerializeManager.SerializeString<MsCamCfgImport>(MsCamConfig);
                                        }
                                    }
                                    else
                                    {
                                        ReqObj.m_nResCode = RES_CODE.RES_VALUE_INVALID_DATA;
                                        LogManager.OutputDebugString(3, this, string.Format("[ERROR] Req_MediaServerConfig UUID({0}), CMD({1}) RES({2}) CamUuid({3}) - invalid uuid", databuf.Uuid, databuf.m_nMsCommand, ReqObj.m_nResCode, MsCamConfig.DbGuid));
                                        return OnResponseEx(ReqObj);
                                    }
                                }
                                else
                                {
                                    ReqObj.m_nResCode = RES_CODE.RES_VALUE_INVALID_DATA;
                                    LogManager.OutputDebugString(3, this, string.Format("[ERROR] Req_MediaServerConfig UUID({0}), CMD({1}) RES({2}) - xml binary is null", databuf.Uuid, databuf.m_nMsCommand, ReqObj.m_nResCode));
                                    return OnResponseEx(ReqObj);
                                }
                            }
                            else if (databuf.m_nMsCommand == 112)
                            {
                                //     ´ÜÀÏÀåºñ
                                if (databuf.m_strXmlData != null)
                                {
                                    // Same OID step, for an MsCamCfgExport payload.
                                    MsCamCfgExport MsCamConfig = XMLSerializeManager.DeserializeObject<MsCamCfgExport>(databuf.m_strXmlData);
                                    System.Guid CamUuid;
                                    if (System.Guid.TryParse(MsCamConfig.DbGuid, out CamUuid))
                                    {
                                        CommonLib.BaseUnit Cam = (CommonLib.BaseUnit)m_DataCenter.GetChannel(CamUuid);
                                        string strOID = null;
                                        if (Cam != null && Cam.m_lstTempParam.TryGetValue(TEMP_PARAM_KEY.OID, out strOID))
                                        {
                                            MsCamConfig.OID = strOID;
                                            databuf.m_strXmlData = XMLSerializeManager.SerializeString<MsCamCfgExport>(MsCamConfig);
                                        }
                                    }
                                    else
                                    {
                                        ReqObj.m_nResCode = RES_CODE.RES_VALUE_INVALID_DATA;
                                        LogManager.OutputDebugString(3, this, string.Format("[ERROR] Req_MediaServerConfig UUID({0}), CMD({1}) RES({2}) CamUuid({3}) - invalid uuid", databuf.Uuid, databuf.m_nMsCommand, ReqObj.m_nResCode, MsCamConfig.DbGuid));
                                        return OnResponseEx(ReqObj);
                                    }
                                }
                                else
                                {
                                    ReqObj.m_nResCode = RES_CODE.RES_VALUE_INVALID_DATA;
                                    LogManager.OutputDebugString(3, this, string.Format("[ERROR] Req_MediaServerConfig UUID({0}), CMD({1}) RES({2}) - xml binary is null", databuf.Uuid, databuf.m_nMsCommand, ReqObj.m_nResCode));
                                    return OnResponseEx(ReqObj);
                                }
                            }

                            // Every case that did not return early forwards the rewritten or
                            // untouched ReqObj to the device manager.
                            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
                        }
                    }
                default:
                    {
                        // Other commands are forwarded unchanged.
                        return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
                    }
            }
        }

        int Res_MediaServerConfig(CommonLib.RequestObj ResObj)
        {
            {
                // Reads the sub-command of the first MediaServerConfig in the reply. Schedule
                // replies go to Res_GetMediaServerSchedule, and all others are passed back with
                // OnResponseEx.
                VNPE_SUB_COMMAND_ID subCommand = (VNPE_SUB_COMMAND_ID)((MediaServerConfig)(ResObj.m_lstData[0])).m_nMsSubCommand;

                if (subCommand == VNPE_SUB_COMMAND_ID.VNPE_SUB_GET_DASH_SCHEDULE)  //·¹Äڴ崩±¸/MSC_GET_DASH_INFO
                {
                    return Res_GetMediaServerSchedule(ResObj);
                }
                return OnResponseEx(ResObj);
            }

        }

        int Req_Defog(CommonLib.RequestObj ReqObj)
        {
            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
        }

        int Req_VideoProfile(CommonLib.RequestObj ReqObj)
        {
            // For each UUID in m_lstUuid, the video profiles of matching cameras are appended to
            // m_lstProfile, and the filled request is sent back as the reply.
            CommonLib.Control.VideoProfile VideoProfile = (CommonLib.Control.VideoProfile)ReqObj.m_lstData[0];

            // devIdÀÇ ÇÁ·ÎÆÄÀÏÀ» ¸ðµÎ Ãâ·Â
            foreach (Guid uuid in VideoProfile.m_lstUuid)
            {
                // An empty UUID or the media gateway UUID selects all of the gateway's cameras.
                // The break then ends the loop, so UUIDs listed after it are not processed.
                if (uuid == Guid.Empty || uuid == LogLib.GlobalValue.MediaGatewayUuid)
                {//Camera Only
                    List<CommonLib.BaseUnit> lstTmpCamera = m_DataCenter.GetChannelWithSubChannels(LogLib.GlobalValue.MediaGatewayUuid).FindAll(obj =>
                    {
                        // Cameras with bit 0 of Capability set are left out; for example,
                        // Capability 3 is excluded and 2 is kept.
                        if (obj.ChannelType == CommonLib.CHANNEL_TYPE.DT_CH_CAMERA && (((long)obj.Capability & 1L) != 1L)) return true;
                        return false;
                    });
                    foreach (CommonLib.Channels.Camera Cam in lstTmpCamera)
                    {
                        // Only cameras with bit 0 of Status set and a runtime type of exactly
                        // CameraEx add their profiles.
                        if (((long)Cam.Status & 1L) == 1L
                            && Cam.GetType() == typeof(DataCenterLib.CameraEx))
                        {
                            VideoProfile.m_lstProfile.AddRange(((DataCenterLib.CameraEx)Cam).GetAllVideoProfileInfos());
                        }
                    }
                    break;
                }
                else
                {
                    CommonLib.BaseUnit tmpUnit = m_DataCenter.GetChannel(uuid);
                    if (tmpUnit != null)
                    {
                        // A component adds the profiles of its CameraEx sub-channels, and a camera
                        // channel adds its own; an unknown UUID adds nothing.
                        if (tmpUnit.DataType == CommonLib.DATA_TYPE.DT_COMPONENT)
                        {
                            List<BaseUnit> subCamList = new List<BaseUnit>();
                            m_DataCenter.GetSubChannels(uuid, ref subCamList);
                            foreach (BaseUnit subCam in subCamList)
                            {
                                if (subCam.GetType() == typeof(DataCenterLib.CameraEx))
                                {
                                    VideoProfile.m_lstProfile.AddRange(((DataCenterLib.CameraEx)subCam).GetAllVideoProfileInfos());
                                }
                            }
                        }
                        if (tmpUnit.ChannelType == CommonLib.CHANNEL_TYPE.DT_CH_CAMERA && tmpUnit.GetType() == typeof(DataCenterLib.CameraEx))
                        {
                            VideoProfile.m_lstProfile.AddRange(((DataCenterLib.CameraEx)tmpUnit).GetAllVideoProfileInfos());
                        }
                    }
                }

            }

            // The reply is sent even when no profile was found.
            return OnResponseEx(ReqObj);
        }

        int Req_DeviceAutoScan(CommonLib.RequestObj ReqObj)
        {
            var reqData = (CommonLib.Control.DeviceIpScan)ReqObj.m_lstData[0];
            // A scan with no target UUID goes to the device manager as it is; a scan with a UUID
            // is turned into a media server config request.
            if (reqData.Uuid == System.Guid.Empty)
            {
                return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
            }
            return Req_MediaServerConfig(ReqObj);
        }

        int Req_DeviceIpInstall(CommonLib.RequestObj ReqObj)
        {
            var reqData = (CommonLib.Control.DeviceIpInstall)ReqObj.m_lstData[0];

            // Only the INSTALL_IP sub-command takes the media server config path. Other
            // sub-commands go to the device manager unchanged, though the first element must still
            // be a DeviceIpInstall for the cast above.
            if (ReqObj.m_nSubCommand == CommonLib.SUB_REQ_TYPE.SUB_REQ_TYPE_INSTALL_IP)
            {
                return Req_MediaServerConfig(ReqObj);
            }

            return RequestEx(ref ReqObj, CommonLib.MAN_TYPE.DEVICE_MANAGER);
        }
        #endregion
    }
}
