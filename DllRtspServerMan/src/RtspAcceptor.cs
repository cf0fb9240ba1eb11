/*
 * Accepts incoming connections. For each client, when the configured type is RtspSession, it
 * builds a session bound to the request delegate, adds random high bits to its ID, registers it
 * and starts it. Any failure is logged and the session, if already built, is disposed.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;

using CommonLib;
using IManager = CommonLib.IManager;
using NetworkLib;
using LogLib;

namespace DllRtspServerMan
{
    internal class RtspAcceptor : BaseAcceptor
    {
        private IManager.DeleRequest D_Request;

        public RtspAcceptor(Type SessionType, PROTOCOL_TYPE nPtclType, Int32 nPort, IManager.DeleRequest _Request)
        {
            Init(SessionType, nPtclType, null, nPort);
            D_Request = _Request;
        }

        protected override void OnAccepted(AcceptInfo Info)
        {
            BaseSession NewSession = null;
            try
            {
                // For any other session type the connection is accepted without a session being
                // created.
                if (SessionType == typeof(RtspSession))
                {
                    byte[] btRandom = new byte[2];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(btRandom);
                    }

                    NewSession = new RtspSession(D_Request, Info.m_Client);
                    // Two random bytes, read as a UInt16 and taken modulo 65535 (so 65535 becomes
                    // 0), are shifted into the upper 16 bits and added; e.g. a draw of 3 adds
                    // 0x30000 (196,608).
                    NewSession.nSessID = NewSession.nSessID + ((uint)(BitConverter.ToUInt16(btRandom, 0) % 65535) << 16);

                    base.AddSession(NewSession);

                    NewSession.OnAccepted();
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString("[EXCEPTION] RtspAcceptor.OnAccepted : " + ex.Message, SUB_LOG_TYPE.ERROR);

                if (NewSession != null)
                {
                    NewSession.Dispose();
                }
            }
        }
    }
}
