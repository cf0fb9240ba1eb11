using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CommonLib.IManager
{
    /// <summary>
    /// A form of the client that is also a manager: it sends requests to other managers through
    /// the inputs it holds, with its own type pushed as requestor.
    /// </summary>
    public class BaseFormMan : Form
    {
        protected MAN_TYPE m_nManType = MAN_TYPE.NONE;

        private List<IManInput> m_lstInput = new List<IManInput>();

        public void AddInput(IManInput Input)
        {
            lock (m_lstInput)
                m_lstInput.Add(Input);
        }

        public virtual int Request(ref RequestObj ReqObj)
        {
            return -1;
        }

        /// <summary>
        /// Sends the request to the manager of nDestManType; -1 when no input reaches it.
        /// </summary>
        public virtual int RequestEx(ref RequestObj ReqObj, MAN_TYPE nDestManType)
        {
            IManInput input;
            lock (m_lstInput)
                input = m_lstInput.Find(i => i.DestManType == nDestManType);
            if (input == null || input.Request == null)
                return -1;

            ReqObj.PushRequestor(m_nManType);
            return input.Request(ref ReqObj);
        }
    }
}
