/*
 * Base for control connections. It stores credentials, records tick counts for the last send and
 * receive, raises Event and Response to subscribers, and drives a periodic OnTimer callback that
 * subclasses implement. The timer is created stopped. SetTimer starts it firing at once and then
 * every 5000 ms, and KillTimer stops it and blocks until callbacks already running have finished.
 */
using System;
using System.Threading;

namespace DataMan
{
    using global::DataMan.Network;
    using global::DataMan.Utility;
    using global::DataMan.EventArgs;
    using global::DataMan.Structs;
    using global::DataMan.Diagnostics;

    abstract class ControlSession : Session
    {
        /// <summary>
        /// Static, so one lock is shared by every session and timer starts and stops are serialized
        /// across all instances.
        /// </summary>
        private static object _timerLock = new object();

        protected Timer _timer;

        private UInt32 nLastRecvTick = 0;
        private UInt32 nLastSentTick = 0;

        public delegate void DeviceEventSink(DeviceEventArgs e);

        public event DeviceEventSink Event;
        public event DeviceEventSink Response;
        public string UserID { get; set; }
        public string Password { get; set; }
        public bool IsConnect { get { return _socketConnection != null && _socketConnection.IsConnection; } }

        public UInt32 UpdateLastRecvTick()
        {
            nLastRecvTick = Control.GetTickCount();

            return nLastRecvTick;
        }

        public UInt32 GetLastRecvTick()
        {
            return nLastRecvTick;
        }

        public UInt32 UpdateLastSentTick()
        {
            nLastSentTick = Control.GetTickCount();

            return nLastSentTick;
        }

        public UInt32 GetLastSentTick()
        {
            return nLastSentTick;
        }
        
        public ControlSession(string address, int port, string userID, string password) : base(address, port)
        {
            this.UserID = userID;
            this.Password = password;

            if (_timer == null)
            {
                // A Timer built from only a callback does not fire until Change is called, and it
                // passes itself as the callback's argument.
                _timer = new Timer(this.OnTimer);
            }
        }

        protected abstract void OnTimer(object sender);

        protected void FireEvent(DeviceEventArgs e)
        {
            if (this.Event != null)
            {
                this.Event(e);
            }
        }

        protected void FireResponse(DeviceEventArgs e)
        {
            if (this.Response != null)
            {
                this.Response(e);
            }
        }

        protected void SetTimer()
        {
            lock (_timerLock)
            {
                if (_timer == null)
                {
                    // Recreated here because KillTimer sets _timer to null, so a session can be
                    // stopped and started again.
                    _timer = new Timer(this.OnTimer);
                }

                _timer.Change(0, 5000);
            }
        }

        protected void KillTimer()
        {
            lock (_timerLock)
            {
                if (_timer != null)
                {
                    // Dispose(WaitHandle) signals the handle only after any callback in progress
                    // completes, so once KillTimer returns, OnTimer is no longer running. For the
                    // same reason it must not be called from inside OnTimer, where the wait would
                    // never end.
                    WaitHandle obj = new AutoResetEvent(false);

                    _timer.Change(-1, -1);
                    _timer.Dispose(obj);

                    obj.WaitOne(-1, false);
                    obj.Close();

                    _timer = null;
                }
            }
        }
    }
}
