/*
 * Lets the server manager send requests toward a view manager chosen at construction, passing each
 * request by reference straight to BaseMan.
 */
using CommonLib;
using LogLib;
using CommonLib.IManager;

namespace DllCsServerMan
{
    public class IViewInputSink : IManInputSink
    {
        public IViewInputSink(BaseMan baseMan, MAN_TYPE nDestManType)
        {
            m_nManType = MAN_TYPE.MAN_SERVER;
            m_nDestManType = nDestManType;
            m_BaseMan = baseMan;
        }

        ~IViewInputSink()
        {
        }

		public override  int Request(ref RequestObj ReqObj)
		{
			return m_BaseMan.Request(ref ReqObj);
		}
	}
}
