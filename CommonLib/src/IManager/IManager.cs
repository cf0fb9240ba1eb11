using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CommonLib.IManager
{
    public delegate int DeleRequest(ref RequestObj ReqObj);

    public delegate int DeleOnMedia(MediaObj MedObj);

    /// <summary>
    /// What a manager's helpers may call on it.
    /// </summary>
    public interface IBaseMan
    {
        int RequestEx(ref RequestObj ReqObj, MAN_TYPE nDestManType);
        int OnResponseEx(RequestObj ResObj);
        int OnEvent(EventObj EvtObj);
        int OnEventEx(EventObj EvtObj, List<MAN_TYPE> lstDestMan);
        IManInputSink GetInputSink(MAN_TYPE nDestManType);
    }

    /// <summary>
    /// The requesting manager's end of a link: requests go out through Request, which the serving
    /// manager's sink plugs in when it accepts the input; replies, events and media come back
    /// through OnResponse, OnEvent and OnMedia.
    /// </summary>
    public abstract class IManInput
    {
        protected MAN_TYPE m_nManType = MAN_TYPE.NONE;
        protected MAN_TYPE m_nDestManType = MAN_TYPE.NONE;
        protected BaseMan m_BaseMan = null;

        /// <summary>
        /// Until a manager accepts the input, a request through it reaches nobody and gets -1.
        /// </summary>
        public DeleRequest Request = NotJoined;

        private static int NotJoined(ref RequestObj ReqObj)
        {
            return -1;
        }

        public MAN_TYPE ManType
        {
            get { return m_nManType; }
        }

        public MAN_TYPE DestManType
        {
            get { return m_nDestManType; }
        }

        public abstract int OnResponse(RequestObj ResObj);
        public abstract int OnEvent(EventObj EvtObj);
        public abstract int OnMedia(MediaObj MedObj);
    }

    /// <summary>
    /// The serving manager's end of a link, one per manager that sends to it (DestManType).
    /// </summary>
    public abstract class IManInputSink
    {
        protected MAN_TYPE m_nManType = MAN_TYPE.NONE;
        protected MAN_TYPE m_nDestManType = MAN_TYPE.NONE;
        protected BaseMan m_BaseMan = null;
        protected IManInput m_Input = null;

        public MAN_TYPE ManType
        {
            get { return m_nManType; }
        }

        public MAN_TYPE DestManType
        {
            get { return m_nDestManType; }
        }

        /// <summary>
        /// Remembers the input and plugs this sink's Request into it.
        /// </summary>
        public void AcceptInput(IManInput Input)
        {
            m_Input = Input;
            Input.Request = new DeleRequest(this.Request);
        }

        public abstract int Request(ref RequestObj ReqObj);

        public int OnResponse(RequestObj ResObj)
        {
            IManInput input = m_Input;
            return input == null ? -1 : input.OnResponse(ResObj);
        }

        public int OnEvent(EventObj EvtObj)
        {
            IManInput input = m_Input;
            return input == null ? -1 : input.OnEvent(EvtObj);
        }

        public int OnMedia(MediaObj MedObj)
        {
            IManInput input = m_Input;
            return input == null ? -1 : input.OnMedia(MedObj);
        }
    }

    /// <summary>
    /// Base of the managers. A manager keeps the inputs it sends through and the sinks of the
    /// managers that send to it.
    /// </summary>
    public abstract class BaseMan : IBaseMan, IDisposable
    {
        protected MAN_TYPE m_nManType = MAN_TYPE.NONE;
        protected SERVICE_STATUS m_nStatus = SERVICE_STATUS.STOPPED;

        private List<IManInput> m_lstInput = new List<IManInput>();
        private List<IManInputSink> m_lstInputSink = new List<IManInputSink>();
        private int m_nSeqID = 0;

        public BaseMan()
        {
        }

        public MAN_TYPE ManType
        {
            get { return m_nManType; }
        }

        #region Links

        public void AddInput(IManInput Input)
        {
            lock (m_lstInput)
                m_lstInput.Add(Input);
        }

        public void AddInputSink(IManInputSink Sink)
        {
            lock (m_lstInputSink)
                m_lstInputSink.Add(Sink);
        }

        /// <summary>
        /// The input that reaches the manager of that type; null when there is none.
        /// </summary>
        public IManInput GetInput(MAN_TYPE nDestManType)
        {
            lock (m_lstInput)
                return m_lstInput.Find(i => i.DestManType == nDestManType);
        }

        /// <summary>
        /// The sink of the manager of that type; null when it is not joined.
        /// </summary>
        public IManInputSink GetInputSink(MAN_TYPE nDestManType)
        {
            lock (m_lstInputSink)
                return m_lstInputSink.Find(s => s.DestManType == nDestManType);
        }

        public IManInput[] GetInputList()
        {
            lock (m_lstInput)
                return m_lstInput.ToArray();
        }

        public IManInputSink[] GetInputSinkList()
        {
            lock (m_lstInputSink)
                return m_lstInputSink.ToArray();
        }

        public void ClearInput()
        {
            lock (m_lstInput)
                m_lstInput.Clear();
        }

        public void ClearInputSink()
        {
            lock (m_lstInputSink)
                m_lstInputSink.Clear();
        }

        public uint GetNextSeqID()
        {
            return (uint)Interlocked.Increment(ref m_nSeqID);
        }

        #endregion

        #region Service

        public virtual int StartService()
        {
            m_nStatus = SERVICE_STATUS.STARTED;
            return 0;
        }

        public virtual int StopService()
        {
            m_nStatus = SERVICE_STATUS.STOPPED;
            return 0;
        }

        /// <summary>
        /// A manager that takes requests overrides this to make its sink for the input.
        /// </summary>
        public virtual int AcceptInput(IManInput Input)
        {
            return -1;
        }

        #endregion

        #region Requests, replies, events, media

        public virtual int Request(ref RequestObj ReqObj)
        {
            return -1;
        }

        /// <summary>
        /// Sends the request to the manager of nDestManType, with this manager pushed as its
        /// requestor; -1 when no input reaches that manager.
        /// </summary>
        public virtual int RequestEx(ref RequestObj ReqObj, MAN_TYPE nDestManType)
        {
            IManInput input = GetInput(nDestManType);
            if (input == null)
                return -1;

            ReqObj.PushRequestor(m_nManType);
            return input.Request(ref ReqObj);
        }

        public virtual int OnResponse(RequestObj ResObj)
        {
            return -1;
        }

        /// <summary>
        /// Returns the reply to the manager that sent the request, taken off its requestor stack.
        /// </summary>
        public virtual int OnResponseEx(RequestObj ResObj)
        {
            MAN_TYPE nManType = MAN_TYPE.NONE;
            if (ResObj.PopRequestor(ref nManType) < 0)
                return 1;

            IManInputSink sink = GetInputSink(nManType);
            return sink == null ? -1 : sink.OnResponse(ResObj);
        }

        public virtual int OnEvent(EventObj EvtObj)
        {
            return -1;
        }

        /// <summary>
        /// Hands the event to the managers listed, or to every joined manager when the list is
        /// null; returns how many took it.
        /// </summary>
        public int OnEventEx(EventObj EvtObj, List<MAN_TYPE> lstDestMan)
        {
            int nCount = 0;
            foreach (IManInputSink sink in GetInputSinkList())
            {
                if (lstDestMan == null || lstDestMan.Contains(sink.DestManType))
                {
                    sink.OnEvent(EvtObj);
                    nCount++;
                }
            }
            return nCount;
        }

        public virtual int OnMedia(MediaObj MedObj)
        {
            return -1;
        }

        #endregion

        public virtual void Dispose()
        {
            ClearInput();
            ClearInputSink();
        }
    }
}
