/*
 * Base for control-channel sessions. It adds user credentials and an object id, and reads
 * connection state from the inherited socket connection. It keeps two multicast handler lists that
 * derived classes raise through FireEvent and FireResponse, and tick stamps of the last receive
 * and send. It owns a System.Threading.Timer whose callback is the abstract OnTimer: derived
 * classes start it with SetTimer and stop it with KillTimer, and the next SetTimer after a kill
 * builds a new timer.
 */
using System;
using System.Threading;
using DataManMS.EventArgs;
using DataManMS.Utility;

namespace DataManMS
{
    abstract class ControlSession : Session
    {
        public delegate void DeviceEventSink(DeviceEventArgs e);
        DeviceEventSink _event;
        DeviceEventSink _response;
        protected Timer _timer = null;
        private static Object _timerLock = new Object();

        #region Event
        public event DeviceEventSink Event
        {
            // Delegate.Combine builds the new list from the current field and Interlocked.Exchange
            // stores it in one write; Remove leaves the list as it is when the handler is not in
            // it.
            add { Interlocked.Exchange(ref _event, (DeviceEventSink)Delegate.Combine(_event, value)); }
            remove { Interlocked.Exchange(ref _event, (DeviceEventSink)Delegate.Remove(_event, value)); }
        }
        public event DeviceEventSink Response
        {
            add { Interlocked.Exchange(ref _response, (DeviceEventSink)Delegate.Combine(_response, value)); }
            remove { Interlocked.Exchange(ref _response, (DeviceEventSink)Delegate.Remove(_response, value)); }
        }
        #endregion

        #region Variables
        public string UserID { get; set; }
        public string Password { get; set; }
        public byte[] ObjectID { get; set; }

        public bool IsConnect
        {
            // Returns false instead of throwing while no derived class has assigned a socket
            // connection.
            get { return _socketConnection != null && _socketConnection.IsConnection; }
        }
        #endregion

        #region Variables
        /// <summary>
        /// Set by the Update methods from Control.GetTickCount and read back by the Get methods;
        /// both are 0 until first updated.
        /// </summary>
        uint nLastRecvTick;
        uint nLastSentTick;
        #endregion

        #region Method
        public uint UpdateLastRecvTick()
        {
            nLastRecvTick = Control.GetTickCount();
            return nLastRecvTick;
        }

        public uint GetLastRecvTick()
        {
            return nLastRecvTick;
        }

        public uint UpdateLastSentTick()
        {
            nLastSentTick = Control.GetTickCount();
            return nLastSentTick;
        }

        public uint GetLastSentTick()
        {
            return nLastSentTick;
        }
        #endregion

        public ControlSession(string address, int port, int sslport, string userID, string password, bool useSsl)
            : base(address, port, sslport, useSsl)
        {
            UserID = userID;
            Password = password;

            if (_timer == null)
            {
                // Timer(TimerCallback) starts with infinite due time and period, so OnTimer does
                // not run until SetTimer; the timer object itself is passed to OnTimer as its
                // state.
                _timer = new Timer(new TimerCallback(OnTimer));
            }
        }

        protected void FireEvent(DeviceEventArgs e)
        {
            if (_event != null)
            {
                _event(e);
            }
        }

        protected void FireResponse(DeviceEventArgs e)
        {
            if (_response != null)
            {
                _response(e);
            }
        }

        protected void SetTimer()
        {
            lock(_timerLock)
            {
                if (_timer == null)
                {
                    _timer = new Timer(new TimerCallback(OnTimer));
                }
                // The first callback runs at once, then every 5000 ms; calling this again restarts
                // that schedule.
                _timer.Change(0, 5000);
            }
        }

        protected void KillTimer()
        {
            lock(_timerLock)
            {
                if (_timer != null)
                {
                    AutoResetEvent waitHandle = new AutoResetEvent(false);
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                    // Dispose(WaitHandle) signals waitHandle once callbacks already running have
                    // finished, so WaitOne blocks until OnTimer is no longer executing before the
                    // field is cleared.
                    _timer.Dispose(waitHandle);
                    waitHandle.WaitOne(Timeout.Infinite, false);
                    waitHandle.Close();
                    _timer = null;
                }
            }
        }

        protected abstract void OnTimer(object sender);
    }

}
