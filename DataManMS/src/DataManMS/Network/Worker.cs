namespace DataManMS.Network
{
    /// <summary>
    /// Socket Receive를 위한 Worker 
    /// </summary>
    public sealed class Worker
    {
        /// <summary>
        /// Reports only the stop request, not whether a thread is still running.
        /// </summary>
        public bool IsAlive { get { return !_shouldStop; } }
        /// <summary>
        /// 쓰레드에서 동작 시키기 위한 함수
        /// </summary>
        public void DoWork(object obj)
        {
            // Each loop calls the connection's handler over and over until a stop is requested.
            // The handler must return from time to time, or the stop flag is never rechecked.
            SocketConnection client = obj as SocketConnection;
            if (null == client) return;
            while (!_shouldStop)
            {
                // 이 함수의 Thread 반환으로 인해 차단되면 멈춤.
                // 즉, Thread 가 계속 작동해야 함. 2011-06-29
                client.OnThread();
            }
        }

        public void DoSend(object obj)
        {
            TCPConnection client = obj as TCPConnection;
            if (null == client) return;
            while (!_shouldStop)
            {
                // 이 함수의 Thread 반환으로 인해 차단되면 멈춤.
                // 즉, Thread 가 계속 작동해야 함. 2011-06-29
                client.OnThreadSend();
            }
        }

        public void DoReceive(object obj)
        {
            TCPConnection client = obj as TCPConnection;
            if (null == client) return;
            while (!_shouldStop)
            {
                // 이 함수의 Thread 반환으로 인해 차단되면 멈춤.
                // 즉, Thread 가 계속 작동해야 함. 2011-06-29
                client.OnThreadReceive();
            }
        }

        /// <summary>
        /// 외부에서 시작 조건을 요청.
        /// 다음 Polling 때 부터 동작.
        /// </summary>
        public void RequestStart()
        {
            _shouldStop = false;
        }

        /// <summary>
        /// 외부에서 멈춤 조건을 요청.
        /// 바로 멈추는 것이 아니라, Worker의 Polling 타이밍과 맞춰서 멈춤
        /// </summary>
        public void RequestStop()
        {
            _shouldStop = true;
        }

        /// <summary>
        /// Volatile, so a flag changed by another thread is seen on the worker's next loop check.
        /// </summary>
        private volatile bool _shouldStop;
    }
}
