using System;
using System.Security.Cryptography;
using System.Text;

using CommonLib;
using CommonLib.IManager;
using CommonLib.Control;
using DataCenterLib;
using NetworkLib;
using LogLib;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RtspServer.Tests")]

namespace DllRtspServerMan
{
    ///<summary>
    /// The RTSP server: an RtspSession for each client on RtspPort. The sessions' requests go to the
    /// system (the hub); what the hub answers later (replies), its events and the media of TCP
    /// sessions come back here and go to the session of their m_nSessID.
    ///
    /// Answered here, at once, as the sessions read them back:
    /// DC_REQ_GET (the camera from the data center) and DC_CM_RTSP_AUTHORITY_GET (the digest check
    /// against RtspUser/RtspPassword of the settings).
    ///</summary>
    public class RtspServerMan : BaseMan
    {
        private MGDataCenter m_DataCenter;
        private NetServerMan m_ServerMan = new NetServerMan();

        public RtspServerMan(MGDataCenter dc)
        {
            m_DataCenter = dc;
            m_nManType = MAN_TYPE.MD_MAN;
            AddInput(new ISystemInput(this));
        }

        public override int StartService()
        {
            int nPort = SystemConfig.GetValue("RtspPort", 554);
            m_ServerMan.AddAcceptor(new RtspAcceptor(typeof(RtspSession), PROTOCOL_TYPE.TCP, nPort, new DeleRequest(Request)));
            m_ServerMan.StartListen();
            LogManager.OutputDebugString(LOG_TYPE.INFO, this, String.Format("[INFO] RtspServerMan : listening on {0}", nPort));
            return base.StartService();
        }

        public override int StopService()
        {
            m_ServerMan.StopListen();
            m_ServerMan.DeleteAcceptorAll();
            return base.StopService();
        }

        /// <summary>
        /// A session's request: answered here or passed to the hub; the hub's return value goes back
        /// to the session.
        /// </summary>
        public override int Request(ref RequestObj ReqObj)
        {
            switch (ReqObj.m_nCommand)
            {
                case REQ_TYPE.DC_REQ_GET:
                    return Req_GetInfo(ReqObj);
                case REQ_TYPE.DC_CM_RTSP_AUTHORITY_GET:
                    return Req_RtspAuthority(ReqObj);
                case REQ_TYPE.DC_CM_AUTHORITY_GET:
                    // The search authority is the camera's device's; its release is the search's close.
                    BaseObj pUnit = m_DataCenter.GetChannel(ReqObj.m_lstData[0].Uuid);
                    if (pUnit != null)
                        ((SearchAuthority)ReqObj.m_lstData[0]).Uuid = pUnit.ParentUuid;
                    if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.DC_CM_RELEASE_AUTH)
                        ReqObj.m_nCommand = REQ_TYPE.CMD_SEARCH_CLOSE;
                    break;
            }
            return RequestEx(ref ReqObj, MAN_TYPE.MAN_SYSTEM);
        }

        /// <summary>
        /// DC_REQ_GET/SREQ_GET_INFO: the unit asked for (item 0) is replaced by the camera the data
        /// center holds.
        /// </summary>
        private int Req_GetInfo(RequestObj ReqObj)
        {
            BaseUnit pCamera = m_DataCenter.GetChannel(ReqObj.m_lstData[0].Uuid);
            if (pCamera == null)
                return (int)RES_CODE.RES_OBJECT_UUID_INVALID;
            ReqObj.m_lstData[0] = pCamera;
            return (int)RES_CODE.RES_SUCCESS;
        }

        /// <summary>
        /// RFC 2617 digest without qop: response = MD5(MD5(user:realm:password):nonce:MD5(method:uri)).
        /// </summary>
        private int Req_RtspAuthority(RequestObj ReqObj)
        {
            RtspAuthority auth = (RtspAuthority)ReqObj.m_lstData[0];
            string strUser = SystemConfig.GetValue("RtspUser", "");
            if (strUser == "" || auth.username != strUser)
                return (int)RES_CODE.ERR_AUTHORITY;
            string strHA1 = MD5Hex(strUser + ":" + auth.realm + ":" + SystemConfig.GetValue("RtspPassword", ""));
            string strHA2 = MD5Hex(auth.command + ":" + auth.uri);
            return String.Compare(MD5Hex(strHA1 + ":" + auth.nonce + ":" + strHA2), auth.response, true) == 0 ? (int)RES_CODE.RES_SUCCESS : (int)RES_CODE.ERR_AUTHORITY;
        }

        internal static string MD5Hex(string strText)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(strText))).Replace("-", "").ToLowerInvariant();
        }

        public override int OnResponse(RequestObj ResObj)
        {
            RtspSession pSess = m_ServerMan.GetSession(ResObj.m_nSessID) as RtspSession;
            return pSess == null ? -1 : pSess.OnResponse(ResObj);
        }

        public override int OnEvent(EventObj EvtObj)
        {
            RtspSession pSess = m_ServerMan.GetSession(EvtObj.m_nSessID) as RtspSession;
            return pSess == null ? -1 : pSess.OnEvent(EvtObj);
        }

        public override int OnMedia(MediaObj MedObj)
        {
            RtspSession pSess = m_ServerMan.GetSession(MedObj.m_nSessID) as RtspSession;
            return pSess == null ? -1 : pSess.OnMedia(MedObj);
        }
    }

    /// <summary>
    /// The RTSP server's link to the hub: its requests go out through Request, the hub's replies,
    /// events and media come back here.
    /// </summary>
    class ISystemInput : IManInput
    {
        public ISystemInput(BaseMan baseMan)
        {
            m_nManType = MAN_TYPE.MD_MAN;
            m_nDestManType = MAN_TYPE.MAN_SYSTEM;
            m_BaseMan = baseMan;
        }

        public override int OnResponse(RequestObj ResObj)
        {
            return m_BaseMan.OnResponse(ResObj);
        }

        public override int OnEvent(EventObj EvtObj)
        {
            return m_BaseMan.OnEvent(EvtObj);
        }

        public override int OnMedia(MediaObj MedObj)
        {
            return m_BaseMan.OnMedia(MedObj);
        }
    }
}
