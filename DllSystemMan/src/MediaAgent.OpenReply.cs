using System;
using System.Collections.Generic;
using System.Threading;

using CommonLib;
using CommonLib.Control;
using LogLib;

namespace DllSystemMan
{
    partial class MediaAgent
    {
        /// <summary>
        /// Answers an open. Called with the requester still on the stack, it is the reply to that
        /// requester; called with the device side's reply (the stack emptied before forwarding),
        /// it marks the stream open and sends the controls that waited for it. A failure code
        /// marks the agent closed, so the next open goes to the device again.
        /// </summary>
        public int Res_MediaOpen(RequestObj ResObj)
        {
            if (ResObj.m_lstData.Count == 0)
            {
                return -1;
            }

            MediaReq MedReq = (MediaReq)ResObj.m_lstData[0];

            LogManager.OutputDebugString(LOG_TYPE.LOG_INFO, this,
                (string.Format("6-1-- [RES] [CMD({0}/{1}),SEQ({2}),ReqMan({3}),RES({4})]", ResObj.m_nCommand, ResObj.m_nSubCommand,
                ResObj.m_nSeqID, ResObj.PeekLastManType(), ResObj.m_nResCode) + string.Format(" : MID({0}/{1}),UUID({2})", MedReq.m_nMediaID,
                MedReq.m_nAgentMID, MedReq.Uuid)));

            bool bOpened = true;
            switch (ResObj.m_nResCode)
            {
                case RES_CODE.RES_OK:
                case RES_CODE.IS_SUPPORT_PTZ:
                case RES_CODE.NOT_SUPPORT_PTZ:
                case RES_CODE.IS_PTZ_DROP:
                    break;
                default:
                    bOpened = false;
                    lock (m_lstToken)
                    {
                        m_bMediaOpened = false;
                    }
                    break;
            }

            if (ResObj.PeekLastManType() == MAN_TYPE.MAN_NONE && bOpened)
            {
                List<RequestObj> lstWaiting;
                Monitor.Enter(m_qReqData);
                m_bRecvOpenResponse = true;
                lstWaiting = new List<RequestObj>(m_qReqData);
                m_qReqData.Clear();
                Monitor.Exit(m_qReqData);

                foreach (RequestObj ReqObj in lstWaiting)
                {
                    Req_MediaControl(ReqObj);
                }
            }

            // The requester learns the camera (whether it can listen, RtspSession), as
            // MediaProvider.Res_MediaOpen adds it to the device's reply.
            if (ResObj.PeekLastManType() != MAN_TYPE.MAN_NONE)
                ResObj.m_lstData.Add(m_DataCenter.GetChannel(MedReq.Uuid));
            return m_ISysMan.OnResponseEx(ResObj);
        }
    }
}
