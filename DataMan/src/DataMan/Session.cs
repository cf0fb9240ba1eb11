/*
 * Abstract base holding a remote endpoint's address and port, a 16-bit session ID, and a socket
 * connection that subclasses manage.
 */
using System;
using System.Net.Sockets;
using DataMan.Network;

namespace DataMan
{
    abstract class Session
    {
        #region Protected fields

        protected SocketConnection _socketConnection;
        #endregion

        #region Properties

        public String Address { get; set; }

        public Int32 Port { get; set; }

        public UInt16 SessionID { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Stores only the endpoint; SessionID stays zero and _socketConnection null until
        /// assigned.
        /// </summary>
        public Session(String address, Int32 port)
        {
            Address = address;
            Port = port;
        }
        #endregion
    }
}
