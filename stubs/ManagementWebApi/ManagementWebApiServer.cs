// Stand-in of the management server's web API (not the real server). An HTTP/1.1 server on 127.0.0.1 that serves,
// from the servers, components, channels and users it holds, the calls WebServiceStubDll makes for login,
// keep-alive, servers, components, channels and the paged channel list. Every call but the login must carry the
// Session_ID cookie of a live session and the Authorization / x-ssm-date headers signed as the client signs them.
// It reads HTTP itself over a TcpListener: HttpListener under Mono answers 411 to the bodiless PUT of PUT_SESSION.
// The client's v3 server/component calls name port 9999, not the port set: the stand-in also listens there when
// that port is free.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ManagementWebApi
{
    public class ManagementWebApiServer : IDisposable
    {
        private const string SESSION_NAME = "Session_ID";
        private const int MAX_MISS_COUNT = 5;       // wrong passwords before the account locks

        private class User
        {
            public string m_strID;
            public string m_strPassword;
            public string m_strUID = Guid.NewGuid().ToString();
            public string m_strUserGroupUID = Guid.NewGuid().ToString();
            public int m_nMissCount;
            public DateTime m_dtLockEnd;
        }

        private class Session
        {
            public User m_User;
            public DateTime m_dtExpire;
        }

        // one table per kind : guid -> object, and the order they were made in (for pages)
        private class Table
        {
            public Dictionary<string, JObject> m_dicItem = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
            public List<JObject> m_lstItem = new List<JObject>();

            public JObject Add(JObject item)
            {
                item["guid"] = Guid.NewGuid().ToString();
                m_dicItem[(string)item["guid"]] = item;
                m_lstItem.Add(item);
                return item;
            }

            public void Remove(JObject item)
            {
                m_dicItem.Remove((string)item["guid"]);
                m_lstItem.Remove(item);
            }

            public JObject Find(string strGuid)
            {
                JObject item = null;
                m_dicItem.TryGetValue(strGuid ?? "", out item);
                return item;
            }
        }

        // one HTTP request as read from the connection
        private class Request
        {
            public string m_strMethod;
            public string m_strRawUrl;                  // path and query as sent
            public string[] m_Path;
            public Dictionary<string, string> m_dicQuery = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public Dictionary<string, string> m_dicHeader = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public string m_strSession;                 // Session_ID cookie
            public string m_strBody = "";
            public string m_strReplyHeaders = "";
        }

        private TcpListener m_Listener;
        private TcpListener m_V3Listener;            // port 9999 of the v3 calls
        private object m_objLock = new object();
        private Dictionary<string, User> m_dicUser = new Dictionary<string, User>();
        private Dictionary<string, Session> m_dicSession = new Dictionary<string, Session>();
        private Table m_Servers = new Table();
        private Table m_Components = new Table();
        private Table m_Channels = new Table();

        private int m_nSessionTimeout;      // seconds a session lives after login or PUT /V1/Session
        private int m_nLockTime;            // seconds an account stays locked

        public int PORT { get; private set; }

        // nPort 0 : a free port, read back from PORT after Start
        public ManagementWebApiServer(int nPort, int nSessionTimeout = 300, int nLockTime = 300)
        {
            PORT = nPort;
            m_nSessionTimeout = nSessionTimeout;
            m_nLockTime = nLockTime;
        }

        public void AddUser(string strID, string strPassword)
        {
            lock (m_objLock)
            {
                m_dicUser[strID] = new User { m_strID = strID, m_strPassword = strPassword };
            }
        }

        // Servers of types 1 and 2 by turns, each with its components (type 3), each with its channels.
        public void AddData(int nServers, int nComponents, int nChannels)
        {
            lock (m_objLock)
            {
                for (int s = 0; s < nServers; s++)
                {
                    JObject server = m_Servers.Add(new JObject { ["type"] = 1 + s % 2, ["name"] = "Server " + (s + 1) });
                    for (int c = 0; c < nComponents; c++)
                    {
                        JObject component = m_Components.Add(new JObject { ["type"] = 3, ["name"] = "Camera " + (s + 1) + "-" + (c + 1), ["parentGuid"] = server["guid"] });
                        for (int n = 0; n < nChannels; n++)
                        {
                            m_Channels.Add(new JObject { ["name"] = "Channel " + (n + 1), ["parentGuid"] = component["guid"] });
                        }
                    }
                }
            }
        }

        public void Start()
        {
            m_Listener = new TcpListener(IPAddress.Loopback, PORT);
            m_Listener.Start();
            PORT = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(() => ListenThread(m_Listener)) { IsBackground = true }.Start();
            if (PORT != 9999)
            {
                try
                {
                    m_V3Listener = new TcpListener(IPAddress.Loopback, 9999);
                    m_V3Listener.Start();
                    new Thread(() => ListenThread(m_V3Listener)) { IsBackground = true }.Start();
                }
                catch (SocketException)
                {
                    m_V3Listener = null;        // taken: the v3 calls reach whatever holds it
                }
            }
        }

        public void Dispose()
        {
            m_Listener?.Stop();
            m_V3Listener?.Stop();
        }

        private void ListenThread(TcpListener listener)
        {
            while (true)
            {
                TcpClient client = null;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => ConnectionThread(client)) { IsBackground = true }.Start();
            }
        }

        // HTTP/1.1 : requests one after another on the connection, bodies by Content-Length
        private void ConnectionThread(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    while (true)
                    {
                        Request request = ReadRequest(stream);
                        if (request == null)
                        {
                            return;
                        }
                        string strReply = "";
                        int nStatus = OnRequest(request, ref strReply);
                        byte[] body = Encoding.UTF8.GetBytes(strReply);
                        string strHead = "HTTP/1.1 " + nStatus + " " + (HttpStatusCode)nStatus + "\r\nContent-Type: application/json;charset=UTF-8\r\nContent-Length: " + body.Length + "\r\n" + request.m_strReplyHeaders + "\r\n";
                        byte[] reply = Encoding.ASCII.GetBytes(strHead).Concat(body).ToArray();
                        stream.Write(reply, 0, reply.Length);
                        string strConnection;
                        if (request.m_dicHeader.TryGetValue("Connection", out strConnection) && strConnection.Equals("close", StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                    }
                }
                catch (Exception)
                {
                    // connection closed or a request it can't read : drop the connection
                }
            }
        }

        private static Request ReadRequest(NetworkStream stream)
        {
            List<byte> head = new List<byte>();
            while (head.Count < 4 || head[head.Count - 1] != '\n' || head[head.Count - 3] != '\n')
            {
                int n = stream.ReadByte();
                if (n < 0)
                {
                    return null;
                }
                head.Add((byte)n);
            }
            string[] lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            string[] first = lines[0].Split(' ');

            Request request = new Request { m_strMethod = first[0], m_strRawUrl = first[1] };
            int nQuery = request.m_strRawUrl.IndexOf('?');
            request.m_Path = (nQuery < 0 ? request.m_strRawUrl : request.m_strRawUrl.Substring(0, nQuery)).Trim('/').Split('/');
            if (nQuery >= 0)
            {
                foreach (string strPair in request.m_strRawUrl.Substring(nQuery + 1).Split('&'))
                {
                    int nEq = strPair.IndexOf('=');
                    request.m_dicQuery[Uri.UnescapeDataString(nEq < 0 ? strPair : strPair.Substring(0, nEq))] = nEq < 0 ? "" : Uri.UnescapeDataString(strPair.Substring(nEq + 1));
                }
            }
            foreach (string strLine in lines.Skip(1))
            {
                int nColon = strLine.IndexOf(':');
                request.m_dicHeader[strLine.Substring(0, nColon).Trim()] = strLine.Substring(nColon + 1).Trim();
            }
            string strCookie;
            if (request.m_dicHeader.TryGetValue("Cookie", out strCookie))
            {
                foreach (string strPair in strCookie.Split(';'))
                {
                    string[] pair = strPair.Trim().Split(new[] { '=' }, 2);
                    if (pair.Length == 2 && pair[0] == SESSION_NAME)
                    {
                        request.m_strSession = pair[1].Trim('"');
                    }
                }
            }

            string strLength, strExpect;
            if (request.m_dicHeader.TryGetValue("Expect", out strExpect) && strExpect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(proceed, 0, proceed.Length);
            }
            if (request.m_dicHeader.TryGetValue("Content-Length", out strLength))
            {
                byte[] body = new byte[int.Parse(strLength)];
                for (int nRead = 0, n; nRead < body.Length; nRead += n)
                {
                    n = stream.Read(body, nRead, body.Length - nRead);
                    if (n <= 0)
                    {
                        return null;
                    }
                }
                request.m_strBody = Encoding.UTF8.GetString(body);
            }
            return request;
        }

        private int OnRequest(Request request, ref string strReply)
        {
            int nStatus = 200;
            JToken reply = null;
            try
            {
                string[] path = request.m_Path;
                lock (m_objLock)
                {
                    if (Is(path, 0, "V1") && Is(path, 1, "Session") && request.m_strMethod == "POST")
                    {
                        nStatus = Req_Login(request, Is(path, 2, "ForcedDisconnect"), ref reply);
                    }
                    else if (!Authorize(request))
                    {
                        nStatus = 401;
                        reply = new JObject { ["code"] = "TSM-401" };
                    }
                    else if (Is(path, 0, "V1") && Is(path, 1, "Session"))
                    {
                        nStatus = Req_Session(request);
                    }
                    else if (Is(path, 0, "v3") && Is(path, 1, "channel-lists"))
                    {
                        int nPage = int.Parse(request.m_dicQuery["page"]);
                        int nSize = int.Parse(request.m_dicQuery["size"]);
                        reply = new JObject { ["content"] = new JArray(m_Channels.m_lstItem.Skip(nPage * nSize).Take(nSize)) };
                    }
                    else if (Is(path, 0, "v3"))
                    {
                        nStatus = Req_Object(request, path, ref reply);
                    }
                    else
                    {
                        nStatus = 404;
                    }
                    strReply = reply == null ? "" : reply.ToString(Formatting.None);
                }
            }
            catch (JsonException)
            {
                nStatus = 400;
            }
            catch (Exception ex)
            {
                nStatus = 500;
                strReply = new JObject { ["code"] = "TSM-500", ["message"] = ex.Message }.ToString(Formatting.None);
            }
            return nStatus;
        }

        private static bool Is(string[] path, int nIdx, string strName)
        {
            return path.Length > nIdx && string.Equals(path[nIdx], strName, StringComparison.OrdinalIgnoreCase);
        }

        // POST /V1/Session[/ForcedDisconnect] : body { id, password (hex of IV + AES-128-CBC), ip, service, clientVersion }
        private int Req_Login(Request request, bool bForce, ref JToken reply)
        {
            JObject login = JObject.Parse(request.m_strBody);
            User user = null;
            m_dicUser.TryGetValue((string)login["id"] ?? "", out user);
            if (user == null)
            {
                reply = new JObject { ["code"] = "TSM-401" };
                return 401;
            }

            DateTime dtNow = DateTime.UtcNow;
            bool bLocked = dtNow < user.m_dtLockEnd;
            if (!bLocked)
            {
                if (DecryptPassword((string)login["password"]) == user.m_strPassword)
                {
                    user.m_nMissCount = 0;
                    if (bForce)
                    {
                        foreach (string strOld in m_dicSession.Where(s => s.Value.m_User == user).Select(s => s.Key).ToList())
                        {
                            m_dicSession.Remove(strOld);
                        }
                    }
                    string strSession = Guid.NewGuid().ToString("N");
                    m_dicSession[strSession] = new Session { m_User = user, m_dtExpire = dtNow.AddSeconds(m_nSessionTimeout) };
                    reply = new JObject
                    {
                        ["SessionId"] = strSession, ["UID"] = user.m_strUID, ["UserGroupUID"] = user.m_strUserGroupUID,
                        ["PasswordChangePeriod"] = 0, ["LicenseFeatureID"] = 0, ["LicenseCap"] = "0"
                    };
                    return 200;
                }
                if (++user.m_nMissCount >= MAX_MISS_COUNT)
                {
                    user.m_dtLockEnd = dtNow.AddSeconds(m_nLockTime);
                    bLocked = true;
                }
            }

            int nLockTime = bLocked ? (int)Math.Ceiling((user.m_dtLockEnd - dtNow).TotalSeconds) : 0;
            request.m_strReplyHeaders = "MissCount: " + user.m_nMissCount + "\r\nLockTime: " + nLockTime + "\r\n";
            reply = new JObject { ["code"] = bLocked ? "TSM-423" : "TSM-401" };
            return 401;
        }

        private static string DecryptPassword(string strHex)
        {
            try
            {
                byte[] data = Enumerable.Range(0, strHex.Length / 2).Select(i => Convert.ToByte(strHex.Substring(i * 2, 2), 16)).ToArray();
                using (RijndaelManaged aes = new RijndaelManaged())
                {
                    aes.Key = new byte[16];
                    aes.IV = data.Take(16).ToArray();
                    byte[] plain = aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
                    return Encoding.UTF8.GetString(plain);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        // Cookie Session_ID = a live session; Authorization = TSM|TSMC base64(session ":" hex(HMAC-SHA256(password, path-and-query ":" x-ssm-date)))
        private bool Authorize(Request request)
        {
            Session session = null;
            if (request.m_strSession == null || !m_dicSession.TryGetValue(request.m_strSession, out session))
            {
                return false;
            }
            if (DateTime.UtcNow > session.m_dtExpire)
            {
                m_dicSession.Remove(request.m_strSession);
                return false;
            }

            string strDate, strAuth;
            request.m_dicHeader.TryGetValue("x-ssm-date", out strDate);
            request.m_dicHeader.TryGetValue("Authorization", out strAuth);
            string[] auth = (strAuth ?? "").Split(' ');
            if (strDate == null || auth.Length != 2 || (auth[0] != "TSM" && auth[0] != "TSMC"))
            {
                return false;
            }
            string strToken;
            try
            {
                strToken = Encoding.UTF8.GetString(Convert.FromBase64String(auth[1]));
            }
            catch (FormatException)
            {
                return false;
            }

            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(session.m_User.m_strPassword)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(request.m_strRawUrl + ":" + strDate));
                string strHash = string.Concat(hash.Select(b => b.ToString("x2")));
                return strToken == request.m_strSession + ":" + strHash;
            }
        }

        // PUT /V1/Session : keep alive; DELETE /V1/Session : log out
        private int Req_Session(Request request)
        {
            string strSession = request.m_strSession;
            if (request.m_strMethod == "PUT")
            {
                m_dicSession[strSession].m_dtExpire = DateTime.UtcNow.AddSeconds(m_nSessionTimeout);
                return 200;
            }
            if (request.m_strMethod == "DELETE")
            {
                m_dicSession.Remove(strSession);
                return 200;
            }
            return 405;
        }

        // /v3/servers, /v3/components, /v3/channels : ?GuidList=, /{guid}, /{guid}/components, /{guid}/channels
        private int Req_Object(Request request, string[] path, ref JToken reply)
        {
            Table table = Is(path, 1, "servers") ? m_Servers : Is(path, 1, "components") ? m_Components : Is(path, 1, "channels") ? m_Channels : null;
            if (table == null)
            {
                return 404;
            }
            string strMethod = request.m_strMethod;

            if (path.Length == 2)
            {
                if (strMethod != "GET")
                {
                    return 405;
                }
                string strGuidList;
                if (request.m_dicQuery.TryGetValue("GuidList", out strGuidList))
                {
                    reply = new JArray(strGuidList.Split(',').Select(table.Find).Where(o => o != null));
                }
                else
                {
                    reply = new JArray(table.m_lstItem.Select(Summary));
                }
                return 200;
            }

            JObject item = table.Find(path[2]);
            if (item == null)
            {
                return 404;
            }

            if (path.Length == 4)
            {
                // children : components of a server, channels of a component
                Table children = Is(path, 3, "components") && table == m_Servers ? m_Components : Is(path, 3, "channels") && table == m_Components ? m_Channels : null;
                if (children == null)
                {
                    return 404;
                }
                List<JObject> lstChild = children.m_lstItem.Where(o => (string)o["parentGuid"] == (string)item["guid"]).ToList();
                if (strMethod == "GET")
                {
                    reply = new JArray(lstChild.Select(Summary));
                    return 200;
                }
                if (strMethod == "POST")
                {
                    JObject child = JObject.Parse(request.m_strBody);
                    child["parentGuid"] = item["guid"];
                    reply = new JObject { ["guid"] = children.Add(child)["guid"] };
                    return 200;
                }
                return 405;
            }

            switch (strMethod)
            {
                case "GET":
                    reply = item;
                    return 200;
                case "PUT":     // replace all but guid and parent
                case "PATCH":   // change the members sent
                    JObject body = JObject.Parse(request.m_strBody);
                    if (strMethod == "PUT")
                    {
                        foreach (JProperty old in item.Properties().Where(p => p.Name != "guid" && p.Name != "parentGuid").ToList())
                        {
                            old.Remove();
                        }
                    }
                    foreach (JProperty p in body.Properties().Where(p => p.Name != "guid" && p.Name != "parentGuid" && p.Value.Type != JTokenType.Null))
                    {
                        item[p.Name] = p.Value;
                    }
                    return 200;
                case "DELETE":
                    Delete(table, item);
                    return 200;
            }
            return 405;
        }

        // an object goes with its components or channels
        private void Delete(Table table, JObject item)
        {
            table.Remove(item);
            Table children = table == m_Servers ? m_Components : table == m_Components ? m_Channels : null;
            if (children != null)
            {
                foreach (JObject child in children.m_lstItem.Where(o => (string)o["parentGuid"] == (string)item["guid"]).ToList())
                {
                    Delete(children, child);
                }
            }
        }

        private static JObject Summary(JObject item)
        {
            JObject summary = new JObject { ["guid"] = item["guid"] };
            if (item["type"] != null)
            {
                summary["type"] = item["type"];
            }
            return summary;
        }
    }
}
