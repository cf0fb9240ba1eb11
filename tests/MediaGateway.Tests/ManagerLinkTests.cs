using System.Collections.Generic;
using System.IO;
using CommonLib;
using CommonLib.IManager;
using Xunit;

namespace MediaGateway.Tests
{
    /// <summary>
    /// Two managers joined as the gateway joins its managers: a request goes A to B with A pushed
    /// as requestor, the reply pops it to find its way back, events go to the listed managers.
    /// </summary>
    public class ManagerLinkTests
    {
        class Input : IManInput
        {
            public Input(BaseMan owner, MAN_TYPE nDest) { m_nManType = owner.ManType; m_nDestManType = nDest; m_BaseMan = owner; }
            public override int OnResponse(RequestObj ResObj) { return m_BaseMan.OnResponse(ResObj); }
            public override int OnEvent(EventObj EvtObj) { return m_BaseMan.OnEvent(EvtObj); }
            public override int OnMedia(MediaObj MedObj) { return m_BaseMan.OnMedia(MedObj); }
        }

        class Sink : IManInputSink
        {
            public Sink(BaseMan owner, MAN_TYPE nDest) { m_nManType = owner.ManType; m_nDestManType = nDest; m_BaseMan = owner; }
            public override int Request(ref RequestObj ReqObj) { return m_BaseMan.Request(ref ReqObj); }
        }

        class Man : BaseMan
        {
            public List<object> m_lstGot = new List<object>();
            public Man(MAN_TYPE nType) { m_nManType = nType; }
            public override int AcceptInput(IManInput Input)
            {
                IManInputSink sink = new Sink(this, Input.ManType);
                AddInputSink(sink);
                sink.AcceptInput(Input);
                return 0;
            }
            public override int Request(ref RequestObj ReqObj) { m_lstGot.Add(ReqObj); return OnResponseEx(ReqObj); }
            public override int OnResponse(RequestObj ResObj) { m_lstGot.Add(ResObj); return 0; }
            public override int OnEvent(EventObj EvtObj) { m_lstGot.Add(EvtObj); return 0; }
        }

        [Fact]
        public void RequestReplyAndEventFollowTheLinks()
        {
            Man a = new Man(MAN_TYPE.MG_MAN), b = new Man(MAN_TYPE.DM_MAN);
            a.AddInput(new Input(a, MAN_TYPE.DM_MAN));
            b.AcceptInput(a.GetInput(MAN_TYPE.DM_MAN));

            RequestObj req = new RequestObj();
            Assert.Equal(-1, a.RequestEx(ref req, MAN_TYPE.SM_MAN));
            Assert.Equal(MAN_TYPE.NONE, req.PeekLastManType());

            Assert.Equal(0, a.RequestEx(ref req, MAN_TYPE.DM_MAN));
            Assert.Same(req, b.m_lstGot[0]);
            Assert.Same(req, a.m_lstGot[0]);
            Assert.Equal(1, b.OnResponseEx(req));

            EventObj evt = new EventObj();
            Assert.Equal(0, b.OnEventEx(evt, new List<MAN_TYPE> { MAN_TYPE.PROXY_MAN }));
            Assert.Equal(1, b.OnEventEx(evt, null));
            Assert.Same(evt, a.m_lstGot[1]);
        }

        [Fact]
        public void SettingsFileGivesValuesOrDefaults()
        {
            string strFile = Path.GetTempFileName();
            File.WriteAllText(strFile, "# comment\nMGPort = 4600\nName=MG=1\nBad=x\n");
            SystemConfig.Load(strFile);
            Assert.Equal(4600, SystemConfig.GetValue("mgport", 4510));
            Assert.Equal("MG=1", SystemConfig.GetValue("Name", ""));
            Assert.Equal(7, SystemConfig.GetValue("Bad", 7));
            Assert.Equal("d", SystemConfig.GetValue("Missing", "d"));
        }
    }
}
