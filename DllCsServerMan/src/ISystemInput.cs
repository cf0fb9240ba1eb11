/*
 * Routes responses, events and media arriving from the system manager into the server manager by
 * handing each to BaseMan and returning its result.
 */
using CommonLib;
using CommonLib.IManager;
using LogLib;

namespace DllCsServerMan
{
    class ISystemInput : IManInput
    {
        public ISystemInput(BaseMan baseMan)
        {
            m_nManType = MAN_TYPE.MAN_SERVER;
            // The peer is fixed to the system manager here.
            m_nDestManType = MAN_TYPE.MAN_SYSTEM;
            m_BaseMan = baseMan;
        }

        public override int OnResponse(RequestObj ResObj)
        {
            return m_BaseMan.OnResponse(ResObj);
        }

        public override int OnEvent(EventObj EvtObj)
        {
            return m_BaseMan.OnEvent(EvtObj);
        }

        public override int OnMedia(MediaObj MedObj)
        {
            return m_BaseMan.OnMedia(MedObj);
        }
    }
}
