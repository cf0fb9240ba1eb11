/*
 * Calls a JSON REST service over HttpWebRequest and returns each call's HTTP status as an
 * HTTP_STATUS_CODE. Transport methods send one request per URL with a Session_ID cookie, usually
 * an HMAC-SHA256 Authorization header, and an optional UTF-8 body. Endpoint methods build the URL
 * from m_strHttp, m_strAddress and m_strPort, serialize a model with Newtonsoft.Json, call one
 * transport method, and fill their ref output only on HTTP_OK. Every call shares m_strSession,
 * m_strLoginPW and m_bUser, so a POST_SESSION login normally comes first. Bulk readers split GUID
 * lists or page numbers into URLs and fetch them in sequence or through GET_PARALLEL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Threading;

namespace WebServiceStubDll
{


    public class WebServiceStub
    {
        /// <summary>
        /// Cookie name used by every request that carries a session. Each transport method builds a
        /// fresh Cookie under this name from the current m_strSession value just before sending.
        /// </summary>
        private const string SESSION_NAME = "Session_ID";

        /// <summary>
        /// Nearly every endpoint method passes this as bUser, so it picks the scheme word at the
        /// start of the Authorization header. POST_SESSION(ref) also turns it into service number 3
        /// or 5 in the login body.
        /// </summary>
        private bool m_bUser;       // true : tsm, false : tsmc

        private string m_strHttp;
        private string m_strPort;               // Web Service Port Number
        private string m_strAddress;            // Server Address
        private string m_strLoginID;            // Login User ID
        /// <summary>
        /// Besides being sent at login, this is the HMAC-SHA256 key in GenerateHttpAuthorization,
        /// so it must be non-null before any signed request; Encoding.UTF8.GetBytes throws
        /// ArgumentNullException on null. The first constructor leaves it null until LOGIN_PW or
        /// POST_SESSION(force, ...) sets it.
        /// </summary>
        private string m_strLoginPW;            // Login User Password
        /// <summary>
        /// Null or empty means not logged in. GET, PUT, PATCH and the bodiless DELETE then return
        /// NO_SESSION before any network traffic, and the other transport methods do the same
        /// unless the URL is exempt. POST_SESSION stores it, a 200 reply to a DELETE on a
        /// /V1/Session URL empties it, and GenerateHttpAuthorization turns "" into "0".
        /// </summary>
        private string m_strSession;            // Session ID

        public string ADDRESS
        {
            get { return m_strAddress; }
            set { m_strAddress = value; }
        }

        public string PORT
        {
            get { return m_strPort; }
            set { m_strPort = value; }
        }

        public string HTTP
        {
            get { return m_strHttp; }
            set { m_strHttp = value; }
        }

        public string LOGIN_ID
        {
            get { return m_strLoginID; }
            set { m_strLoginID = value; }
        }

        public string LOGIN_PW
        {
            get { return m_strLoginPW; }
            set { m_strLoginPW = value; }
        }

        /// <summary>
        /// Writing this reuses a session obtained elsewhere. The cookie and Authorization header
        /// are rebuilt on every request, so the very next call already uses the new value.
        /// </summary>
        public string SESSION
        {
            get { return m_strSession; }
            set { m_strSession = value; }
        }
        /// <summary>
        /// Deserialization settings shared by some readers. JSON nulls are skipped, so members keep
        /// the values their constructors gave them, and JSON properties with no matching member are
        /// ignored instead of raising. Readers that do not pass these settings use the Newtonsoft
        /// defaults.
        /// </summary>
        private JsonSerializerSettings m_JsonSettings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore };


        /// <summary>
        /// Creates a client without credentials. LOGIN_ID and LOGIN_PW stay null until they are set
        /// or POST_SESSION(force, ...) succeeds, and the session starts empty, so session-checked
        /// calls return NO_SESSION.
        /// </summary>
        public WebServiceStub(string strAddress, string strPort, bool bUser)
        {
            m_strSession = "";

            m_bUser = bUser;
            m_strPort = strPort;
            m_strAddress = strAddress;

            // Plain HTTP unless the HTTP property is changed later. Every URL is built after
            // construction and reads this field, so a change takes effect on the next call.
            m_strHttp = "http://";
        }

        /// <summary>
        /// Same as the first constructor, but also stores credentials. POST_SESSION(ref) reads them
        /// to log in, and GenerateHttpAuthorization uses the password as its signing key.
        /// </summary>
        public WebServiceStub(string strAddress, string strPort, string strLoginID, string strLoginPW, bool bUser)
        {
            m_strSession = "";

            m_bUser = bUser;
            m_strPort = strPort;
            m_strAddress = strAddress;
            m_strLoginID = strLoginID;
            m_strLoginPW = strLoginPW;

            m_strHttp = "http://";
        }

        /// <summary>
        /// Lets a caller resume with a session it already knows. The value is stored as given, so a
        /// null or empty strSession still makes session-checked calls return NO_SESSION.
        /// </summary>
        public WebServiceStub(string strAddress, string strPort, string strLoginID, string strLoginPW, string strSession, bool bUser)
        {
            m_strSession = "";

            m_bUser = bUser;
            m_strPort = strPort;
            m_strAddress = strAddress;
            m_strLoginID = strLoginID;
            m_strLoginPW = strLoginPW;
            // Replaces the "" assigned at the top of this constructor with the caller's session.
            m_strSession = strSession;

            m_strHttp = "http://";
        }

        /// <summary>
        /// Sends a signed GET with the session cookie and returns the status cast to
        /// HTTP_STATUS_CODE. strResBuffer receives the body only when GetResponse returns normally;
        /// after an error status the body is only logged, and strResBuffer keeps the caller's
        /// value. With no session it returns NO_SESSION without sending. If no response arrives at
        /// all, the result is 0 cast to the enum. Exceptions other than WebException are not caught
        /// here.
        /// </summary>
        public HTTP_STATUS_CODE GET(string strURL, ref string strResBuffer, bool bUser)
        {
            string authorization = null;
            int iResCode = 0;

            Cookie cookie = null;
            System.IO.Stream responseStream = null;
            System.Net.HttpWebResponse response = null;

            // Checked before any request object is built, so a missing login costs no traffic.
            // Unlike the POST variants, this GET exempts no URL.
            if (m_strSession == null || m_strSession.Length == 0)   // No Session
            {
                return HTTP_STATUS_CODE.NO_SESSION;
            }

            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
            request.Credentials = CredentialCache.DefaultCredentials;
            // Each request gets a new container, so no cookies carry over between calls. Only the
            // session cookie added below is sent, and any cookie the server returns is discarded
            // along with the container.
            request.CookieContainer = new CookieContainer();
            request.Method = "GET";
            request.Timeout = 60000; //60sec
            request.ContentType = "application/json;charset=UTF-8";
            request.Accept = "application/json";
            // The cookie is bound to request.RequestUri, so its domain and path come from the URL
            // being called.
            cookie = new Cookie(SESSION_NAME, m_strSession);
            request.CookieContainer.Add(request.RequestUri, cookie);

            // The scheme word becomes the first token of the Authorization header, as in "TSM
            // <base64>". It comes from the caller's bUser; the endpoint methods pass m_bUser.
            if (bUser)
            {
                authorization = "TSM";
            }
            else
            {
                authorization = "TSMC";
            }
            // Headers must be added before GetResponse sends the request, because HttpWebRequest
            // rejects header changes after that. The session check above guarantees a non-empty
            // session here, so GenerateHttpAuthorization does not rewrite it to "0".
            AddAuthorizationHeader(request, strURL, authorization);

            try
            {
                WebServiceStubUtil.OutputDebugString(1, this, "[V2 REQUEST] GET URL(" + strURL + ")");

                // HttpWebRequest throws WebException for error statuses such as 404 or 500, so
                // only success statuses reach the lines below. Error replies are handled in the
                // catch.
                response = (HttpWebResponse)request.GetResponse();
                responseStream = response.GetResponseStream();

                System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                strResBuffer = sr.ReadToEnd();
                sr.Close();

                // The numeric status comes from the response itself. For example, a 200 reply
                // gives (HTTP_STATUS_CODE)200.
                iResCode = (int)response.StatusCode;
            }
            catch (WebException ex)
            {
                // ex.Response is null when nothing came back, for example after a timeout or a
                // refused connection; then iResCode stays 0 and nothing is logged. When there is a
                // reply, its status is kept and its body is read only so it can appear in the
                // debug log.
                if (ex != null && ex.Response != null)
                {
                    iResCode = (int)((HttpWebResponse)ex.Response).StatusCode;

                    // Storing the error stream in responseStream lets the finally block close it.
                    responseStream = ((HttpWebResponse)ex.Response).GetResponseStream();
                    System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                    string body = sr.ReadToEnd();
                    sr.Close();

                    WebServiceStubUtil.OutputDebugString(1, this, "[V2 EXCEPTION] GET URL(" + strURL + ") " + ex.Message + body);

                }
            }
            finally
            {
                // Runs on every exit from the try, including the WebException path, so the
                // connection is released whether or not the call succeeded.
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream = null;
                }
                if (cookie != null)
                {
                    cookie = null;
                }
            }

            // The cast accepts any integer, even one that HTTP_STATUS_CODE has no named member
            // for. Callers that compare with HTTP_OK therefore treat every other code as a
            // failure.
            return (HTTP_STATUS_CODE)iResCode;
        }
        

        /// <summary>
        /// Sends each URL in lstURL as a signed GET, up to 70 at a time, and collects the non-empty
        /// bodies into a new list assigned to lstResBuffer. Bodies arrive in completion order, not
        /// lstURL order, and nothing links a body to its URL. The result is 200 when every request
        /// returned 200; otherwise it is the code of whichever failing request wrote last, and a
        /// request with no response counts as 0. An empty lstURL yields 200 and an empty list.
        /// </summary>
        public HTTP_STATUS_CODE GET_PARALLEL(List<string> lstURL, ref List<string> lstResBuffer, bool bUser)
        {
            // One session check covers the whole batch. Each worker reads m_strSession again when
            // it builds its cookie.
            if (m_strSession == null || m_strSession.Length == 0)   // No Session
            {
                return HTTP_STATUS_CODE.NO_SESSION;
            }

            // Starts as success and is only ever overwritten by non-200 codes, so a single failure
            // among many keeps the batch from reporting 200.
            int nResCode = 200;
            // Workers add to this list at the same time. List<T> is not thread-safe, so every Add
            // below happens under resBufferLock.
            List<string> lstParallelResBuffer = new List<string>();
            Object resCodeLock = new Object();
            Object resBufferLock = new Object();

            ParallelOptions options = new ParallelOptions();
            // Limits the loop to 70 concurrent iterations, and each iteration holds one blocking
            // request.
            options.MaxDegreeOfParallelism = 70;
            Parallel.ForEach(lstURL, options, strURL =>
            {
                int iResCode = 0;

                Cookie cookie = null;
                System.IO.Stream responseStream = null;
                System.Net.HttpWebResponse response = null;
                string authorization = null;
                // Stays "" unless a success reply is read. An empty body and a failed request both
                // leave it "", and neither is added to the result list.
                string strResBuffer = "";

                System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
                request.Credentials = CredentialCache.DefaultCredentials;
                request.CookieContainer = new CookieContainer();
                request.Method = "GET";
                // Longer than the 60 seconds GET allows, so each request in a batch may run for up
                // to 100 seconds.
                request.Timeout = 100000; //100sec
                request.ContentType = "application/json;charset=UTF-8";
                request.Accept = "application/json";
                cookie = new Cookie(SESSION_NAME, m_strSession);
                request.CookieContainer.Add(request.RequestUri, cookie);

                if (bUser)
                {
                    authorization = "TSM";
                }
                else
                {
                    authorization = "TSMC";
                }

                // Called from many threads at once. The session was checked as non-empty above, so
                // the "" to "0" rewrite inside GenerateHttpAuthorization does not fire and the
                // workers only read shared fields.
                AddAuthorizationHeader(request, strURL, authorization);

                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                    responseStream = response.GetResponseStream();

                    System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                    strResBuffer = sr.ReadToEnd();
                    sr.Close();

                    iResCode = (int)response.StatusCode;
                }
                catch (WebException ex)
                {
                    if (ex != null && ex.Response != null)
                    {
                        iResCode = (int)((HttpWebResponse)ex.Response).StatusCode;

                        responseStream = ((HttpWebResponse)ex.Response).GetResponseStream();
                        System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                        string body = sr.ReadToEnd();
                        sr.Close();

                        WebServiceStubUtil.OutputDebugString(1, this, "[V2 EXCEPTION] GET URL(" + strURL + ") " + ex.Message + body);

                    }
                }
                catch (Exception ex)
                {
                    // Any other exception inside the try, such as an IOException while reading the
                    // body, goes to Trace and leaves iResCode at 0, so the batch is reported as
                    // failed. Exceptions thrown outside the try, for example by WebRequest.Create,
                    // escape Parallel.ForEach as an AggregateException.
                    Trace.WriteLine("GET_PARALLEL Exception : " + ex.Message);
                }
                finally
                {
                    if (response != null)
                    {
                        response.Close();
                        response = null;
                    }
                    if (responseStream != null)
                    {
                        responseStream.Close();
                        responseStream = null;
                    }
                    if (cookie != null)
                    {
                        cookie = null;
                    }
                    // Bodies and codes use separate locks, so a worker adding a body never waits
                    // on one that is recording a status.
                    if (strResBuffer != "")
                    {
                        lock (resBufferLock)
                        {
                            lstParallelResBuffer.Add(strResBuffer);
                        }
                    }
                    // The order in which failing workers write is not controlled. If a batch
                    // contains both a 404 and a 500, either one may be returned; only the fact of
                    // failure is reliable.
                    if (iResCode != 200)
                    {
                        lock (resCodeLock)
                        {
                            nResCode = iResCode;
                        }
                    }
                }
            });

            // A new list is assigned, so whatever list the caller passed in is replaced, not
            // appended to.
            lstResBuffer = new List<string>();
            lstResBuffer.AddRange(lstParallelResBuffer);
            return (HTTP_STATUS_CODE)nResCode;
        }
        
        /// <summary>
        /// Login variant of POST. It sends no Authorization header and uses a 15-second timeout. On
        /// an error status it copies the error body into strResBuffer and reads the LockTime and
        /// MissCount reply headers into lockTime and nLoginFailCount. Those two refs change only
        /// when their header is present and non-empty, and uint.TryParse writes 0 if the text is
        /// not a valid unsigned number.
        /// </summary>
        public HTTP_STATUS_CODE POST_LOGIN(string strURL, ref string strResBuffer, byte[] bReqBuffer, bool bUser, ref uint nLoginFailCount, ref uint lockTime)
        {
            Cookie cookie = null;

            int iResCode = 0;
            System.IO.Stream requestStream = null;
            System.IO.Stream responseStream = null;
            System.Net.HttpWebResponse response = null;

            // Contains is an ordinal, case-sensitive substring test, so "/v1/session" in lower
            // case would not be exempt. URLs containing any of the three fragments may be sent
            // without a session.
            if (!strURL.Contains("/V1/Session") && !strURL.Contains("/v3/servers") && !strURL.Contains("/V1/report"))
            {
                if (m_strSession == null || m_strSession.Length == 0)   // No Session
                {
                    return HTTP_STATUS_CODE.NO_SESSION;
                }
            }

            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
            request.Credentials = CredentialCache.DefaultCredentials;
            request.CookieContainer = new CookieContainer();
            request.Method = "POST";
            request.Timeout = 15000;
            request.ContentType = "application/json;charset=UTF-8";
            request.Accept = "application/json";

            // Session URLs get no cookie and close the connection after the reply. Every other URL
            // gets the cookie, even when the exemption above let an empty session through.
            if (!strURL.Contains("/V1/Session"))
            {
                cookie = new Cookie(SESSION_NAME, m_strSession);
                request.CookieContainer.Add(request.RequestUri, cookie);
            }
            else
            {
                request.KeepAlive = false;
            }

            try
            {
                // The body is written only when there is one; a null or empty buffer sends a POST
                // without a body. GetRequestStream must come before GetResponse, because it begins
                // sending the request.
                if (bReqBuffer != null && bReqBuffer.Length != 0)
                {
                    requestStream = request.GetRequestStream();
                    requestStream.Write(bReqBuffer, 0, bReqBuffer.Length);
                    // Closing the request stream completes the upload, and GetResponse below then
                    // waits for the reply.
                    requestStream.Close();
                }

                WebServiceStubUtil.OutputDebugString(1, this, "[V2 REQUEST] POST URL(" + strURL + ")");

                response = (HttpWebResponse)request.GetResponse();
                responseStream = response.GetResponseStream();

                System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                strResBuffer = sr.ReadToEnd();
                sr.Close();

                iResCode = (int)response.StatusCode;
            }
            catch (WebException ex)
            {
                // When there is a reply, its error body goes into strResBuffer so POST_SESSION can
                // parse the server's failure code from it. When there is none, strResBuffer,
                // nLoginFailCount and lockTime keep their values and iResCode stays 0.
                if (ex != null && ex.Response != null)
                {
                    iResCode = (int)((HttpWebResponse)ex.Response).StatusCode;

                    responseStream = ((HttpWebResponse)ex.Response).GetResponseStream();
                    System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                    strResBuffer = sr.ReadToEnd();
                    sr.Close();

                    // Read only from an error reply, so a successful login leaves lockTime
                    // unchanged. For example, a header value "300" sets lockTime to 300, while
                    // "abc" makes TryParse set it to 0.
                    string lockTimeStr = ((HttpWebResponse)ex.Response).Headers.Get("LockTime");
                    if (lockTimeStr != null && lockTimeStr != "")
                        uint.TryParse(lockTimeStr, out lockTime);
                    // The failure counter follows the same rule: "3" sets nLoginFailCount to 3,
                    // and an absent or empty header leaves the caller's value.
                    string logInFailCntStr = ((HttpWebResponse)ex.Response).Headers.Get("MissCount");
                    if (logInFailCntStr != null && logInFailCntStr != "")
                        uint.TryParse(logInFailCntStr, out nLoginFailCount);

                    WebServiceStubUtil.OutputDebugString(1, this, "[V2 EXCEPTION] POST URL(" + strURL + ") " + ex.Message);

                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream = null;
                }
                if (cookie != null)
                {
                    cookie = null;
                }
            }

            return (HTTP_STATUS_CODE)iResCode;

        }

        /// <summary>
        /// Signed POST with a 10-second timeout. On success, strResBuffer gets the reply body. On
        /// an error status the body is neither read nor returned, so strResBuffer keeps the
        /// caller's value and only the status reaches the caller. Session checking and the cookie
        /// follow the same URL rules as POST_LOGIN.
        /// </summary>
        public HTTP_STATUS_CODE POST(string strURL, ref string strResBuffer, byte[] bReqBuffer, bool bUser)
        {
            string authorization = null;
            int iResCode = 0;
            Cookie cookie = null;
            System.IO.Stream requestStream = null;
            System.IO.Stream responseStream = null;
            System.Net.HttpWebResponse response = null;

            // URLs containing "/V1/Session", "/v3/servers" or "/V1/report" may be posted with an
            // empty session. POST_SESSION(ref) goes through this path before any session exists.
            if (!strURL.Contains("/V1/Session") && !strURL.Contains("/v3/servers") && !strURL.Contains("/V1/report"))
            {
                if (m_strSession == null || m_strSession.Length == 0)   // No Session
                {
                    return HTTP_STATUS_CODE.NO_SESSION;
                }
            }

            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
            request.Credentials = CredentialCache.DefaultCredentials;
            request.CookieContainer = new CookieContainer();
            request.Method = "POST";
            request.Timeout = 10000;
            request.ContentType = "application/json;charset=UTF-8";
            request.Accept = "application/json";
            // Same split as POST_LOGIN: session URLs get KeepAlive false and no cookie, and every
            // other URL carries the current session.
            if (!strURL.Contains("/V1/Session"))
            {
                cookie = new Cookie(SESSION_NAME, m_strSession);
                request.CookieContainer.Add(request.RequestUri, cookie);
            }
            else
            {
                request.KeepAlive = false;
            }


            if (bUser)
            {
                authorization = "TSM";
            }
            else
            {
                authorization = "TSMC";
            }
            // The header is added even for exempt URLs. With an empty session,
            // GenerateHttpAuthorization rewrites m_strSession to "0", and later NO_SESSION checks
            // then accept that value.
            AddAuthorizationHeader(request, strURL, authorization);

            try
            {
                if (bReqBuffer != null && bReqBuffer.Length != 0)
                {
                    requestStream = request.GetRequestStream();
                    requestStream.Write(bReqBuffer, 0, bReqBuffer.Length);
                    requestStream.Close();
                }

                WebServiceStubUtil.OutputDebugString(1, this, "[V2 REQUEST] POST URL(" + strURL + ")");

                response = (HttpWebResponse)request.GetResponse();
                responseStream = response.GetResponseStream();

                System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                strResBuffer = sr.ReadToEnd();
                sr.Close();

                iResCode = (int)response.StatusCode;
            }
            catch (WebException ex)
            {
                // Unlike PATCH and POST_LOGIN, this path does not read the error body; the error
                // response is simply closed.
                if (ex != null && ex.Response != null)
                {
                    iResCode = (int)((HttpWebResponse)ex.Response).StatusCode;

                    WebServiceStubUtil.OutputDebugString(1, this, "[V2 EXCEPTION] POST URL(" + strURL + ") " + ex.Message);
                    ex.Response.Close();
                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream = null;
                }
                if (cookie != null)
                {
                    cookie = null;
                }
            }

            return (HTTP_STATUS_CODE)iResCode;

        }

        /// <summary>
        /// Same as POST but without the Authorization header, so m_strLoginPW is never read and
        /// m_strSession is never rewritten. Besides POST's three exempt fragments, it also lets
        /// "/v3/components" URLs through without a session.
        /// </summary>
        public HTTP_STATUS_CODE POST_WITHOUT_AUTOHRIZATION(string strURL, ref string strResBuffer, byte[] bReqBuffer, bool bUser)
        {
            int iResCode = 0;
            Cookie cookie = null;
            System.IO.Stream requestStream = null;
            System.IO.Stream responseStream = null;
            System.Net.HttpWebResponse response = null;

            // The extra "/v3/components" fragment lets POST_COMPONENT_WITHOUT_SERVER run with no
            // session. As elsewhere this is a substring test, so a URL such as
            // "/v3/components/x/channels" is exempt too.
            if (!strURL.Contains("/V1/Session") && !strURL.Contains("/v3/servers") && !strURL.Contains("/v3/components") && !strURL.Contains("/V1/report"))
            {
                if (m_strSession == null || m_strSession.Length == 0)   // No Session
                {
                    return HTTP_STATUS_CODE.NO_SESSION;
                }
            }

            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
            request.Credentials = CredentialCache.DefaultCredentials;
            request.CookieContainer = new CookieContainer();
            request.Method = "POST";
            request.Timeout = 10000;
            request.ContentType = "application/json;charset=UTF-8";
            request.Accept = "application/json";
            if (!strURL.Contains("/V1/Session"))
            {
                cookie = new Cookie(SESSION_NAME, m_strSession);
                request.CookieContainer.Add(request.RequestUri, cookie);
            }
            else
            {
                request.KeepAlive = false;
            }


            try
            {
                if (bReqBuffer != null && bReqBuffer.Length != 0)
                {
                    requestStream = request.GetRequestStream();
                    requestStream.Write(bReqBuffer, 0, bReqBuffer.Length);
                    requestStream.Close();
                }

                WebServiceStubUtil.OutputDebugString(1, this, "[V2 REQUEST] POST URL(" + strURL + ")");

                response = (HttpWebResponse)request.GetResponse();
                responseStream = response.GetResponseStream();

                System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                strResBuffer = sr.ReadToEnd();
                sr.Close();

                iResCode = (int)response.StatusCode;
            }
            catch (WebException ex)
            {
                if (ex != null && ex.Response != null)
                {
                    iResCode = (int)((HttpWebResponse)ex.Response).StatusCode;

                    WebServiceStubUtil.OutputDebugString(1, this, "[V2 EXCEPTION] POST URL(" + strURL + ") " + ex.Message);
                    ex.Response.Close();
                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream = null;
                }
                if (cookie != null)
                {
                    cookie = null;
                }
            }

            return (HTTP_STATUS_CODE)iResCode;

        }

        /// <summary>
        /// Signed PUT with a 60-second timeout that always requires a session; no URL is exempt.
        /// The body is optional, and PUT_SESSION sends none. On an error status the body is not
        /// read, and strResBuffer keeps its value.
        /// </summary>
        public HTTP_STATUS_CODE PUT(string strURL, ref string strResBuffer, byte[] bReqBuffer, bool bUser)
        {
            string authorization = null;
            int iResCode = 0;
            Cookie cookie = null;
            System.IO.Stream requestStream = null;
            System.IO.Stream responseStream = null;
            System.Net.HttpWebResponse response = null;

            // Because nothing is exempt, PUT_SESSION also needs a stored session and returns
            // NO_SESSION without one.
            if (m_strSession == null || m_strSession.Length == 0)   // No Session
            {
                return HTTP_STATUS_CODE.NO_SESSION;
            }

            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
            request.Credentials = CredentialCache.DefaultCredentials;
            request.CookieContainer = new CookieContainer();
            request.Method = "PUT";
            request.Timeout = 60000; //60sec
            request.ContentType = "application/json;charset=UTF-8";
            request.Accept = "application/json";
            cookie = new Cookie(SESSION_NAME, m_strSession);
            request.CookieContainer.Add(request.RequestUri, cookie);

            if (bUser)
            {
                authorization = "TSM";
            }
            else
            {
                authorization = "TSMC";
            }
            AddAuthorizationHeader(request, strURL, authorization);

            try
            {
                // The body is written only when present, and it must be written before GetResponse
                // starts waiting for the reply.
                if (bReqBuffer != null && bReqBuffer.Length != 0)
                {
                    requestStream = request.GetRequestStream();
                    requestStream.Write(bReqBuffer, 0, bReqBuffer.Length);
                    requestStream.Close();
                }

                WebServiceStubUtil.OutputDebugString(1, this, "[V2 REQUEST] PUT URL(" + strURL + ")");
                
                response = (HttpWebResponse)request.GetResponse();
                responseStream = response.GetResponseStream();

                System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                strResBuffer = sr.ReadToEnd();
                sr.Close();

                iResCode = (int)response.StatusCode;
            }
            catch (WebException ex)
            {
                if (ex != null && ex.Response != null)
                {
                    iResCode = (int)((HttpWebResponse)ex.Response).StatusCode;

                    WebServiceStubUtil.OutputDebugString(1, this, "[V2 EXCEPTION] PUT URL(" + strURL + ") " + ex.Message);
                    ex.Response.Close();
                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream = null;
                }
                if (cookie != null)
                {
                    cookie = null;
                }
            }

            return (HTTP_STATUS_CODE)iResCode;
        }

        /// <summary>
        /// Signed PATCH with a 10-second timeout and a required session. Unlike PUT and POST, an
        /// error reply's body is read into strResBuffer, so a caller can see the server's message
        /// even on failure; the PATCH_* endpoint methods in this class discard it.
        /// </summary>
        public HTTP_STATUS_CODE PATCH(string strURL, ref string strResBuffer, byte[] bReqBuffer, bool bUser)
        {
            string authorization = null;
            int iResCode = 0;
            Cookie cookie = null;
            System.IO.Stream requestStream = null;
            System.IO.Stream responseStream = null;
            System.Net.HttpWebResponse response = null;

            if (m_strSession == null || m_strSession.Length == 0)   // No Session
            {
                return HTTP_STATUS_CODE.NO_SESSION;
            }

            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
            request.Credentials = CredentialCache.DefaultCredentials;
            request.CookieContainer = new CookieContainer();
            request.Method = "PATCH";
            request.Timeout = 10000; //10sec
            request.ContentType = "application/json;charset=UTF-8";
            request.Accept = "application/json";
            cookie = new Cookie(SESSION_NAME, m_strSession);
            request.CookieContainer.Add(request.RequestUri, cookie);

            if (bUser)
            {
                authorization = "TSM";
            }
            else
            {
                authorization = "TSMC";
            }
            AddAuthorizationHeader(request, strURL, authorization);

            try
            {
                if (bReqBuffer != null && bReqBuffer.Length != 0)
                {
                    requestStream = request.GetRequestStream();
                    requestStream.Write(bReqBuffer, 0, bReqBuffer.Length);
                    requestStream.Close();
                }

                WebServiceStubUtil.OutputDebugString(1, this, "[V2 REQUEST] PATCH URL(" + strURL + ")");

                response = (HttpWebResponse)request.GetResponse();
                responseStream = response.GetResponseStream();

                System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                strResBuffer = sr.ReadToEnd();
                sr.Close();

                iResCode = (int)response.StatusCode;
            }
            catch (WebException ex)
            {
                if (ex != null && ex.Response != null)
                {
                    // The reader wraps the error stream directly and closes it when it is done, so
                    // responseStream stays null and the finally block has nothing more to close
                    // for it.
                    System.IO.StreamReader sr = new System.IO.StreamReader((ex.Response).GetResponseStream());
                    strResBuffer = sr.ReadToEnd();
                    sr.Close();

                    iResCode = (int)((HttpWebResponse)ex.Response).StatusCode;

                    WebServiceStubUtil.OutputDebugString(1, this, "[V2 EXCEPTION] PATCH URL(" + strURL + ") " + ex.Message);
                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream = null;
                }
                if (cookie != null)
                {
                    cookie = null;
                }
            }

            return (HTTP_STATUS_CODE)iResCode;
        }

        /// <summary>
        /// Signed DELETE with no body; the reply body is never read and only the status is
        /// returned. A 200 reply to a URL containing "/V1/Session" also empties m_strSession, which
        /// acts as a logout: every session-checked call afterwards returns NO_SESSION until the
        /// next login.
        /// </summary>
        public HTTP_STATUS_CODE DELETE(string strURL, bool bUser)
        {
            string authorization = null;
            int iResCode = 0;
            Cookie cookie = null;

            System.IO.Stream responseStream = null;
            System.Net.HttpWebResponse response = null;

            if (m_strSession == null || m_strSession.Length == 0)   // No Session
            {
                return HTTP_STATUS_CODE.NO_SESSION;
            }

            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
            request.Credentials = CredentialCache.DefaultCredentials;
            request.CookieContainer = new CookieContainer();
            request.Method = "DELETE";
            request.Timeout = 60000; //60sec
            request.ContentType = "application/json;charset=UTF-8";
            request.Accept = "application/json";
            cookie = new Cookie(SESSION_NAME, m_strSession);
            request.CookieContainer.Add(request.RequestUri, cookie);

            if (bUser)
            {
                authorization = "TSM";
            }
            else
            {
                authorization = "TSMC";
            }
            AddAuthorizationHeader(request, strURL, authorization);

            try
            {
                WebServiceStubUtil.OutputDebugString(1, this, "[V2 REQUEST] DELETE URL(" + strURL + ")");

                // The stream is fetched only so the finally block can close it; its content is
                // ignored.
                response = (HttpWebResponse)request.GetResponse();
                responseStream = response.GetResponseStream();
                iResCode = (int)response.StatusCode;
                // The status must be exactly 200, so a 204 reply leaves the session in place. A
                // DELETE on a ".../V1/Session" URL that returns 200 sets m_strSession to "", while
                // DELETE_LAYOUT on a "/V1/Management/..." URL never touches it.
                if (iResCode == 200 && strURL.Contains("/V1/Session"))
                {
                    m_strSession = "";  // Log-Out
                }
            }
            catch (WebException ex)
            {
                if (ex != null && ex.Response != null)
                {
                    iResCode = (int)((HttpWebResponse)ex.Response).StatusCode;

                    WebServiceStubUtil.OutputDebugString(1, this, "[V2 EXCEPTION] DELETE URL(" + strURL + ") " + ex.Message);
                    ex.Response.Close();
                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream = null;
                }
                if (cookie != null)
                {
                    cookie = null;
                }
            }

            return (HTTP_STATUS_CODE)iResCode;
        }

        /// <summary>
        /// DELETE that can carry a JSON body and returns the reply body. Session checking, cookie
        /// and KeepAlive follow the POST rules, and the timeout is 60 seconds. On an error status
        /// the body is not read, and strResBuffer keeps the caller's value.
        /// </summary>
        public HTTP_STATUS_CODE DELETE(string strURL, ref string strResBuffer, byte[] bReqBuffer, bool bUser)
        {
            string authorization = null;
            int iResCode = 0;
            Cookie cookie = null;
            System.IO.Stream requestStream = null;
            System.IO.Stream responseStream = null;
            System.Net.HttpWebResponse response = null;

            if (!strURL.Contains("/V1/Session") && !strURL.Contains("/v3/servers") && !strURL.Contains("/V1/report"))
            {
                if (m_strSession == null || m_strSession.Length == 0)   // No Session
                {
                    return HTTP_STATUS_CODE.NO_SESSION;
                }
            }

            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
            request.Credentials = CredentialCache.DefaultCredentials;
            request.CookieContainer = new CookieContainer();
            request.Method = "DELETE";
            request.Timeout = 60000;
            request.ContentType = "application/json;charset=UTF-8";
            request.Accept = "application/json";
            if (!strURL.Contains("/V1/Session"))
            {
                cookie = new Cookie(SESSION_NAME, m_strSession);
                request.CookieContainer.Add(request.RequestUri, cookie);
            }
            else
            {
                request.KeepAlive = false;
            }


            if (bUser)
            {
                authorization = "TSM";
            }
            else
            {
                authorization = "TSMC";
            }
            AddAuthorizationHeader(request, strURL, authorization);

            try
            {
                // A null or empty buffer sends the DELETE without a body, which matches the
                // bodiless overload apart from the exemptions and the reply body.
                if (bReqBuffer != null && bReqBuffer.Length != 0)
                {
                    requestStream = request.GetRequestStream();
                    requestStream.Write(bReqBuffer, 0, bReqBuffer.Length);
                    requestStream.Close();
                }

                WebServiceStubUtil.OutputDebugString(1, this, "[V2 REQUEST] POST URL(" + strURL + ")");

                response = (HttpWebResponse)request.GetResponse();
                iResCode = (int)response.StatusCode;

                responseStream = response.GetResponseStream();

                System.IO.StreamReader sr = new System.IO.StreamReader(responseStream);
                strResBuffer = sr.ReadToEnd();
                sr.Close();
            }
            catch (WebException ex)
            {
                if (ex != null && ex.Response != null)
                {
                    iResCode = (int)((HttpWebResponse)ex.Response).StatusCode;

                    WebServiceStubUtil.OutputDebugString(1, this, "[V2 EXCEPTION] POST URL(" + strURL + ") " + ex.Message);
                    ex.Response.Close();
                }
            }
            finally
            {
                if (response != null)
                {
                    response.Close();
                    response = null;
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                    responseStream = null;
                }
                if (cookie != null)
                {
                    cookie = null;
                }
            }

            return (HTTP_STATUS_CODE)iResCode;

        }

        private void AddAuthorizationHeader(HttpWebRequest request, string strURL, string strTSM)
        {
            DateTime dateNow = DateTime.Now;
            // ToUniversalTime gives a value of kind Utc, so ConvertDateTimeToTimeT takes its
            // direct branch. The number is formatted as plain decimal digits.
            string strTimeStamp = String.Format("{0}", ConvertDateTimeToTimeT(dateNow.ToUniversalTime()));
            request.Headers.Add("x-ssm-date", strTimeStamp);
            // The path length is the URL length minus the start index, so the substring runs to
            // the end of the URL, query string included.
            request.Headers.Add("Authorization", GenerateHttpAuthorization(strTSM, strURL.Substring(strURL.IndexOf('/', 8), strURL.Length - strURL.IndexOf('/', 8)), strTimeStamp));
        }

        /// <summary>
        /// Returns whole seconds since the Unix epoch, with sub-second ticks cut off. A DateTime of
        /// kind Utc is used as it is; any other kind is treated as local time and shifted by the
        /// local UTC offset. For example, a UTC value exactly one day after the epoch gives 86400.
        /// </summary>
        private Int64 ConvertDateTimeToTimeT(DateTime dt)
        {
            TimeSpan span = dt.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            // TimeSpan.TicksPerSecond is 10,000,000, so the integer division drops the fraction:
            // 86400.5 seconds' worth of ticks becomes 86400.
            if (dt.Kind == DateTimeKind.Utc)
                return (int)(span.Ticks / TimeSpan.TicksPerSecond);
            // For local input, the offset is subtracted. A zone at UTC+2 at local midnight one day
            // after the epoch gives 86400 - 7200 = 79200.
            TimeSpan offset = TimeZone.CurrentTimeZone.GetUtcOffset(dt);
            return (int)((span.Ticks - offset.Ticks) / TimeSpan.TicksPerSecond);
        }

        /// <summary>
        /// Builds the Authorization value "&lt;scheme&gt; &lt;Base64(session:hex)&gt;", where hex
        /// is the lowercase HMAC-SHA256 of "&lt;path&gt;:&lt;timestamp&gt;" keyed with the UTF-8
        /// bytes of m_strLoginPW. For example, path "/v3/ntp", time "86400" and session "abc" hash
        /// "/v3/ntp:86400" into 32 bytes, print them as 64 hex characters, and Base64-encode "abc:"
        /// followed by those characters.
        /// </summary>
        private string GenerateHttpAuthorization(string strTSM, string strURL, string strTime)
        {
            //Hash 생성
            HMACSHA256 crypt = null;

            // This changes shared state: an empty session becomes "0" in the field itself, not
            // only in the header, so later NO_SESSION checks no longer see it as empty.
            if (m_strSession == "")
                m_strSession = "0";

            // These bytes are the HMAC message, not its key: the path, a colon, then the timestamp
            // text.
            var keyByte = Encoding.UTF8.GetBytes(strURL + ":" + strTime);
            // HMAC accepts a key of any length, hashing long keys and padding short ones. A null
            // m_strLoginPW makes GetBytes throw here.
            crypt = new HMACSHA256(Encoding.UTF8.GetBytes(m_strLoginPW));
            crypt.ComputeHash(keyByte);

            StringBuilder hash = new StringBuilder(crypt.Hash.Length * 2);


            // "x2" writes each byte as two lowercase hex digits with a leading zero, so 10 becomes
            // "0a" and the 32-byte hash always gives 64 characters.
            foreach (byte x in crypt.Hash)
            {
                hash.AppendFormat("{0:x2}", x);
            }

            // Disposed only after Hash has been copied into the StringBuilder above.
            crypt.Dispose();

            // For example, session "abc" gives 3 + 1 + 64 = 68 bytes, which Base64 encodes as 92
            // characters after the scheme word and a space.
            return strTSM + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(m_strSession + ":" + hash.ToString()));

        }


        /// <summary>
        /// Posts a component status to a "/V1/report" URL through POST_WITHOUT_AUTOHRIZATION, so it
        /// needs neither a session nor a password. The cookie is still attached with whatever
        /// m_strSession holds. registerRes is assigned only on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_COMPONENT_STATUS(ComponentStatusStubModel component, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/report/component/status";
            string strRes = "";

            // Default serialization writes every member, nulls and zeros included, unlike the
            // component methods that pass DefaultValueHandling.Ignore.
            string strTest = JsonConvert.SerializeObject(component);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST_WITHOUT_AUTOHRIZATION(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }


        /// <summary>
        /// Logs in with explicit credentials through POST_LOGIN. On HTTP_OK it stores the returned
        /// session id, the plain password and the id on this instance, and every later signed
        /// request uses them. On failure the return value is no longer an HTTP status: it is the
        /// number at the end of the server's error code, or HTTP_UNAUTHORIZED when the error body
        /// cannot be parsed. response receives the raw reply text on both paths.
        /// </summary>
        public HTTP_STATUS_CODE POST_SESSION(bool force, string id, string pwd, string strIpAddress, int strServiceType, string version, ref uint nLogInFailCnt, ref uint lockTime, ref string response)
        {
            HTTP_STATUS_CODE eRet = 0;

            string strRes = "";

            string strURL = null;
            // The forced URL still contains "/V1/Session", so POST_LOGIN treats it like an
            // ordinary login: no session check, no cookie, no keep-alive.
            if (force)
            {
                strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Session/ForcedDisconnect";
            }
            else
            {
                strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Session";
            }

            LoginRequestStubModel loginRequestModel = new LoginRequestStubModel();
            loginRequestModel.id = id;
            // EncryptPassword uses a new random IV on each call, so the same password produces a
            // different string every time. If encryption fails it returns null, and the "password"
            // field is serialized as JSON null.
            loginRequestModel.password = EncryptPassword(pwd);
            loginRequestModel.ip = strIpAddress;
            loginRequestModel.service = strServiceType;
            loginRequestModel.clientVersion = version;

            string strTest = JsonConvert.SerializeObject(loginRequestModel);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            // The two counters are passed through, so after an error reply they carry the server's
            // LockTime and MissCount headers back to the caller.
            eRet = POST_LOGIN(strURL, ref strRes, buff, m_bUser, ref nLogInFailCnt, ref lockTime);
            LoginResponseStubModel loginResponseModel = null;

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                WebServiceStubUtil.OutputDebugString(1, this, string.Format("** Login OK - Rescode({0})", eRet));

                loginResponseModel = JsonConvert.DeserializeObject<LoginResponseStubModel>(strRes);
                // The session id from the reply replaces any earlier session, so the cookie and
                // the Base64 part of the Authorization header change from the next request on.
                m_strSession = loginResponseModel.SessionId;
                // Stores the plain password passed in, not the encrypted form, because
                // GenerateHttpAuthorization keys its HMAC with it.
                LOGIN_PW = pwd;
                LOGIN_ID = id;
            }
            else
            {
                WebServiceStubUtil.OutputDebugString(1, this, string.Format("** Login Error - Rescode({0}) POST_LOGIN Response ({1})", eRet, strRes));
                
                // Parses the error body. An empty body deserializes to null, which takes the else
                // branch below.
                TsmResponseStubModel tsmResStubModel = JsonConvert.DeserializeObject<TsmResponseStubModel>(strRes);

                //Response Strubmel에서 로그인 실패 응답 코드를 가져와서  코드이넘으로 리턴
                string[] codeStr = (tsmResStubModel != null) ? tsmResStubModel.code.Split('-') : null;
                // string.Split always returns at least one element, so this branch runs whenever
                // the model is non-null. For example, a code "AB-12-401" splits into three parts
                // and gives 401; a last part that is not a number leaves 0.
                if (codeStr != null && codeStr.Length > 0)
                {
                    int number = 0;
                    int.TryParse(codeStr[codeStr.Length - 1], out number);
                    eRet = (HTTP_STATUS_CODE)number;
                }
                else
                {
                    WebServiceStubUtil.OutputDebugString(1, this, string.Format("** POST_SESSION Response parsing fail"));
                    // Reached when the error body was empty or JSON null, so there is no server
                    // code to report.
                    eRet = HTTP_STATUS_CODE.HTTP_UNAUTHORIZED;
                }
            }
            // Set on every path that reaches here, so after a success it holds the login JSON that
            // GET_LOGIN_RESULT can parse.
            response = strRes;
            return eRet;
        }



        /// <summary>
        /// Parses a login reply, such as the text POST_SESSION returns in response, and copies
        /// selected fields into the ref parameters. It sends no request. logInSiteUID and
        /// licenseStatus are not assigned and keep the caller's values, and the return value is
        /// always 0. Malformed JSON makes DeserializeObject throw.
        /// </summary>
        public uint GET_LOGIN_RESULT(string jsonData, ref string logInUserUID, ref string logInUserGroupUID, ref string logInSiteUID, ref uint passwordChangePeriod, ref string sessionID, ref uint licenseStatus, ref uint licenseFeatureID, ref uint licenseCap)
        {
            LoginResponseStubModel loginResponseModel = null;
            loginResponseModel = JsonConvert.DeserializeObject<LoginResponseStubModel>(jsonData);

            logInUserUID = loginResponseModel.UID;
            logInUserGroupUID = loginResponseModel.UserGroupUID;
            passwordChangePeriod = (uint)loginResponseModel.PasswordChangePeriod;
            sessionID = loginResponseModel.SessionId;
            licenseFeatureID = (uint)loginResponseModel.LicenseFeatureID;
            // LicenseCap arrives as text. TryParse writes 0 into licenseCap when it is null or not
            // a plain unsigned number, so "100" gives 100 and "abc" gives 0.
            uint.TryParse(loginResponseModel.LicenseCap, out licenseCap);

            return 0;
        }

        /// <summary>
        /// Logs in with the stored LOGIN_ID and LOGIN_PW through the signed POST rather than
        /// POST_LOGIN. The request therefore carries an Authorization header, times out after 10
        /// seconds, and ignores lockout headers in an error reply. On HTTP_OK it fills loginRes and
        /// stores the new session id; otherwise loginRes is untouched and the HTTP status is
        /// returned as it is.
        /// </summary>
        public HTTP_STATUS_CODE POST_SESSION(ref LoginResponseStubModel loginRes)
        {
            HTTP_STATUS_CODE eRet = 0;

            string strRes = "";

            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Session";

            LoginRequestStubModel loginRequestModel = new LoginRequestStubModel();
            loginRequestModel.id = m_strLoginID;
            loginRequestModel.password = EncryptPassword(m_strLoginPW);
            // Unlike the other overload, IP and client version are not parameters: every login
            // made here reports the loopback address and the fixed clientVersion text below.
            loginRequestModel.ip = "127.0.0.1";
            // The service number follows m_bUser: 3 when it is true, 5 when it is false.
            if (m_bUser)
            {
                loginRequestModel.service = 3;
            }
            else
            {
                loginRequestModel.service = 5;      // 5 : TSMC
            }
            loginRequestModel.clientVersion = "v1.3.0";

            string strTest = JsonConvert.SerializeObject(loginRequestModel);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            // Going through POST means AddAuthorizationHeader runs before any session exists. With
            // an empty session it sets m_strSession to "0" and signs with that value, keyed by
            // LOGIN_PW.
            eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                loginRes = JsonConvert.DeserializeObject<LoginResponseStubModel>(strRes);

                // Replaces the "0" placeholder, or an older session, with the server's id for all
                // later calls.
                m_strSession = loginRes.SessionId;
            }

            return eRet;
        }

        /// <summary>
        /// Sends a signed PUT with no body to the session endpoint, using the current session
        /// cookie. The reply body goes into a local and is discarded, so only the status comes
        /// back. A session is required, because PUT exempts no URL.
        /// </summary>
        public HTTP_STATUS_CODE PUT_SESSION()
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Session";
            string strRes = "";
            return PUT(strURL, ref strRes, null, m_bUser);
        }

        /// <summary>
        /// Odyssey Interface Start
        /// </summary>

        public HTTP_STATUS_CODE GET_COMPONENT(Guid uid, ref ComponentStubModel component)
        {
            // Reads one component by GUID from the v3 API. Guid.ToString() gives the 36-character
            // hyphenated form. component is replaced only on HTTP_OK.
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components/" + uid.ToString();
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                // m_JsonSettings makes JSON nulls leave the members at their defaults.
                component = JsonConvert.DeserializeObject<ComponentStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// Same as GET_COMPONENT but under "/v3/servers/", with strUuid inserted as text without
        /// checking. The reply is read into the same ComponentStubModel type.
        /// </summary>
        public HTTP_STATUS_CODE GET_SERVER(string strUuid, ref ComponentStubModel component)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers/" + strUuid;
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                component = JsonConvert.DeserializeObject<ComponentStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// One page of components from the v2 API, filtered by type and parent. component_type is
        /// inserted without URL escaping. componentList is replaced only on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_COMPONENT_LIST(string component_type, Guid parent, Guid usergroup, long page, long page_count, ref ComponentListStubModel componentList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components?component_type=" + component_type;
            str += "&parent=" + parent.ToString();
            // Page 0 adds no paging parameters at all. For example, page 2 with page_count 50
            // appends "&page=2&page_count=50".
            if (page != 0)
            {
                str += "&page=" + page;
                str += "&page_count=" + page_count;
            }
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                componentList = JsonConvert.DeserializeObject<ComponentListStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Registers a component under its parent server by posting to
        /// "/v3/servers/{parentGuid}/components" with a signed POST. The "/v3/servers" fragment
        /// lets it run without a session, but the signature still needs a non-null LOGIN_PW.
        /// </summary>
        public HTTP_STATUS_CODE POST_COMPONENT(ComponentStubModel component, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers/" + component.parentGuid + "/components";
            string strRes = "";

            // DefaultValueHandling.Ignore drops every member equal to its type's default. A field
            // deliberately set to 0, false, null or Guid.Empty is therefore not sent at all.
            string strTest = JsonConvert.SerializeObject(component, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Posts to "/v3/components" without an Authorization header. The absent header and the
        /// "/v3/components" exemption together let it work before any login.
        /// </summary>
        public HTTP_STATUS_CODE POST_COMPONENT_WITHOUT_SERVER(ComponentStubModel component, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(component, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST_WITHOUT_AUTOHRIZATION(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Same URL and body as POST_COMPONENT, but sent through POST_WITHOUT_AUTOHRIZATION, so no
        /// Authorization header is attached and m_strLoginPW is not needed.
        /// </summary>
        public HTTP_STATUS_CODE POST_DECODER_SERVER(ComponentStubModel component, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers/" + component.parentGuid + "/components";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(component, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST_WITHOUT_AUTOHRIZATION(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Replaces a component with a signed PUT. The reply body is discarded and only the status
        /// is returned.
        /// </summary>
        public HTTP_STATUS_CODE PUT_COMPONENT(Guid uid, ComponentStubModel component)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components/" + uid.ToString();
            string strRes = "";

            // Plain serialization writes every member, nulls and zeros included, unlike
            // PATCH_COMPONENT, which leaves nulls out.
            string strTest = JsonConvert.SerializeObject(component);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            return eRet;
        }
        /// <summary>
        /// Maps one component to a server. The body is a JSON array holding one GUID string, so
        /// each call sends exactly one mapping.
        /// </summary>
        public HTTP_STATUS_CODE PUT_COMPONENT_MAPPING(Guid serverUuid, Guid componentUuid)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers/" + serverUuid.ToString() + "/components-mapping";
            List<string> guidList = new List<string>();
            guidList.Add(componentUuid.ToString());

            string strRes = "";

            string strTest = JsonConvert.SerializeObject(guidList);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Partial update: NullValueHandling.Ignore omits null members, so only the fields that
        /// were set reach the server. Non-null defaults such as 0 or false are still sent.
        /// </summary>
        public HTTP_STATUS_CODE PATCH_COMPONENT(Guid uid, ComponentStubModel component)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components/" + uid.ToString();
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(component, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PATCH(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Deletes a component with the bodiless DELETE and returns only the status.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_COMPONENT(Guid uid, bool depth = false)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components/" + uid.ToString();

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }


        /// <summary>
        /// Sends DDNS settings with ddns_type as a query parameter. response is filled only when
        /// the call returns HTTP_OK and ddns_type is exactly "request", compared case-sensitively;
        /// for any other type the reply body is discarded.
        /// </summary>
        public HTTP_STATUS_CODE PUT_COMPONENT_DDNS(Guid uid, string ddns_type, DDNSStubModel ddns, ref DDNSStubModel response)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + uid.ToString() + "?ddns_type=" + ddns_type;
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(ddns);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK && ddns_type == "request")
            {
                response = JsonConvert.DeserializeObject<DDNSStubModel>(strRes);
            }

            return eRet;
        }


        /// <summary>
        /// Reads in two phases. One GET of "/v3/servers?type=all" returns the summaries; then the
        /// GUIDs whose type equals serverType are fetched in GuidList batches of up to 200 and
        /// appended to serverList, which must already exist. The result is the status of the last
        /// request made, so a failed early batch can be hidden by a later success. If no server
        /// matches, it is the status of the first GET.
        /// </summary>
        public HTTP_STATUS_CODE GET_SERVER_LIST(long serverType, ref List<ComponentStubModel> serverList)
        {
            HTTP_STATUS_CODE eRet = 0;
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers?type=all";
            string strJson = "";

            eRet = GET(str, ref strJson, m_bUser);
            List<ComponentStubModel> list = null;
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                list = JsonConvert.DeserializeObject<List<ComponentStubModel>>(strJson);
            }

            // A failed first GET leaves list null, so nothing more is requested and that failure
            // is returned.
            if (list != null && list.Count > 0)
            {
                strJson = "";
                int count = 0;
                str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers?GuidList=";

                for (int i = 0; i < list.Count; i++)
                {
                    // Non-matching servers add nothing but still advance i, which the last-index
                    // test below depends on.
                    if (list[i].type == serverType)
                    {
                        str += list[i].guid;
                        str += ",";
                        count++;
                    }

                    // A batch is sent when 200 GUIDs are gathered or at the last list index, and
                    // only if at least one GUID is pending. For example, 450 matching servers give
                    // batches of 200, 200 and 50, and the last batch still goes out when the final
                    // list entry does not match.
                    if (count != 0 && (count == 200 || i == list.Count - 1))
                    {
                        // Removes the trailing comma left by the loop, turning "...GuidList=a,b,"
                        // into "...GuidList=a,b". Each GUID adds 37 characters (36 plus a comma),
                        // so a full batch adds 7400 before the trim.
                        str = str.Substring(0, str.Length - 1);

                        // strJson is reused for each batch. A failed batch adds nothing, and the
                        // next batch still runs.
                        eRet = GET(str, ref strJson, m_bUser);

                        // Parse & Insert to Nano Data Structure
                        if (eRet == HTTP_STATUS_CODE.HTTP_OK)
                        {
                            serverList.AddRange(JsonConvert.DeserializeObject<List<ComponentStubModel>>(strJson, m_JsonSettings));
                        }

                        // The base URL is rebuilt and the counter reset, so each batch starts
                        // empty.
                        str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers?GuidList=";
                        count = 0;
                    }

                }
            }


            return eRet;
        }


        /// <summary>
        /// Same two-phase read without a type filter. Every server listed by "/v3/servers?type=all"
        /// is fetched again in GuidList batches of up to 200 and appended to serverList. The last
        /// request's status is returned.
        /// </summary>
        public HTTP_STATUS_CODE GET_SERVER_LIST(ref List<ComponentStubModel> serverList)
        {
            HTTP_STATUS_CODE eRet = 0;
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers?type=all";
            string strJson = "";

            eRet = GET(str, ref strJson, m_bUser);
            List<ComponentStubModel> list = null;
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                list = JsonConvert.DeserializeObject<List<ComponentStubModel>>(strJson);
            }

            if (list != null && list.Count > 0)
            {
                strJson = "";
                int count = 0;
                str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers?GuidList=";

                for (int i = 0; i < list.Count; i++)
                {
                    str += list[i].guid;
                    str += ",";
                    count++;

                    // Every entry counts here, so count is at least 1 and the count != 0 guard of
                    // the filtered overload is not needed. For example, 401 servers give batches
                    // of 200, 200 and 1.
                    if (count == 200 || i == list.Count - 1)
                    {
                        str = str.Substring(0, str.Length - 1);

                        eRet = GET(str, ref strJson, m_bUser);

                        // Parse & Insert to Nano Data Structure
                        if (eRet == HTTP_STATUS_CODE.HTTP_OK)
                        {
                            serverList.AddRange(JsonConvert.DeserializeObject<List<ComponentStubModel>>(strJson, m_JsonSettings));
                        }

                        str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers?GuidList=";
                        count = 0;
                    }

                }
            }


            return eRet;
        }

        /// <summary>
        /// Lists a server's components. The first GET returns the component summaries under that
        /// server; their GUIDs are then fetched again in batches of up to 200 from
        /// "/v3/components?GuidList=" and appended to componentList. The status of the last request
        /// is returned.
        /// </summary>
        public HTTP_STATUS_CODE GET_COMPONENTV2_LIST(string strServerUuid, ref List<ComponentStubModel> componentList)
        {
            HTTP_STATUS_CODE eRet = 0;
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers/" + strServerUuid + "/components";
            string strJson = "";

            eRet = GET(strURL, ref strJson, m_bUser);
            List<ComponentStubModel> componentsList = null;
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                // The summary list uses the default Newtonsoft settings; the batched results below
                // use m_JsonSettings.
                componentsList = JsonConvert.DeserializeObject<List<ComponentStubModel>>(strJson);
            }

            if (componentsList != null && componentsList.Count > 0)
            {
                strJson = "";
                int count = 0;
                strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components?GuidList=";

                for (int i = 0; i < componentsList.Count; i++)
                {
                    strURL += componentsList[i].guid;
                    strURL += ",";
                    count++;

                    // Same batching rule as the unfiltered server list: a request every 200 GUIDs
                    // plus one for any remainder at the last index.
                    if (count == 200 || i == componentsList.Count - 1)
                    {
                        strURL = strURL.Substring(0, strURL.Length - 1);

                        eRet = GET(strURL, ref strJson, m_bUser);

                        // Parse & Insert to Nano Data Structure
                        if (eRet == HTTP_STATUS_CODE.HTTP_OK)
                        {
                            componentList.AddRange(JsonConvert.DeserializeObject<List<ComponentStubModel>>(strJson, m_JsonSettings));
                        }

                        strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components?GuidList=";
                        count = 0;
                    }

                }
            }


            return eRet;
        }

        /// <summary>
        /// Fetches components for a GUID list concurrently. GUIDs are grouped 128 per URL, all URLs
        /// go to GET_PARALLEL, and the bodies are appended to componentList only if every batch
        /// returned 200. After any failure nothing is added, not even from batches that succeeded.
        /// The appended order follows request completion, not lstComponentGuid.
        /// </summary>
        public HTTP_STATUS_CODE GET_COMPONENT_GUID_LIST( List<Guid> lstComponentGuid, ref List<ComponentStubModel> componentList)
        {
            
            HTTP_STATUS_CODE eRet = 0;

            List<String> sResponse = new List<String>();
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components?GuidList=";
            int count = 0;
            List<String> lstUrl = new List<string>();
            for (int i = 0; i < lstComponentGuid.Count; i++)
            {
                strURL += (lstComponentGuid[i]);
                strURL += ",";
                count++;

                // For example, 300 GUIDs produce URLs with 128, 128 and 44 GUIDs. An empty input
                // list builds no URL, GET_PARALLEL returns 200 with no bodies, and nothing is
                // added.
                if (count == 128 || i == lstComponentGuid.Count - 1)
                {
                    strURL = strURL.Substring(0, strURL.Length - 1);
                    lstUrl.Add(strURL);
                    strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components?GuidList=";
                    count = 0;
                }

            }

            // GET_PARALLEL assigns a new list to sResponse, so the list created above only fills
            // the ref slot.
            eRet = GET_PARALLEL(lstUrl, ref sResponse, m_bUser);

            // Parse & Insert to Nano Data Structure

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                // Each body is the JSON array for one batch. Empty bodies were already dropped by
                // GET_PARALLEL.
                foreach (string response in sResponse)
                {
                    componentList.AddRange(JsonConvert.DeserializeObject<List<ComponentStubModel>>(response, m_JsonSettings));
                }

            }

            return eRet;

        }

        /// <summary>
        /// Lists the channels of one component. The first GET returns channel summaries, and their
        /// GUIDs are then fetched again in batches of up to 300 from "/v3/channels?GuidList=" and
        /// appended to channelList. Only the last request's status is returned, so an earlier
        /// failed batch can go unreported.
        /// </summary>
        public HTTP_STATUS_CODE GET_CHANNELV2_LIST(string strComponentUuid, ref List<ChannelStubModel> channelList)
        {
            HTTP_STATUS_CODE eRet = 0;
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components/" + strComponentUuid + "/channels";
            string strJson = "";

            eRet = GET(strURL, ref strJson, m_bUser);
            List<ChannelStubModel> channelsList = null;
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                // The summary pass ignores JSON nulls, while the batched pass uses m_JsonSettings,
                // which also ignores them.
                channelsList = JsonConvert.DeserializeObject<List<ChannelStubModel>>(strJson, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }

            if (channelsList != null && channelsList.Count > 0)
            {
                strJson = "";
                int count = 0;
                strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channels?GuidList=";

                for (int i = 0; i < channelsList.Count; i++)
                {
                    strURL += channelsList[i].guid;
                    strURL += ",";
                    count++;

                    // max length is 8192
                    if (count == 300 || i == channelsList.Count - 1)
                    {
                        strURL = strURL.Substring(0, strURL.Length - 1);

                        eRet = GET(strURL, ref strJson, m_bUser);

                        // Parse & Insert to Nano Data Structure
                        if (eRet == HTTP_STATUS_CODE.HTTP_OK)
                        {
                            channelList.AddRange(JsonConvert.DeserializeObject<List<ChannelStubModel>>(strJson, m_JsonSettings));
                        }

                        strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channels?GuidList=";
                        count = 0;
                    }

                }
            }

            return eRet;
        }

        /// <summary>
        /// One GET of a component's channels, read straight into BaseObjStubModel entries without
        /// the GuidList second pass of GET_CHANNELV2_LIST. On HTTP_OK, channelList is replaced, not
        /// appended to.
        /// </summary>
        public HTTP_STATUS_CODE GET_CHANNEL_SUMMARY_LIST(Guid ComponentUuid, ref List<BaseObjStubModel> channelList)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components/" + ComponentUuid.ToString() + "/channels";
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                channelList = JsonConvert.DeserializeObject<List<BaseObjStubModel>>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Fetches channels by GUID concurrently, 192 per URL, through GET_PARALLEL. As with
        /// components, the results are appended only when every batch returned 200, and they come
        /// in completion order.
        /// </summary>
        public HTTP_STATUS_CODE GET_CHANNEL_GUID_LIST(List<Guid> lstChannelGuid, ref List<ChannelStubModel> channelList)
        {
            
            HTTP_STATUS_CODE eRet = 0;

            List<String> sResponse = new List<String>();
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channels?GuidList=";
            int count = 0;
            List<String> lstURL = new List<string>();
            for (int i = 0; i < lstChannelGuid.Count; i++)
            {
                strURL += (lstChannelGuid[i]);
                strURL += ",";
                count++;

                // For example, 400 GUIDs make URLs with 192, 192 and 16 GUIDs. A full batch adds
                // 192 × 37 = 7104 characters before the trailing comma is cut.
                if (count == 192 || i == lstChannelGuid.Count - 1)
                {
                    strURL = strURL.Substring(0, strURL.Length - 1);
                    lstURL.Add(strURL);

                    strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channels?GuidList=";
                    count = 0;
                }

            }

            eRet = GET_PARALLEL(lstURL, ref sResponse, m_bUser);

            // Parse & Insert to Nano Data Structure

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                foreach (string response in sResponse)
                {
                    channelList.AddRange(JsonConvert.DeserializeObject<List<ChannelStubModel>>(response, m_JsonSettings));
                }
            }

            return eRet;

        }

        /// <summary>
        /// Same pattern for channel entities: 128 GUIDs per "/v3/channel-entities?GuidList=" URL,
        /// fetched through GET_PARALLEL and appended to entityList only when all batches returned
        /// 200.
        /// </summary>
        public HTTP_STATUS_CODE GET_ENTITY_GUID_LIST(List<Guid> lstEntityGuid, ref List<EntityStubModel> entityList)
        {

            HTTP_STATUS_CODE eRet = 0;

            List<String> sResponse = new List<String>();
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channel-entities?GuidList=";
            int count = 0;
            List<String> lstUrl = new List<string>();
            for (int i = 0; i < lstEntityGuid.Count; i++)
            {
                strURL += (lstEntityGuid[i]);
                strURL += ",";
                count++;

                if (count == 128 || i == lstEntityGuid.Count - 1)
                {
                    strURL = strURL.Substring(0, strURL.Length - 1);
                    lstUrl.Add(strURL);
                    strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channel-entities?GuidList=";
                    count = 0;
                }

            }

            eRet = GET_PARALLEL(lstUrl, ref sResponse, m_bUser);

            // Parse & Insert to Nano Data Structure

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                foreach (string response in sResponse)
                {
                    entityList.AddRange(JsonConvert.DeserializeObject<List<EntityStubModel>>(response, m_JsonSettings));
                }

            }

            return eRet;

        }

        /// <summary>
        /// Registers a server with a signed POST. "/v3/servers" is exempt from the session check,
        /// so it can run before a login, but the Authorization header still needs a non-null
        /// LOGIN_PW. Members at their default values are left out of the body.
        /// </summary>
        public HTTP_STATUS_CODE POST_SERVER(ComponentStubModel component, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(component, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Full update of a server. DefaultValueHandling.Ignore still drops members equal to their
        /// defaults, so this PUT cannot set a field to 0, false or null.
        /// </summary>
        public HTTP_STATUS_CODE PUT_SERVER(Guid serverUuid, ComponentStubModel component)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers/" + serverUuid.ToString();
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(component, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Partial update of a server: null members are omitted, while zero and false are sent.
        /// </summary>
        public HTTP_STATUS_CODE PATCH_SERVER(Guid serverUuid, ComponentStubModel component)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers/" + serverUuid.ToString();
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(component, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PATCH(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Reads either all servers or one server's components. For each entry whose type equals
        /// channelType, it issues a separate GET by GUID and adds the result to componentList.
        /// Unlike the other methods, it builds URLs with port 9999 instead of m_strPort. The return
        /// value is the status of the last request.
        /// </summary>
        public HTTP_STATUS_CODE GET_COMPONENTV3_LIST(long channelType, string strType, string serverUuid, ref List<ComponentStubModel> componentList)
        {
            HTTP_STATUS_CODE eRet = 0;

            string str = "";
            // strType must be "servers" or "components". Any other value leaves the URL empty, and
            // WebRequest.Create then throws UriFormatException inside GET.
            if (strType == "servers")
            {
                str = m_strHttp + m_strAddress + ":9999/v3/servers";
            }
            else if (strType == "components")
            {
                str = m_strHttp + m_strAddress + ":9999/v3/servers/" + serverUuid + "/components";
            }

            string strJson = "";
            eRet = GET(str, ref strJson, m_bUser);
            List<ComponentStubModel> serversList = null;
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                serversList = JsonConvert.DeserializeObject<List<ComponentStubModel>>(strJson);
            }

            if (serversList != null && serversList.Count > 0)
            {
                foreach (var serverInfo in serversList)
                {
                    if (serverInfo.type == channelType)
                    {
                        strJson = "";
                        // The per-item requests always go to "/v3/servers/{guid}", even when the
                        // list came from a server's components.
                        str = m_strHttp + m_strAddress + ":9999/v3/servers/" + serverInfo.guid;

                        eRet = GET(str, ref strJson, m_bUser);

                        if (eRet == HTTP_STATUS_CODE.HTTP_OK)
                        {
                            ComponentStubModel component = JsonConvert.DeserializeObject<ComponentStubModel>(strJson, m_JsonSettings);
                            componentList.Add(component);
                        }
                    }
                }
            }

            return eRet;
        }


        /// <summary>
        /// Uuid is inserted into the path as given. The bodiless DELETE returns only the status.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_SERVER(string Uuid)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers/" + Uuid;

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }


        /// <summary>
        /// Reads one device from the v2 API. A non-null depth adds "?depth=" followed by the text
        /// as given.
        /// </summary>
        public HTTP_STATUS_CODE GET_DEVICE(Guid uid, string depth, ref DeviceStubModel device)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices/" + uid.ToString();
            if (depth != null)
            {
                str += "?depth=" + depth;
            }
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                device = JsonConvert.DeserializeObject<DeviceStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Builds a single GET with one uid parameter per GUID, with no batching, and replaces
        /// deviceList with the reply on HTTP_OK. For example, two GUIDs A and B give
        /// "/v3/components?uid=A&amp;uid=B", and an empty list sends "/v3/components" with no
        /// query.
        /// </summary>
        public HTTP_STATUS_CODE GET_DEVICE_BY_UIDLIST(List<Guid> lstUID, ref List<ComponentStubModel> deviceList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components";
            foreach (Guid uid in lstUID)
            {
                // The '?' test switches the separator to '&' after the first parameter.
                if (str.Contains("?"))
                {
                    str += "&uid=" + uid.ToString();
                }
                else
                {
                    str += "?uid=" + uid.ToString();
                }
            }
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                deviceList = JsonConvert.DeserializeObject<List<ComponentStubModel>>(strJson);
            }

            return eRet;
        }




        /// <summary>
        /// One page of devices with optional type, page and depth filters; the component filter is
        /// always added. For example, device_type "x", page 0 and depth null give
        /// "/v2/devices?device_type=x&amp;component=&lt;guid&gt;".
        /// </summary>
        public HTTP_STATUS_CODE GET_DEVICE_LIST(string device_type, Guid component, Guid usergroup, long page, long page_count, string depth, ref DeviceListStubModel deviceList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices";
            if (device_type != null)
            {
                str += "?device_type=" + device_type;
            }
            if (str.Contains("?"))
            {
                str += "&component=" + component.ToString();
            }
            else
            {
                str += "?component=" + component.ToString();
            }
            // By this point the URL always contains '?', because the component filter is always
            // added, so page and depth can append with '&' without checking.
            if (page != 0)
            {
                str += "&page=" + page;
                str += "&page_count=" + page_count;
            }
            if (depth != null)
            {
                str += "&depth=" + depth;
            }
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                deviceList = JsonConvert.DeserializeObject<DeviceListStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Signed POST of a device with default serialization, nulls included. registerRes is
        /// filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_DEVICE(DeviceStubModel device, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(device);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Replaces a device. Members at their default values are left out of the body, and the
        /// reply body is discarded.
        /// </summary>
        public HTTP_STATUS_CODE PUT_DEVICE(Guid uid, DeviceStubModel device)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices/" + uid.ToString();
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(device, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Deletes a v2 device by GUID and returns only the status.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_DEVICE(Guid uid)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices/" + uid.ToString();

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Reads one channel under a device from the v2 API. NullValueHandling.Ignore keeps the
        /// member defaults wherever the JSON holds null.
        /// </summary>
        public HTTP_STATUS_CODE GET_CHANNEL(Guid device_id, Guid channel_id, ref ChannelStubModel channel)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices/" + device_id.ToString() + "/channels/" + channel_id;
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                channel = JsonConvert.DeserializeObject<ChannelStubModel>(strJson, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }

            return eRet;
        }

        /// <summary>
        /// Reads one channel by its GUID alone from the v3 API, with the same null handling.
        /// </summary>
        public HTTP_STATUS_CODE GET_CHANNEL(Guid channel_id, ref ChannelStubModel channel)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channels/" + channel_id.ToString();
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                channel = JsonConvert.DeserializeObject<ChannelStubModel>(strJson, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }

            return eRet;
        }

        /// <summary>
        /// Page 0 sends no query. Otherwise "?page=..&amp;page_count=.." is appended, and the ref
        /// parameter is replaced on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_CHANNEL_LIST(Guid device_id, long page, long page_count, ref ChannelListStubModel deviceList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices/" + device_id.ToString() + "/channels";
            if (page != 0)
            {
                str += "?page=" + page;
                str += "&page_count=" + page_count;
            }
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                deviceList = JsonConvert.DeserializeObject<ChannelListStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Creates a channel under a v2 device with default serialization. registerRes is filled on
        /// HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_CHANNEL(Guid device_id, ChannelStubModel channel, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices/" + device_id.ToString() + "/channels";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(channel);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Posts the whole channel list in one body and keeps only the first entry of the reply
        /// list in registerRes. An empty reply list leaves registerRes unchanged.
        /// </summary>
        public HTTP_STATUS_CODE POST_CHANNELV2_LIST(string strComponentUuid, List<ChannelStubModel> channelList, ref RegisterChannelResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/components/" + strComponentUuid + "/channels";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(channelList);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                var registerResList = JsonConvert.DeserializeObject<List<RegisterChannelResStubModel>>(strRes, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                if (registerResList.Count > 0)
                {
                    registerRes = registerResList[0];
                }
            }

            return eRet;
        }

        /// <summary>
        /// Sends the complete channel object to "/v3/channels/{channel_id}", nulls and defaults
        /// included, indented only for readability.
        /// </summary>
        public HTTP_STATUS_CODE PUT_CHANNEL(Guid device_id, Guid channel_id, ChannelStubModel channel)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channels/" + channel_id.ToString();
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(channel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Bulk PUT: all channels go in one JSON array to "/v3/channels", so the ids travel inside
        /// the body rather than in the path.
        /// </summary>
        public HTTP_STATUS_CODE PUT_CHANNEL_LIST(List<ChannelStubModel> lstChannel)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channels";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(lstChannel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Partial channel update: null members are omitted, so only the fields that were set are
        /// changed.
        /// </summary>
        public HTTP_STATUS_CODE PATCH_CHANNEL(Guid device_id, Guid channel_id, ChannelStubModel channel)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channels/" + channel_id.ToString();
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(channel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PATCH(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// v2 path built from numeric ids using long's ToString.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_CHANNEL(long device_id, long channel_id)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices/" + device_id + "/channels/" + channel_id;

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }

        /// <summary>
        /// v3 deletion by channel GUID; only the status is returned.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_CHANNEL(Guid channel_id)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channels/" + channel_id.ToString();

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Reads a v2 layout. The '?' test can choose '&amp;' only if device_id or layout_id
        /// already put a '?' into the path.
        /// </summary>
        public HTTP_STATUS_CODE GET_WALL_LAYOUT(string device_id, string layout_id, string depth, ref WallLayoutStubModel layout)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/layouts/" + layout_id;
            if (depth != null)
            {
                if (str.Contains("?"))
                {
                    str += "&depth=" + depth;
                }
                else
                {
                    str += "?depth=" + depth;
                }
            }

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                layout = JsonConvert.DeserializeObject<WallLayoutStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Builds an optional query. device_id and usergroup_id skip their filter only when exactly
        /// "", and depth is skipped only when null. For example, device "d", usergroup "" and depth
        /// "1" give "/v2/components/layouts?component=d&amp;depth=1". A null device_id is not "",
        /// so it appends "?component=" with no value.
        /// </summary>
        public HTTP_STATUS_CODE GET_WALL_LAYOUT_LIST(string device_id, string usergroup_id, string depth, ref WallLayoutListStubModel layoutList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/layouts";
            if (device_id != "")
            {
                if (str.Contains("?"))
                {
                    str += "&component=" + device_id;
                }
                else
                {
                    str += "?component=" + device_id;
                }

            }

            if (usergroup_id != "")
            {
                if (str.Contains("?"))
                {
                    str += "&usergroup=" + usergroup_id;
                }
                else
                {
                    str += "?usergroup=" + usergroup_id;
                }

            }

            if (depth != null)
            {
                if (str.Contains("?"))
                {
                    str += "&depth=" + depth;
                }
                else
                {
                    str += "?depth=" + depth;
                }
            }

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                layoutList = JsonConvert.DeserializeObject<WallLayoutListStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Creates a layout under a component. Default-valued members are omitted, and registerRes
        /// is filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_WALL_LAYOUT(string device_id, WallLayoutStubModel layout, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/layouts";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(layout, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Replaces a layout. Members at their defaults are left out, so they cannot be reset to 0
        /// or false this way.
        /// </summary>
        public HTTP_STATUS_CODE PUT_WALL_LAYOUT(string device_id, string layout_id, WallLayoutStubModel layout)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/layouts/" + layout_id;
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(layout, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Deletes a layout by component and layout id and returns only the status.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_WALL_LAYOUT(string device_id, string layout_id)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/layouts/" + layout_id;

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Reads a v2 sequence. A non-null depth becomes the only query parameter.
        /// </summary>
        public HTTP_STATUS_CODE GET_SEQUENCE(string device_id, string sequence_id, string depth, ref SequenceStubModel sequence)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/sequences/" + sequence_id;
            if (depth != null)
            {
                str += "?depth=" + depth;
            }
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                sequence = JsonConvert.DeserializeObject<SequenceStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Same filter rules as the layout list: device_id and usergroup are skipped when "", and
        /// sequence_type and depth when null. The '?' test makes the first filter present start the
        /// query.
        /// </summary>
        public HTTP_STATUS_CODE GET_SEQUENCE_LIST(string device_id, string sequence_type, string usergroup, string depth, ref SequenceListStubModel sequenceList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/sequences";
            if (device_id != "")
            {
                if (str.Contains("?"))
                {
                    str += "&component=" + device_id;
                }
                else
                {
                    str += "?component=" + device_id;
                }
            }

            if (sequence_type != null)
            {
                if (str.Contains("?"))
                {
                    str += "&sequence_type=" + sequence_type;
                }
                else
                {
                    str += "?sequence_type=" + sequence_type;
                }
            }

            if (usergroup != "")
            {
                if (str.Contains("?"))
                {
                    str += "&usergroup=" + usergroup;
                }
                else
                {
                    str += "?usergroup=" + usergroup;
                }
            }

            if (depth != null)
            {
                if (str.Contains("?"))
                {
                    str += "&depth=" + depth;
                }
                else
                {
                    str += "?depth=" + depth;
                }
            }

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                sequenceList = JsonConvert.DeserializeObject<SequenceListStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Creates a sequence with default serialization, so nulls and zeros are sent, unlike
        /// PUT_SEQUENCE.
        /// </summary>
        public HTTP_STATUS_CODE POST_SEQUENCE(string device_id, SequenceStubModel sequence, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/sequences";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(sequence);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Replaces a sequence, leaving default-valued members out of the body.
        /// </summary>
        public HTTP_STATUS_CODE PUT_SEQUENCE(string device_id, string sequence_id, SequenceStubModel sequence)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/sequences/" + sequence_id;
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(sequence, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Deletes a sequence and returns only the status.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_SEQUENCE(string device_id, string sequence_id)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/sequences/" + sequence_id;

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Reads a v2 spot, with optional depth.
        /// </summary>
        public HTTP_STATUS_CODE GET_SPOT(string device_id, string spot_id, string depth, ref SpotStubModel spot)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/spots/" + spot_id;
            if (depth != null)
            {
                str += "?depth=" + depth;
            }
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                spot = JsonConvert.DeserializeObject<SpotStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Same filter rules again: device_id and usergroup are skipped when "", and spot_type and
        /// depth when null.
        /// </summary>
        public HTTP_STATUS_CODE GET_SPOT_LIST(string device_id, string spot_type, string usergroup, string depth, ref SpotListStubModel spotList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/spots";
            if (device_id != "")
            {
                if (str.Contains("?"))
                {
                    str += "&component=" + device_id;
                }
                else
                {
                    str += "?component=" + device_id;
                }
            }

            if (spot_type != null)
            {
                if (str.Contains("?"))
                {
                    str += "&spot_type=" + spot_type;
                }
                else
                {
                    str += "?spot_type=" + spot_type;
                }
            }
            if (usergroup != "")
            {
                if (str.Contains("?"))
                {
                    str += "&usergroup=" + usergroup;
                }
                else
                {
                    str += "?usergroup=" + usergroup;
                }
            }

            if (depth != null)
            {
                if (str.Contains("?"))
                {
                    str += "&depth=" + depth;
                }
                else
                {
                    str += "?depth=" + depth;
                }
            }

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                spotList = JsonConvert.DeserializeObject<SpotListStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Creates a spot with default serialization. registerRes is filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_SPOT(string device_id, SpotStubModel spot, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/spots";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(spot);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(str, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Replaces a spot, leaving default-valued members out of the body.
        /// </summary>
        public HTTP_STATUS_CODE PUT_SPOT(string device_id, string spot_id, SpotStubModel spot)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/spots/" + spot_id;
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(spot, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Deletes a spot and returns only the status.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_SPOT(string device_id, string spot_id)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + device_id + "/spots/" + spot_id;

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }

        /// <summary>
        /// v2 path built from numeric device and program ids.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_PROGRAM(long device_id, long program_id)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/devices/" + device_id + "/programs/" + program_id;

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Reads a user group's mappings. A non-null mapping_type becomes the only query parameter.
        /// </summary>
        public HTTP_STATUS_CODE GET_USERGROUP_MAPPING(long usergroup_id, string mapping_type, ref UserGroupMappingListStubModel mappingList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/domains/usergroups/" + usergroup_id + "/mapping";
            if (mapping_type != null)
            {
                str += "?mapping_type=" + mapping_type;
            }
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                mappingList = JsonConvert.DeserializeObject<UserGroupMappingListStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Posts the mapping list. The reply body is read into a local and discarded.
        /// </summary>
        public HTTP_STATUS_CODE POST_USERGROUP_MAPPING(long usergroup_id, UserGroupMappingListStubModel mappingList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/domains/usergroups/" + usergroup_id + "/mapping";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(mappingList);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(str, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Deletes one mapping entry by numeric ids and returns only the status.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_USERGROUP_MAPPING(long usergroup_id, long spot_id)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/domains/usergroups/" + usergroup_id + "/mapping/" + spot_id;

            HTTP_STATUS_CODE eRet = DELETE(str, m_bUser);

            return eRet;
        }

        /// <summary>
        /// component_type is always appended, even when null, in which case the query ends in
        /// "component_type=".
        /// </summary>
        public HTTP_STATUS_CODE GET_COMPONENT_MAPPING(long component_id, string component_type, ref DeviceChannelMappingListStubModel mappingList)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + component_id + "/mapping?component_type=" + component_type;
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                mappingList = JsonConvert.DeserializeObject<DeviceChannelMappingListStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Odyssey Interface End
        /// </summary>
     
        public HTTP_STATUS_CODE POST_EVENT(EventMessageStubModel eventMsg)
        {
            // "/V1/Workflow/Event" is not exempt from the session check, so posting an event
            // requires a login. The reply body is discarded.
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow/Event";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(eventMsg);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            return POST(str, ref strRes, buff, m_bUser);
        }
  

        /// <summary>
        /// Encrypts a password for the login body. A random 16-byte IV is made for each call, the
        /// text is AES-encrypted with the key assigned below, and the result is the IV followed by
        /// the ciphertext as uppercase hex without separators. For example, "abc" fills one padded
        /// 16-byte block, giving 32 bytes and 64 hex characters; a 16-character ASCII password
        /// needs an extra padding block, giving 48 bytes and 96 characters.
        /// </summary>
        public static string EncryptPassword(string password)
        {
            byte[] encrypted = null;
            // Replaced by GenerateIV's result. The IV is sent in front of the ciphertext because
            // CBC decryption needs the same IV.
            byte[] iv = new byte[16];

            try
            {
                System.Security.Cryptography.RijndaelManaged myRijndael = new System.Security.Cryptography.RijndaelManaged();
                myRijndael.Key = new byte[16] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
                // RijndaelManaged defaults to 128-bit blocks, CBC mode and PKCS7 padding, and
                // GenerateIV gives 16 bytes. A 16-byte key selects AES-128.
                myRijndael.GenerateIV();
                iv = myRijndael.IV;
                encrypted = EncryptStringToBytes_AES(password, myRijndael.Key, myRijndael.IV);
                // IV first, then ciphertext: bytes 0-15 are the IV, so the first 32 characters of
                // the hex string are the IV.
                var combinedIvNonceCipher = new byte[iv.Length + encrypted.Length];
                Array.Copy(iv, 0, combinedIvNonceCipher, 0, iv.Length);
                Array.Copy(encrypted, 0, combinedIvNonceCipher, iv.Length, encrypted.Length);
                // Return the encrypted bytes from the memory stream. 
                return BitConverter.ToString(combinedIvNonceCipher).Replace("-", ""); ;

            }
            catch
            {
                // The catch takes every exception type. The null result reaches POST_SESSION,
                // where the password field is serialized as JSON null.
                Console.Read();
                return null;
            }
        }
        /// <summary>
        /// Encrypts plainText with the given key and IV by writing it through a StreamWriter into a
        /// CryptoStream over a MemoryStream. The writer encodes UTF-8 without a byte-order mark, so
        /// non-ASCII characters take several bytes before padding. The ciphertext is read only
        /// after the streams are closed, because closing the CryptoStream writes the final padded
        /// block. An empty string still yields one 16-byte padding block.
        /// </summary>
        static byte[] EncryptStringToBytes_AES(string plainText, byte[] Key, byte[] IV)
        {
            // Check arguments. 
            if (Key == null || Key.Length <= 0)
            {
                // Only null or empty arrays are rejected here. A key of the wrong length is left
                // to RijndaelManaged, whose Key setter throws CryptographicException.
                throw new ArgumentNullException("StrongPW : Key!!!");
            }
            if (IV == null || IV.Length <= 0)
            {
                throw new ArgumentNullException("StrongPW : IV!!!");
            }

            System.IO.MemoryStream memoryStream = null;
            System.Security.Cryptography.CryptoStream cryptoStream = null;
            System.IO.StreamWriter streamWriter = null;
            System.Security.Cryptography.RijndaelManaged rijndaelManaged = null;

            try
            {
                // Create an RijndaelManaged object 
                // with the specified key and IV. 
                rijndaelManaged = new System.Security.Cryptography.RijndaelManaged();
                rijndaelManaged.Key = Key;
                rijndaelManaged.IV = IV;

                // Create an encryptor to perform the stream transform.
                System.Security.Cryptography.ICryptoTransform rijndaelEncryptor = rijndaelManaged.CreateEncryptor(rijndaelManaged.Key, rijndaelManaged.IV);

                // Create the streams used for encryption. 
                memoryStream = new System.IO.MemoryStream();
                // In write mode, bytes written into cryptoStream are encrypted and passed on to
                // memoryStream.
                cryptoStream = new System.Security.Cryptography.CryptoStream(memoryStream, rijndaelEncryptor, System.Security.Cryptography.CryptoStreamMode.Write);
                {
                    streamWriter = new System.IO.StreamWriter(cryptoStream);
                    {
                        //Write all data to the stream.
                        streamWriter.Write(plainText);
                    }
                }
            }
            finally
            {
                // Closing the writer flushes its buffered text into the CryptoStream and also
                // closes it, which triggers FlushFinalBlock. The later Close calls on streams that
                // are already closed have no further effect.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
                if (cryptoStream != null)
                {
                    cryptoStream.Close();
                }
                // MemoryStream.ToArray still works after Close, which is why the ciphertext is
                // read after this block.
                if (memoryStream != null)
                {
                    memoryStream.Close();
                }

                // Clear disposes the algorithm object after its encryptor has been used.
                if (rijndaelManaged != null)
                {
                    rijndaelManaged.Clear();
                }
            }

            // Return the encrypted bytes from the memory stream. 
            return memoryStream.ToArray();
        }

        /// <summary>
        ///  USER API START
        /// </summary>
        /// 

        public HTTP_STATUS_CODE GET_USER(Guid uid, ref UserStubModel user)
        {
            // The reply is a list wrapper, and only its first USER entry is copied into user. An
            // empty list leaves user unchanged.
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/User/" + uid.ToString();
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                UserListStubModel userListStubModel = JsonConvert.DeserializeObject<UserListStubModel>(strRes);
                if (userListStubModel != null)
                {
                    if (userListStubModel.USER.Count > 0)
                    {
                        user = userListStubModel.USER[0];
                    }
                }
            }

            return eRet;
        }

        /// <summary>
        /// Wraps the single user in the same list model that GET_USER reads, and uses user.UID in
        /// the path.
        /// </summary>
        public HTTP_STATUS_CODE PUT_USER(UserStubModel user)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/User/" + user.UID;
            string strRes = "";
            UserListStubModel userListStubModel = new UserListStubModel();
            userListStubModel.USER = new List<UserStubModel>();
            userListStubModel.USER.Add(user);

            string strTest = JsonConvert.SerializeObject(userListStubModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Posts every user in one body to the user group named by the first user's ParentUID, so
        /// the list must hold at least one user. registerRes is filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_USER(UserListStubModel userList, ref RegisterResListStubModel registerRes)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + userList.USER[0].ParentUID + "/User";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(userList, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);
            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Like GET_USER: only the first USERGROUP entry of the reply list is kept, and an empty
        /// list leaves userGroup unchanged.
        /// </summary>
        public HTTP_STATUS_CODE GET_USERGROUP(Guid uid, ref UserGroupStubModel userGroup)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + uid.ToString();
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                UserGroupListStubModel userListStubModel = JsonConvert.DeserializeObject<UserGroupListStubModel>(strRes);
                if (userListStubModel != null)
                {
                    if (userListStubModel.USERGROUP.Count > 0)
                    {
                        userGroup = userListStubModel.USERGROUP[0];
                    }
                }
            }

            return eRet;
        }

        /// <summary>
        /// The path uses the first entry's UID, while the whole list goes in the body.
        /// </summary>
        public HTTP_STATUS_CODE PUT_USERGROUP(UserGroupListStubModel userGroupListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + userGroupListStubModel.USERGROUP[0].UID;
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(userGroupListStubModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Creates user groups from the list in one body. registerRes is filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_USERGROUP(UserGroupListStubModel userGroupList, ref RegisterResListStubModel registerRes)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(userGroupList, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResListStubModel>(strRes);
            }

            return eRet;
        }
        /// <summary>
        /// Reads the domain object at "/V1/Domain" and replaces model on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_MANAGEMENTSERVER(ref ManagementServerStubModel model)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                model = JsonConvert.DeserializeObject<ManagementServerStubModel>(strRes);
            }

            return eRet;
        }

        public HTTP_STATUS_CODE PUT_MANAGEMENTSERVER(ManagementServerStubModel managementServerStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain";
            string strRes = "";

            // DefaultValueHandling.Include is Newtonsoft's default, so zeros and false are
            // written, unlike most PUT methods in this class.
            string strTest = JsonConvert.SerializeObject(managementServerStubModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Include });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }
        /// <summary>
        /// Reads all sites as one list model, replaced on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_SITE_LIST(ref SiteListStubModel model)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Site";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                model = JsonConvert.DeserializeObject<SiteListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Reads one site, but the reply is the list wrapper, so site is a SiteListStubModel and
        /// not a single entry.
        /// </summary>
        public HTTP_STATUS_CODE GET_SITE(Guid uid, ref SiteListStubModel site)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Site/" + uid.ToString();
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                site = JsonConvert.DeserializeObject<SiteListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Wraps the single site in a SITE list and uses its UID in the path.
        /// </summary>
        public HTTP_STATUS_CODE PUT_SITE(SiteStubModel siteStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Site/" + siteStubModel.UID;
            string strRes = "";
            SiteListStubModel site = new SiteListStubModel();
            site.SITE = new List<SiteStubModel>();
            site.SITE.Add(siteStubModel);

            string strTest = JsonConvert.SerializeObject(site, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Creates sites from a list in one body. registerRes is filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_SITE(SiteListStubModel siteStubModel, ref RegisterResListStubModel registerRes)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Site";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(siteStubModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResListStubModel>(strRes);
            }

            return eRet;
        }
        public HTTP_STATUS_CODE POST_LOG_QUERY(LogQueryStubModel logQueryStubModel, ref RegisterResStubModel registerRes)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/servers";

            return 0;
        }

        /// <summary>
        /// Posts to the same "/V1/Workflow/Event" endpoint as POST_EVENT, with a log-message model
        /// as the body.
        /// </summary>
        public HTTP_STATUS_CODE POST_LOG_MESSAGE(LogMessageStubModel logMessageStubModel)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow/Event";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(logMessageStubModel);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            return POST(str, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Reads one layout into the list model with m_JsonSettings.
        /// </summary>
        public HTTP_STATUS_CODE GET_LAYOUT(Guid layoutUuid, ref LayoutListStubModel layoutListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/Layout/" + layoutUuid.ToString();

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                layoutListModel = JsonConvert.DeserializeObject<LayoutListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        public HTTP_STATUS_CODE GET_LAYOUT_LIST(Guid UsergroupUuid, ref LayoutListStubModel layoutListModel)
        {
            string strURL = "";
            // Guid.Empty selects the unfiltered layout list; any other GUID reads the layouts of
            // that user group.
            if (UsergroupUuid != Guid.Empty)
            {
                strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/Layout/UserGroup/" + UsergroupUuid.ToString();
            }
            else
            {
                strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/Layout";
            }
            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                layoutListModel = JsonConvert.DeserializeObject<LayoutListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// Creates layouts from a list. registerRes is filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_LAYOUT(LayoutListStubModel layoutListModel, ref RegisterResListStubModel registerRes)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/Layout";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(layoutListModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// The path holds no id, so the layouts being updated are identified only inside the body.
        /// Default-valued members are omitted.
        /// </summary>
        public HTTP_STATUS_CODE PUT_LAYOUT(LayoutListStubModel layoutListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/Layout";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(layoutListModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Reads a layout's "/Map" sub-resource into the same list model.
        /// </summary>
        public HTTP_STATUS_CODE GET_LAYOUT_MAP(Guid layoutUuid, ref LayoutListStubModel layoutListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/Layout/" + layoutUuid.ToString() + "/Map";

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                layoutListModel = JsonConvert.DeserializeObject<LayoutListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// Reads a layout's "/Panorama" sub-resource into the same list model.
        /// </summary>
        public HTTP_STATUS_CODE GET_LAYOUT_PANORAMA(Guid layoutUuid, ref LayoutListStubModel layoutListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/Layout/" + layoutUuid.ToString() + "/Panorama";

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                layoutListModel = JsonConvert.DeserializeObject<LayoutListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// Deletes a layout by GUID and returns only the status.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_LAYOUT(Guid layoutUuid)
        {

            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/Layout/" + layoutUuid.ToString();
            return DELETE(strURL, m_bUser);
        }

        /// <summary>
        /// Reads one recording schedule into the list model.
        /// </summary>
        public HTTP_STATUS_CODE GET_RECORDING_SCHEDULE(Guid scheduleUuid, ref RecordScheduleListStubModel recordingScheduleListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Schedule/Recording/" + scheduleUuid.ToString();

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                recordingScheduleListModel = JsonConvert.DeserializeObject<RecordScheduleListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// The URL keeps its trailing '/', and the list endpoint is requested exactly in that form.
        /// </summary>
        public HTTP_STATUS_CODE GET_RECORDING_SCHEDULE_LIST(ref RecordScheduleListStubModel recordingScheduleListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Schedule/Recording/";

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                recordingScheduleListModel = JsonConvert.DeserializeObject<RecordScheduleListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// The reply is deserialized into the same list model type as the request and returned in a
        /// separate ref parameter.
        /// </summary>
        public HTTP_STATUS_CODE POST_RECORDING_SCHEDULE(RecordScheduleListStubModel recordingScheduleListModel, ref RecordScheduleListStubModel resRecordScheduleListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Schedule/Recording/";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(recordingScheduleListModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                resRecordScheduleListStubModel = JsonConvert.DeserializeObject<RecordScheduleListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Updates one recording schedule, omitting default-valued members.
        /// </summary>
        public HTTP_STATUS_CODE PUT_RECORDING_SCHEDULE(Guid scheduleUuid, RecordScheduleListStubModel recordingScheduleListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Schedule/Recording/" + scheduleUuid.ToString();
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(recordingScheduleListModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Reads one schedule into the list model with m_JsonSettings.
        /// </summary>
        public HTTP_STATUS_CODE GET_SCHEDULE(Guid scheduleUuid, ref ScheduleListStubModel scheduleListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Schedule/" + scheduleUuid.ToString();

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                scheduleListModel = JsonConvert.DeserializeObject<ScheduleListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// Reads all schedules, using the trailing-slash URL.
        /// </summary>
        public HTTP_STATUS_CODE GET_SCHEDULE_LIST(ref ScheduleListStubModel scheduleListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Schedule/";

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                scheduleListModel = JsonConvert.DeserializeObject<ScheduleListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// Creates schedules. registerRes receives the reply list on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_SCHEDULE(ScheduleListStubModel scheduleListModel, ref RegisterResListStubModel rgisterResListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Schedule/";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(scheduleListModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                rgisterResListStubModel = JsonConvert.DeserializeObject<RegisterResListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Updates one schedule, omitting default-valued members.
        /// </summary>
        public HTTP_STATUS_CODE PUT_SCHEDULE(Guid scheduleUuid, ScheduleListStubModel scheduleListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Schedule/" + scheduleUuid.ToString();

            string strRes = "";

            string strTest = JsonConvert.SerializeObject(scheduleListModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Reads the channels assigned to a site as a JSON array, replacing the caller's list on
        /// HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_SITE_ASSIGN(Guid siteGuid, ref List<AssignStubModel> assignStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Site/" + siteGuid.ToString() + "/Channels";
            string strRes = "";

            //Assign API 호출
            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                assignStubModel = JsonConvert.DeserializeObject<List<AssignStubModel>>(strRes); //JSON TO MODEL
            }

            return eRet;
        }

        /// <summary>
        /// Assigns channels to a site. The body is a plain JSON array of GUID strings.
        /// </summary>
        public HTTP_STATUS_CODE PUT_SITE_ASSIGN(Guid siteGuid, List<string> guidList)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Site/" + siteGuid.ToString() + "/Channels";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(guidList);

            // MODEL TO JSON
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            //Assign API 호출
            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Removes channel assignments by sending the GUID array as a DELETE body.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_SITE_ASSIGN(Guid siteGuid, List<string> guidList)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Site/" + siteGuid.ToString() + "/Channels";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(guidList);

            // MODEL TO JSON
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            // Passes true instead of m_bUser, so the header uses the TSM scheme word whatever
            // m_bUser holds.
            return DELETE(strURL, ref strRes, buff, true);
        }

        /// <summary>
        /// Reads a user group's permission assignments, ignoring JSON nulls.
        /// </summary>
        public HTTP_STATUS_CODE GET_USERGROUP_ASSIGN(Guid userGroupGuid, ref List<AssignStubModel> list)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + userGroupGuid.ToString() + "/Permission";
            string strRes = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                list = JsonConvert.DeserializeObject<List<AssignStubModel>>(strRes, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Include });
            }

            return eRet;
        }

        /// <summary>
        /// Assigns permissions to a user group by sending the GUID array.
        /// </summary>
        public HTTP_STATUS_CODE PUT_USERGROUP_ASSIGN(Guid userGroupGuid, List<string> guidList)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + userGroupGuid.ToString() + "/Permission";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(guidList);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Removes permissions through a DELETE with a body; like DELETE_SITE_ASSIGN, it passes
        /// true for bUser.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_USERGROUP_ASSIGN(Guid userGroupGuid, List<string> guidList)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + userGroupGuid.ToString() + "/Permission";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(guidList);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return DELETE(strURL, ref strRes, buff, true);
        }

        /// <summary>
        /// Reads all user groups, replacing the caller's model on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_USERGROUP_LIST(ref UserGroupListStubModel userGroupListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                userGroupListStubModel = JsonConvert.DeserializeObject<UserGroupListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Reads the users of one group, replacing the caller's model on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_USER_LIST(Guid userGroupGuid, ref UserListStubModel userListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + userGroupGuid.ToString() + "/User";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                userListStubModel = JsonConvert.DeserializeObject<UserListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Reads the user group's layout mapping as string-to-string pairs, replaced on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_USERGROUP_LAYOUT(Guid userGroupGuid, ref Dictionary<string, string> userGroupMapping)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + userGroupGuid.ToString() + "/Layouts";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                userGroupMapping = JsonConvert.DeserializeObject<Dictionary<string, string>>(strRes, m_JsonSettings);
            }

            return eRet;
        }
        /// <summary>
        /// Sends the dictionary as a JSON object. DefaultValueHandling.Ignore does not drop
        /// dictionary entries, so null values are still written.
        /// </summary>
        public HTTP_STATUS_CODE PUT_USERGROUP_LAYOUT(Guid userGroupGuid, Dictionary<string, string> userGroupMapping)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + userGroupGuid.ToString() + "/Layouts";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(userGroupMapping, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }
        /// <summary>
        /// Removes layouts from a user group through a DELETE body and signs with m_bUser, unlike
        /// the two assign deletions above.
        /// </summary>
        public HTTP_STATUS_CODE DELETE_USERGROUP_LAYOUT(Guid userGroupGuid, List<string> layoutList)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/UserGroup/" + userGroupGuid.ToString() + "/Layouts";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(layoutList, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return DELETE(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// nEventID is sent as the "value" query parameter, and the reply is the full list model.
        /// </summary>
        public HTTP_STATUS_CODE GET_EVENT_TYPE(uint nEventID, ref EventTypeListStubModel eventTypeListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/event/types?value=" + nEventID;

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                eventTypeListModel = JsonConvert.DeserializeObject<EventTypeListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }
        /// <summary>
        /// Reads all event types.
        /// </summary>
        public HTTP_STATUS_CODE GET_EVENT_TYPE_LIST(ref EventTypeListStubModel eventTypeListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/event/types";

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                eventTypeListModel = JsonConvert.DeserializeObject<EventTypeListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }
        /// <summary>
        /// Creates event types. The reply goes into registerRes with m_JsonSettings.
        /// </summary>
        public HTTP_STATUS_CODE POST_EVENT_TYPE(EventTypeListStubModel eventTypeListModel, ref EventTypeListStubModel registerRes)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/event/types";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(eventTypeListModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<EventTypeListStubModel>(strRes, m_JsonSettings);
            }

            return eRet;
        }
        /// <summary>
        /// Updates event types, omitting default-valued members.
        /// </summary>
        public HTTP_STATUS_CODE PUT_EVENT_TYPE(EventTypeListStubModel eventTypeListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/event/types";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(eventTypeListModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Same as PUT_EVENT_TYPE, with "update_type=all" added to the query.
        /// </summary>
        public HTTP_STATUS_CODE PUT_EVENT_TYPE_ALL(EventTypeListStubModel eventTypeListModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/event/types?update_type=all";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(eventTypeListModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Runs an event search and returns both the parsed model and the raw reply text.
        /// </summary>
        public HTTP_STATUS_CODE POST_EVENT_SEARCH(LogQueryStubModel logQueryStubModel, ref WorkFlowMessageStubModel workFlowMessageStubModel, ref string resBody)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow/Event/Search";
            string strTest = JsonConvert.SerializeObject(logQueryStubModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Include });
            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            // resBody is passed straight to POST, so on an error status it keeps whatever the
            // caller put in it.
            HTTP_STATUS_CODE eRet = POST(strURL, ref resBody, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                workFlowMessageStubModel = JsonConvert.DeserializeObject<WorkFlowMessageStubModel>(resBody, m_JsonSettings);
            }

            return eRet;
        }
        /// <summary>
        /// guid is appended as given, to read an earlier search by its id.
        /// </summary>
        public HTTP_STATUS_CODE GET_EVENT_SEARCH_HISTORY(string guid, ref WorkFlowMessageStubModel workFlowMessageStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow/Event/Search/" + guid;

            string strJson = "";
            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                workFlowMessageStubModel = JsonConvert.DeserializeObject<WorkFlowMessageStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// fileName is inserted into the path without escaping, so characters such as '?' or '/'
        /// change the URL's meaning.
        /// </summary>
        public HTTP_STATUS_CODE GET_FILE_NAME(string fileName, ref FileInfoStubModel fileInfoStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v1/system/fileinfos/name/" + fileName;
            string strJson = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                fileInfoStubModel = JsonConvert.DeserializeObject<FileInfoStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// Reads the license list with m_JsonSettings.
        /// </summary>
        public HTTP_STATUS_CODE GET_LICENSE_LIST(ref LicenseListStubModel licenseListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/license";
            string strJson = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                licenseListStubModel = JsonConvert.DeserializeObject<LicenseListStubModel>(strJson, m_JsonSettings);
            }

            return eRet;
        }

        /// <summary>
        /// Creates e-mail entries. registerRes is filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_EMAIL(EmailListStubModel emailListStubModel, ref RegisterResListStubModel registerRes)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Email";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(emailListStubModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Reads e-mail settings, ignoring JSON nulls.
        /// </summary>
        public HTTP_STATUS_CODE GET_EMAIL(ref EmailListStubModel emailListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Email";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                emailListStubModel = JsonConvert.DeserializeObject<EmailListStubModel>(strRes, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }

            return eRet;
        }

        /// <summary>
        /// The path uses the first EMAIL entry's UID, so the list must not be empty.
        /// </summary>
        public HTTP_STATUS_CODE PUT_EMAIL(EmailListStubModel emailListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Email/" + emailListStubModel.EMAIL[0].UID;
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(emailListStubModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            return PUT(strURL, ref strRes, buff, m_bUser);
        }


        /// <summary>
        /// Creates event-action rules. registerRes is filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_EVENTACTION_TABLE(EventActionListStubModel eventActionListStubModel, ref RegisterResListStubModel registerRes)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(eventActionListStubModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);


            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Queries event actions with a POST that carries the query model, not with a GET, because
        /// the criteria travel in the body.
        /// </summary>
        public HTTP_STATUS_CODE GET_EVENTACTION_TABLE(EventActionQueryStubModel eventActionQueryStubModel, ref EventActionListStubModel eventActionListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow/event";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(eventActionQueryStubModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                eventActionListStubModel = JsonConvert.DeserializeObject<EventActionListStubModel>(strRes);
            }

            return eRet;
        }
        /// <summary>
        /// Reads all event actions with a plain GET.
        /// </summary>
        public HTTP_STATUS_CODE GET_EVENTACTION_TABLE(ref EventActionListStubModel eventActionListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                eventActionListStubModel = JsonConvert.DeserializeObject<EventActionListStubModel>(strRes); //JSON TO MODEL
            }

            return eRet;
        }

        /// <summary>
        /// Updates event actions: nulls are omitted, and default values such as 0 and false are
        /// still sent.
        /// </summary>
        public HTTP_STATUS_CODE PUT_EVENTACTION_TABLE(EventActionListStubModel eventActionListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(eventActionListStubModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Include });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            return PUT(strURL, ref strRes, buff, m_bUser);
        }

        /// <summary>
        /// Reads one event action by GUID into the list model.
        /// </summary>
        public HTTP_STATUS_CODE GET_EVENTACTION(Guid guid, ref EventActionListStubModel eventActionListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow/" + guid.ToString();
            string strJson = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                eventActionListStubModel = JsonConvert.DeserializeObject<EventActionListStubModel>(strJson); //JSON TO MODEL
            }

            return eRet;
        }

        /// <summary>
        /// Creates favorites for a user. registerRes is filled on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE POST_FAVORITE(Guid userGuid, FavoriteListStubModel favoriteListStubModel, ref RegisterResListStubModel registerRes)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/User/" + userGuid.ToString() + "/Favorite";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(favoriteListStubModel, Newtonsoft.Json.Formatting.Indented);

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = POST(strURL, ref strRes, buff, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                registerRes = JsonConvert.DeserializeObject<RegisterResListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Reads a user's favorites.
        /// </summary>
        public HTTP_STATUS_CODE GET_FAVORITE(Guid userGuid, ref FavoriteListStubModel favoriteListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/User/" + userGuid.ToString() + "/Favorite";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                favoriteListStubModel = JsonConvert.DeserializeObject<FavoriteListStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Updates one favorite; default-valued members are omitted and the reply is discarded.
        /// </summary>
        public HTTP_STATUS_CODE PUT_FAVORITE(Guid userGuid, Guid favoriteGuid, FavoriteListStubModel favoriteListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/User/" + userGuid.ToString() + "/Favorite/" + favoriteGuid.ToString();
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(favoriteListStubModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });

            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(strURL, ref strRes, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Reads a camera's presets, ignoring nulls and keeping default values from the JSON.
        /// </summary>
        public HTTP_STATUS_CODE GET_CAMERA_PRESET(Guid parentGuid, Guid guid, ref PresetListStubModel presetListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + parentGuid.ToString() + "/channels/" + guid.ToString() + "/preset";
            string strJson = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                presetListStubModel = JsonConvert.DeserializeObject<PresetListStubModel>(strJson, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    DefaultValueHandling = DefaultValueHandling.Include
                });
            }

            return eRet;
        }

        /// <summary>
        /// Sends the full preset list for the channel, nulls and defaults included.
        /// </summary>
        public HTTP_STATUS_CODE PUT_CAMERA_PRESET(Guid parentGuid, Guid guid, PresetListStubModel presetListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/components/" + parentGuid.ToString() + "/channels/" + guid.ToString() + "/preset";
            string strJson = "";
            string strTest = JsonConvert.SerializeObject(presetListStubModel, Newtonsoft.Json.Formatting.Indented);
            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(strURL, ref strJson, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Reads the configuration for a numeric type; type is appended to the path as a decimal
        /// number.
        /// </summary>
        public HTTP_STATUS_CODE GET_TYPE_CONFIG(int type, ref TypeConfigStubModel typeConfigStubModel)
        {
            //http://{ManagementServer}:11080/V1/Management/Preference/TypeConfig/[Type]

            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/TypeConfig/" + type;
            string strJson = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                typeConfigStubModel = JsonConvert.DeserializeObject<TypeConfigStubModel>(strJson); //JSON TO MODEL
            }

            return eRet;
        }

        /// <summary>
        /// Updates the configuration for a type, omitting default-valued members.
        /// </summary>
        public HTTP_STATUS_CODE PUT_TYPE_CONFIG(int type, TypeConfigStubModel typeConfigStubModel)
        {
            //http://{ManagementServer}:11080/V1/Management/Preference/TypeConfig/[Type]

            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Management/Preference/TypeConfig/" + type;
            string strJson = "";
            string strTest = JsonConvert.SerializeObject(typeConfigStubModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });
            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(strURL, ref strJson, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// The camera GUID is passed as the "cam" query parameter.
        /// </summary>
        public HTTP_STATUS_CODE GET_PRESET_GROUP(Guid guid, ref PresetGroupListStubModel presetGroupListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow/Action/Patrol/PresetGroup?cam=" + guid.ToString();
            string strJson = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                presetGroupListStubModel = JsonConvert.DeserializeObject<PresetGroupListStubModel>(strJson); //JSON TO MODEL
            }

            return eRet;
        }

        /// <summary>
        /// Updates preset groups in one body, omitting default-valued members.
        /// </summary>
        public HTTP_STATUS_CODE PUT_PRESET_GROUP(PresetGroupListStubModel presetGroupListStubModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Workflow/Action/Patrol/PresetGroup";
            string strJson = "";
            string strTest = JsonConvert.SerializeObject(presetGroupListStubModel, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore });
            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);

            HTTP_STATUS_CODE eRet = PUT(strURL, ref strJson, buff, m_bUser);

            return eRet;
        }

        /// <summary>
        /// Reads a site's ordering list, replacing the caller's list on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_SITE_ORDERING(Guid guid, ref List<SiteOrderingStubModel> lstSiteOrderingModel)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Site/" + guid.ToString() + "/ordering";
            string strJson = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                lstSiteOrderingModel = JsonConvert.DeserializeObject<List<SiteOrderingStubModel>>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Reads federation sites from the v2 API as a JSON array.
        /// </summary>
        public HTTP_STATUS_CODE GET_FEDERATION_SITE_LIST(ref List<FederationsiteStubModel> model)
        {
            string strURL = m_strHttp + m_strAddress + ":" + m_strPort + "/v2/federation/sites";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(strURL, ref strRes, m_bUser);

            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                model = JsonConvert.DeserializeObject<List<FederationsiteStubModel>>(strRes);
            }

            return eRet;
        }


        /// <summary>
        /// strJson starts as null, so on failure nothing is parsed and entitiyModel is untouched.
        /// </summary>
        public HTTP_STATUS_CODE GET_ENTITIY(Guid EntityUID, ref EntityStubModel entitiyModel)
        {
            string str = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channel-entities/" + EntityUID;
            string strJson = null;
            HTTP_STATUS_CODE eRet = GET(str, ref strJson, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                entitiyModel = JsonConvert.DeserializeObject<EntityStubModel>(strJson);
            }

            return eRet;
        }

        /// <summary>
        /// Reads every permission mapping, page by page: 20 pages of 2000 entries per GET_PARALLEL
        /// round, with non-empty pages appended to mappingList. A round in which any page has an
        /// empty content list ends the loop after that round. A round that is not entirely 200
        /// stops at once and returns that failure, keeping what earlier rounds added. Bodies arrive
        /// in completion order, so mappingList is not in page order.
        /// </summary>
        public HTTP_STATUS_CODE GET_CHANNEL_MAPPING(ref List<ChannelMappingStubModel> mappingList)
        {
            List<string> urlList = new List<string>();
            List<string> apiResultList = new List<string>(); 
            int nThreadCount = 20; // API 동시 호출 갯수
            // The page counter carries over between rounds. The post-increment in the URL makes
            // round one request pages 0-19, round two pages 20-39, and so on.
            int processedPage = 0; 
            int pageSize = 2000; // 한번에 가져올 페이지 (content) 갯수
            string url = "";

            HTTP_STATUS_CODE eRet = 0;

            bool end_flag = false;
            do
            {
                // Reset at the start of each round, so only the current round's pages can end the
                // loop.
                end_flag = false;

                urlList.Clear();
                apiResultList.Clear();

                for (int i = 0; i < nThreadCount; i++)
                {
                    url = m_strHttp + m_strAddress + ":" + m_strPort + "/V1/Domain/Permission?page=" + processedPage++ + "&size=" + pageSize;
                    urlList.Add(url);
                }

                // For example, with 45,000 mappings, pages 0-22 hold data and page 22 holds the
                // last 1,000. Round one (pages 0-19) is all full, so round two requests pages
                // 20-39, finds 23-39 empty, and stops after 40 requests.
                eRet = GET_PARALLEL(urlList, ref apiResultList, m_bUser);

                // Load Failed
                if (eRet != HTTP_STATUS_CODE.HTTP_OK)
                {
                    // A failed round discards all of its own results, even pages in it that
                    // succeeded.
                    break;
                }
                else
                {
                    foreach (string response in apiResultList)
                    {
                        ChannelMappingListStubModel channelMapping = JsonConvert.DeserializeObject<ChannelMappingListStubModel>(response, m_JsonSettings);

                        if (channelMapping != null)
                        {
                            if (channelMapping.content != null)
                            {
                                // An empty page marks the end, but other pages from the same round
                                // that still hold data are appended too, because the loop over
                                // apiResultList continues. A null body or null content neither
                                // ends nor extends the read.
                                if (channelMapping.content.Count == 0)
                                {
                                    end_flag = true;
                                }
                                else
                                {
                                    mappingList.AddRange(channelMapping.content);
                                }
                            }
                        }
                    }
                }
            }
            while (!end_flag);

            return eRet;
        }

        /// <summary>
        /// Same paging scheme for channels under "/v3/channel-lists", but with 80 pages per round.
        /// The first round alone covers 80 × 2000 = 160,000 channels, and GET_PARALLEL runs at most
        /// 70 of the 80 requests at once.
        /// </summary>
        public HTTP_STATUS_CODE GET_ALL_CHANNELS(ref List<ChannelStubModel> channelList)
        {
            List<string> urlList = new List<string>();
            List<string> apiResultList = new List<string>();
            int nThreadCount = 80; // API 동시 호출 갯수
            int processedPage = 0;
            int pageSize = 2000; // 한번에 가져올 페이지 (content) 갯수
            string url = "";

            HTTP_STATUS_CODE eRet = 0;

            bool end_flag = false;
            do
            {
                end_flag = false;

                urlList.Clear();
                apiResultList.Clear();

                for (int i = 0; i < nThreadCount; i++)
                {
                    // For example, round one requests pages 0-79 and round two pages 80-159. With
                    // 170,000 channels, pages 80-84 hold data and page 85 onward is empty, so the
                    // loop ends after round two.
                    url = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/channel-lists?page=" + processedPage++ + "&size=" + pageSize;
                    urlList.Add(url);
                }

                eRet = GET_PARALLEL(urlList, ref apiResultList, m_bUser);

                // Load Failed
                if (eRet != HTTP_STATUS_CODE.HTTP_OK)
                {
                    break;
                }
                else
                {
                    foreach (string response in apiResultList)
                    {
                        ChannelListPageStubModel channelListPageStubModel = JsonConvert.DeserializeObject<ChannelListPageStubModel>(response, m_JsonSettings);

                        if (channelListPageStubModel != null)
                        {
                            if (channelListPageStubModel.content != null)
                            {
                                // As with the mapping read, one empty page ends the loop after the
                                // current round, while the other pages from that round are still
                                // appended.
                                if (channelListPageStubModel.content.Count == 0)
                                {
                                    end_flag = true;
                                }
                                else
                                {
                                    channelList.AddRange(channelListPageStubModel.content);
                                }
                            }
                        }
                    }
                }
            }
            while (!end_flag);

            return eRet;
        }

        /// <summary>
        /// Reads the NTP settings from the v3 API and replaces the caller's model on HTTP_OK.
        /// </summary>
        public HTTP_STATUS_CODE GET_NTP(ref NtpSettingStubModel ntpSettingStubModel)
        {
            string URL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/ntp";
            string strRes = "";

            HTTP_STATUS_CODE eRet = GET(URL, ref strRes, m_bUser);
            if (eRet == HTTP_STATUS_CODE.HTTP_OK)
            {
                ntpSettingStubModel = JsonConvert.DeserializeObject<NtpSettingStubModel>(strRes);
            }

            return eRet;
        }

        /// <summary>
        /// Sends the complete NTP settings, nulls and defaults included; only the status is
        /// returned.
        /// </summary>
        public HTTP_STATUS_CODE PUT_NTP(NtpSettingStubModel ntpSettingStubModel)
        {
            string URL = m_strHttp + m_strAddress + ":" + m_strPort + "/v3/ntp";
            string strRes = "";

            string strTest = JsonConvert.SerializeObject(ntpSettingStubModel, Newtonsoft.Json.Formatting.Indented);
            // Request body serialization
            byte[] buff = System.Text.UTF8Encoding.UTF8.GetBytes(strTest);
            HTTP_STATUS_CODE eRet = PUT(URL, ref strRes, buff, m_bUser);

            return eRet;
        }
    }
}
