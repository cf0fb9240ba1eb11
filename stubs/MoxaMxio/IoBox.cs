// Stand-in for an Ethernet I/O adapter box; not the vendor's device. Slot 0 is the head unit, the
// other slots hold I/O modules, each with 32 input and 32 output bits that the owner (a test or the
// example) sets and reads. One TCP port on the address it is given serves both the command lines of
// the SDK stand-in (MXIO_CS.cs) and the box's web page GET /cgi/network_adapter.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MoxaMxio
{
    public class IoBox
    {
        private TcpListener m_listener;
        private ushort[] m_slotTypes;
        private uint[] m_inputs;
        private uint[] m_outputs;
        private List<TcpClient> m_links = new List<TcpClient>();

        /// <summary>The port it listens on (kept after Stop).</summary>
        public readonly int Port;

        public string Subnet = "";
        public string Gateway = "";
        public string MacAddress = "";

        /// <summary>Port 0 takes a free port; slotTypes[0] is the head unit's type.</summary>
        public IoBox(string address, int port, ushort[] slotTypes)
        {
            m_slotTypes = slotTypes;
            m_inputs = new uint[slotTypes.Length];
            m_outputs = new uint[slotTypes.Length];
            m_listener = new TcpListener(IPAddress.Parse(address), port);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "IoBox" }.Start();
        }

        public void SetInput(int slot, int channel, bool on)
        {
            lock (this)
            {
                if (on)
                    m_inputs[slot] |= 1u << channel;
                else
                    m_inputs[slot] &= ~(1u << channel);
            }
        }

        public bool GetOutput(int slot, int channel)
        {
            lock (this)
            {
                return (m_outputs[slot] & (1u << channel)) != 0;
            }
        }

        /// <summary>Closes every open link (as a cable pull would) and keeps listening.</summary>
        public void DropLinks()
        {
            lock (m_links)
            {
                foreach (TcpClient client in m_links)
                    client.Close();
                m_links.Clear();
            }
        }

        public void Stop()
        {
            m_listener.Stop();
            DropLinks();
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    lock (m_links)
                        m_links.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "IoBoxLink" }.Start();
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
                writer.AutoFlush = true;

                string strLine = reader.ReadLine();
                if (strLine != null && strLine.StartsWith("GET "))
                {
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    writer.Write(WebPage(strLine.Split(' ')[1]));
                }
                else
                {
                    for (; strLine != null; strLine = reader.ReadLine())
                        writer.WriteLine(Answer(strLine.Split(' ')));
                }
            }
            catch (Exception)
            {
                // link closed
            }
            lock (m_links)
                m_links.Remove(client);
            client.Close();
        }

        private string Answer(string[] cmd)
        {
            lock (this)
            {
                if (cmd[0] == "PING")
                    return "0";
                if (cmd[0] == "SLOTS")
                    return "0 " + (m_slotTypes.Length - 1);

                int slot = int.Parse(cmd[1]);
                if (slot >= m_slotTypes.Length || (slot == 0 && cmd[0] != "TYPE"))
                    return MOXA_CSharp_MXIO.MXIO_CS.ERR_REFUSED.ToString();
                if (cmd[0] == "TYPE")
                    return "0 " + m_slotTypes[slot];

                int start = int.Parse(cmd[2]);
                uint mask = (uint)((1UL << int.Parse(cmd[3])) - 1);
                if (cmd[0] == "DI")
                    return "0 " + ((m_inputs[slot] >> start) & mask);
                if (cmd[0] == "DO")
                    return "0 " + ((m_outputs[slot] >> start) & mask);
                if (cmd[0] == "DOW")
                {
                    m_outputs[slot] = (m_outputs[slot] & ~(mask << start)) | ((uint.Parse(cmd[4]) & mask) << start);
                    return "0";
                }
                return MOXA_CSharp_MXIO.MXIO_CS.ERR_REFUSED.ToString();
            }
        }

        private string WebPage(string path)
        {
            string body = "<html><body><table>\r\n"
                + "<tr><td></td><td>Subnet Mask : " + Subnet + "</td></tr>\r\n"
                + "<tr><td></td><td>Gateway : " + Gateway + "</td></tr>\r\n"
                + "<tr><td></td><td>MAC Address : " + MacAddress + "</td></tr>\r\n"
                + "</table></body></html>\r\n";
            string status = "200 OK";
            if (path != "/cgi/network_adapter")
            {
                status = "404 Not Found";
                body = "";
            }
            return "HTTP/1.0 " + status + "\r\nContent-Type: text/html\r\nContent-Length: " + Encoding.ASCII.GetByteCount(body)
                + "\r\nConnection: close\r\n\r\n" + body;
        }
    }
}
