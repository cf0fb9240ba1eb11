/*
 * Accepts client connections and wraps each one in a ControlSession or a MediaSession, depending
 * on the session type given at construction. The SSL constructor is used when the protocol is TCP
 * over SSL. Each session gets the request delegate and is registered before its OnAccepted runs.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography;

using LogLib;
using CommonLib;
using IManager = CommonLib.IManager;
using NetworkLib;

namespace DllCsServerMan
{
	class ConsoleAcceptor : BaseAcceptor
	{
		/// <summary>
		/// Passed unchanged to every session created here.
		/// </summary>
		CommonLib.IManager.DeleRequest	D_Request;

		public ConsoleAcceptor(Type SessionType, NetworkLib.PROTOCOL_TYPE nPtclType, int nPort, CommonLib.IManager.DeleRequest _Request)
		{
			Init(SessionType, nPtclType, null, nPort);
			this.D_Request = _Request;		
		}

        public ConsoleAcceptor(Type SessionType, NetworkLib.PROTOCOL_TYPE nPtclType, int nPort, CommonLib.IManager.DeleRequest _Request, string strSslCerti, string strSslCertiPassword)
        {
            Init(SessionType, nPtclType, null, nPort, strSslCerti, strSslCertiPassword);
            this.D_Request = _Request;
        }

        protected override void OnAccepted(AcceptInfo Info)
        {
            BaseSession pSession = null;
            try
            {
                // Any other session type set in Init creates no session for the accepted
                // connection.
                if (SessionType == typeof(ControlSession))
                {
                    byte[] abytRand = new byte[2];
                    using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                    {
                        rng.GetBytes(abytRand);
                    }
                    // Two random bytes give 0 to 65535, and the modulus maps 65535 to 0, so nRand
                    // ranges from 0 to 65534. Example: bytes reading as 3 add 0x00030000 to the
                    // session id.
                    int nRand = BitConverter.ToUInt16(abytRand, 0) % ((1 << 16) - 1);

                    if (Info.m_nPtclType == PROTOCOL_TYPE.PTCL_TCP_SSL)
                    {
                        pSession = new ControlSession(this.D_Request, Info.m_Client, Info.m_SslClient);
                    }
                    else
                    {
                        pSession = new ControlSession(this.D_Request, Info.m_Client);
                    }
                    pSession.nSessID += (uint)(nRand << 16);
                    // Registering first means the session is already tracked when its OnAccepted
                    // runs.
                    this.AddSession(pSession);
                    pSession.OnAccepted();
                }
                else if (SessionType == typeof(MediaSession))
                {
                    if (Info.m_nPtclType == PROTOCOL_TYPE.PTCL_TCP_SSL)
                    {
                        pSession = new MediaSession(this.D_Request, Info.m_Client, Info.m_SslClient);
                    }
                    else
                    {
                        pSession = new MediaSession(this.D_Request, Info.m_Client);
                    }
                    this.AddSession(pSession);
                    pSession.OnAccepted();
                }
            }
            catch (Exception e)
            {
                // Only a session that was actually constructed is disposed; the exception is
                // logged to file, not rethrown.
                LogManager.OutputDebugString("[EXCEPTION] ConsoleAcceptor.OnAccepted : " + e.Message, SUB_LOG_TYPE.LOG_TYPE_FILE);
                if (pSession != null)
                    pSession.Dispose();
            }
        }
	}
}
