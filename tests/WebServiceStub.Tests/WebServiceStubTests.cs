/*
 * xUnit tests that start an in-process ManagementWebApiServer, seed it with one user and generated
 * data, and drive WebServiceStub against it over HTTP on the loopback address. Each test that
 * needs a server calls Start once, which keeps the server in m_Server so Dispose can stop it after
 * the test. Login and LoggedIn both go through POST_SESSION, which writes the miss count and lock
 * time back into the shared fields. GetServers serves as a cheap probe of whether the stub's
 * session is still accepted, which the session-lifetime, forced-login and signing tests rely on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ManagementWebApi;
using Xunit;

namespace WebServiceStubDll.Tests
{
    public class WebServiceStubTests : IDisposable
    {
        /// <summary>
        /// Registered for "admin" by Start and sent by Login, so any other string, such as "wrong",
        /// counts as a failed attempt.
        /// </summary>
        private const string PASSWORD = "secret";
        private ManagementWebApiServer m_Server;
        /// <summary>
        /// Filled by reference on every POST_SESSION call, so each login overwrites the values of
        /// the one before it.
        /// </summary>
        private uint m_nMissCount;
        private uint m_nLockTime;

        public WebServiceStubTests()
        {
            // Mono's HttpWebRequest waits on thread-pool work: GET_PARALLEL's blocked callers starve a pool that grows slowly
            ThreadPool.SetMinThreads(100, 100);
        }

        /// <summary>
        /// AddUser and AddData run before Start, so the user and seeded data already exist when the
        /// first request arrives. The stub is built from PORT read after Start, not from the 0
        /// passed in. nSessionTimeout stays at 300 unless a test shortens it.
        /// </summary>
        private WebServiceStub Start(int nServers, int nComponents, int nChannels, int nSessionTimeout = 300)
        {
            m_Server = new ManagementWebApiServer(0, nSessionTimeout);
            m_Server.AddUser("admin", PASSWORD);
            m_Server.AddData(nServers, nComponents, nChannels);
            m_Server.Start();
            return new WebServiceStub("127.0.0.1", m_Server.PORT.ToString(), true);
        }

        /// <summary>
        /// The response body is discarded, and the client address, 3 and "v1.3.0" are fixed, so
        /// bForce is the only login option that varies between tests.
        /// </summary>
        private HTTP_STATUS_CODE Login(WebServiceStub stub, string strPassword, bool bForce = false)
        {
            string strResponse = "";
            return stub.POST_SESSION(bForce, "admin", strPassword, "127.0.0.1", 3, "v1.3.0", ref m_nMissCount, ref m_nLockTime, ref strResponse);
        }

        /// <summary>
        /// Asserts the login first, so a failed login is reported here rather than as a confusing
        /// failure in a later call.
        /// </summary>
        private WebServiceStub LoggedIn(WebServiceStub stub)
        {
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, Login(stub, PASSWORD));
            return stub;
        }

        /// <summary>
        /// The list is thrown away and only the status code matters.
        /// </summary>
        private static HTTP_STATUS_CODE GetServers(WebServiceStub stub)
        {
            List<ComponentStubModel> list = new List<ComponentStubModel>();
            return stub.GET_SERVER_LIST(ref list);
        }

        /// <summary>
        /// The tests that target port 1 never call Start, so m_Server can still be null here.
        /// </summary>
        public void Dispose()
        {
            m_Server?.Dispose();
        }

        [Fact]
        public void Login_RightPassword_GivesSession()
        {
            WebServiceStub stub = Start(1, 0, 0);
            string strResponse = "", strUser = "", strGroup = "", strSite = "", strSession = "";
            uint nPeriod = 0, nStatus = 0, nFeature = 0, nCap = 0;
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.POST_SESSION(false, "admin", PASSWORD, "127.0.0.1", 3, "v1.3.0", ref m_nMissCount, ref m_nLockTime, ref strResponse));
            // Parses the body that POST_SESSION returned, and the session it yields must match the
            // one the stub kept for signing later calls.
            stub.GET_LOGIN_RESULT(strResponse, ref strUser, ref strGroup, ref strSite, ref nPeriod, ref strSession, ref nStatus, ref nFeature, ref nCap);
            Assert.Equal(stub.SESSION, strSession);
            Assert.NotEqual("", strUser);
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, GetServers(stub));
        }

        [Fact]
        public void Login_WrongPassword_GivesCodeWithMissCountAndLockTime()
        {
            WebServiceStub stub = Start(1, 0, 0);
            // Preset to a nonzero value, so the assertion below shows that an unlocked miss
            // overwrites the lock time with 0.
            m_nLockTime = 99;
            Assert.Equal(HTTP_STATUS_CODE.HTTP_UNAUTHORIZED, Login(stub, "wrong"));
            Assert.Equal(1u, m_nMissCount);
            Assert.Equal(0u, m_nLockTime);
            Assert.Equal("", stub.SESSION);
        }

        [Fact]
        public void Login_FifthWrongPassword_LocksEvenTheRightOne()
        {
            WebServiceStub stub = Start(1, 0, 0);
            // The first four misses give UNAUTHORIZED, the fifth gives LOCKED with a miss count of
            // 5, and while locked even the right password is refused with a lock time between 1
            // and 300.
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(HTTP_STATUS_CODE.HTTP_UNAUTHORIZED, Login(stub, "wrong"));
            }
            Assert.Equal(HTTP_STATUS_CODE.HTTP_LOCKED, Login(stub, "wrong"));
            Assert.Equal(5u, m_nMissCount);
            Assert.Equal(HTTP_STATUS_CODE.HTTP_LOCKED, Login(stub, PASSWORD));
            Assert.InRange(m_nLockTime, 1u, 300u);
            Assert.Equal("", stub.SESSION);
        }

        [Fact]
        public void Login_WithNoServer_IsRefusedWithoutThrowing()
        {
            // port 1 : nothing listens, so the login gets no response body
            Assert.NotEqual(HTTP_STATUS_CODE.HTTP_OK, Login(new WebServiceStub("127.0.0.1", "1", true), PASSWORD));
        }

        [Fact]
        public void Call_WithoutSession_GivesNoSessionAndSendsNothing()
        {
            // port 1 : nothing listens, so a call that went out would give 0
            Assert.Equal(HTTP_STATUS_CODE.NO_SESSION, GetServers(new WebServiceStub("127.0.0.1", "1", true)));
        }

        [Fact]
        public void SignedCall_KeyedWithAnotherPassword_IsRefused()
        {
            WebServiceStub stub = LoggedIn(Start(1, 0, 0));
            string strPort = m_Server.PORT.ToString();
            // Both stubs reuse the live session but are built with a given password. With "wrong"
            // the signed call is refused, and with the real password it succeeds.
            Assert.Equal(HTTP_STATUS_CODE.HTTP_UNAUTHORIZED, GetServers(new WebServiceStub("127.0.0.1", strPort, "admin", "wrong", stub.SESSION, true)));
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, GetServers(new WebServiceStub("127.0.0.1", strPort, "admin", PASSWORD, stub.SESSION, false)));
        }

        [Fact]
        public void SignedCalls_GetPostPutPatchDelete_RoundTripTheModels()
        {
            WebServiceStub stub = LoggedIn(Start(1, 0, 0));
            List<ComponentStubModel> servers = new List<ComponentStubModel>();
            stub.GET_SERVER_LIST(ref servers);

            RegisterResStubModel registerRes = null;
            // registerRes receives the new component's guid as a string, and the parent is the
            // first seeded server.
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.POST_COMPONENT(new ComponentStubModel { parentGuid = servers[0].guid, type = 3, name = "Door" }, ref registerRes));
            Guid guid = new Guid(registerRes.guid);
            ComponentStubModel component = null;
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.GET_COMPONENT(guid, ref component));
            Assert.Equal("Door", component.name);
            Assert.Equal(servers[0].guid, component.parentGuid);

            // PATCH changes only the name, while the PUT below sets both name and type, and both
            // changes are confirmed by reading the component back.
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.PATCH_COMPONENT(guid, new ComponentStubModel { name = "Gate", type = 3 }));
            stub.GET_COMPONENT(guid, ref component);
            Assert.Equal("Gate", component.name);

            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.PUT_COMPONENT(guid, new ComponentStubModel { name = "Yard", type = 5 }));
            stub.GET_COMPONENT(guid, ref component);
            Assert.Equal("Yard", component.name);
            Assert.Equal(5, component.type);

            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.DELETE_COMPONENT(guid));
            // After DELETE the same guid gives NOT_FOUND rather than an empty model.
            Assert.Equal(HTTP_STATUS_CODE.HTTP_NOT_FOUND, stub.GET_COMPONENT(guid, ref component));
        }

        [Fact]
        public void ServerList_InBatches_ReturnsEveryServer()
        {
            // With 450 servers, the assertions expect exactly half (225) to be of type 2 and the
            // filtered call to return no other type. The Distinct count catches servers repeated
            // across batches.
            WebServiceStub stub = LoggedIn(Start(450, 0, 0));
            List<ComponentStubModel> all = new List<ComponentStubModel>(), type2 = new List<ComponentStubModel>();
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.GET_SERVER_LIST(ref all));
            Assert.Equal(450, all.Select(s => s.guid).Distinct().Count());
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.GET_SERVER_LIST(2, ref type2));
            Assert.Equal(225, type2.Count(s => s.type == 2));
            Assert.Equal(225, type2.Count);
        }

        [Fact]
        public void AllChannels_InParallelPages_ReturnsEveryChannel()
        {
            // 3 servers × 3 components × 500 channels gives the 4500 distinct channels expected
            // from both the paged call and the by-guid call.
            WebServiceStub stub = LoggedIn(Start(3, 3, 500));
            List<ChannelStubModel> all = new List<ChannelStubModel>(), byGuid = new List<ChannelStubModel>();
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.GET_ALL_CHANNELS(ref all));
            Assert.Equal(4500, all.Select(c => c.guid).Distinct().Count());
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.GET_CHANNEL_GUID_LIST(all.Select(c => new Guid(c.guid)).ToList(), ref byGuid));
            Assert.Equal(4500, byGuid.Select(c => c.guid).Distinct().Count());
        }

        [Fact]
        public void ComponentV3List_GivesTheServersOfTheType()
        {
            WebServiceStub stub = LoggedIn(Start(4, 0, 0));
            List<ComponentStubModel> list = new List<ComponentStubModel>();
            // Of the 4 seeded servers, 2 are expected to be of type 2 and to carry a name.
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.GET_COMPONENTV3_LIST(2, "servers", null, ref list));
            Assert.Equal(2, list.Count(s => s.type == 2 && s.name != null));
        }

        [Fact]
        public void PutSession_KeepsSessionAlive()
        {
            // With a 2-second timeout, PUT_SESSION at about 1.3 s renews the session, so the call
            // at about 2.6 s still succeeds even though it is past 2 s since login. After 2.3 s
            // more with no activity, the session has expired.
            WebServiceStub stub = LoggedIn(Start(1, 0, 0, 2));
            Thread.Sleep(1300);
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.PUT_SESSION());
            Thread.Sleep(1300);
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, GetServers(stub));
            Thread.Sleep(2300);
            Assert.Equal(HTTP_STATUS_CODE.HTTP_UNAUTHORIZED, GetServers(stub));
        }

        [Fact]
        public void ForcedLogin_EndsTheOtherSession()
        {
            WebServiceStub first = LoggedIn(Start(1, 0, 0));
            WebServiceStub second = new WebServiceStub("127.0.0.1", m_Server.PORT.ToString(), true);
            // A forced login for the same user succeeds and invalidates the first stub's session,
            // while the new session keeps working.
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, Login(second, PASSWORD, true));
            Assert.Equal(HTTP_STATUS_CODE.HTTP_UNAUTHORIZED, GetServers(first));
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, GetServers(second));
        }

        [Fact]
        public void Delete_OfTheSession_LogsOut()
        {
            WebServiceStub stub = LoggedIn(Start(1, 0, 0));
            // A DELETE on the session resource ends the session, and the stub clears its stored
            // SESSION in response.
            Assert.Equal(HTTP_STATUS_CODE.HTTP_OK, stub.DELETE("http://127.0.0.1:" + m_Server.PORT + "/V1/Session", true));
            Assert.Equal("", stub.SESSION);
        }
    }
}
