/*
 * Holds the outcome of a DDNS lookup. The bool constructor records a failed lookup. The string
 * constructor parses a reply: a "No ID Exist" status blanks every field, while a "200 OK" status
 * splits the reply into lines, fills fields from their "NAME: " prefixes and sets IsSuccess. Any
 * other text leaves the fields null and IsSuccess false. nSystemPort and nWebPort turn the port
 * strings into ints, giving 0 when a port is missing or not numeric.
 */
using System.Diagnostics;
using System.Linq;

namespace SolleRel.Utility
{
    public sealed class IPolisInfo
    {
        public string Header { get; private set; }

        public string Address { get; private set; }

        public string Location { get; private set; }

        public string Description { get; private set; }

        public string SystemPort { get; private set; }

        public int nSystemPort
        {
            get
            {
                try
                {
                    // Convert.ToInt32 gives 0 for a null string, and non-numeric or out-of-range
                    // text throws into the catch, which also gives 0. For example, "4520" gives
                    // 4520 and "abc" gives 0.
                    return System.Convert.ToInt32(this.SystemPort);
                }
                catch
                {
                    return 0;
                }
            }
        }

        public string WebPort { get; private set; }

        public int nWebPort
        {
            get
            {
                try
                {
                    return System.Convert.ToInt32(this.WebPort);
                }
                catch
                {
                    return 0;
                }
            }
        }

        public bool IsSuccess { get; private set; }

        public bool IsGetDdns { get; private set; }

        /// <summary>
        /// Failure result. IPolisDDNS passes false when the server name could not be resolved and
        /// true for failures after that.
        /// </summary>
        public IPolisInfo(bool _IsGetDdns)
        {
            this.IsGetDdns = _IsGetDdns;
            this.IsSuccess = false;
        }

        public IPolisInfo(string strData)
        {
            Debug.WriteLine(strData);

            this.IsGetDdns = true;
            this.IsSuccess = false;

            // Checked before the success status, so a not-found reply always leaves IsSuccess
            // false with empty, non-null fields.
            if (strData.Contains("BMSP/0.3 400 No ID Exist"))
            {
                this.Header = "BMSP/0.3 400 No ID Exist";
                this.Address = "";
                this.Location = "";
                this.Description = "";
                this.SystemPort = "";
                this.WebPort = "";

                this.IsSuccess = false;
                return;
            }

            if (strData.Contains("BMSP/0.3 200 OK"))
            {
                strData = strData.Replace("\r", "");
                string[] elems = strData.Split('\n');

                // Each line goes to the first test it matches, in this order, so a line such as
                // "LOCATION: IP: x" is stored as Address. Replace removes the prefix wherever it
                // appears in the line, lines matching no key are skipped, and fields never matched
                // stay null.
                foreach (string elem in elems)
                {
                    if (elem.Contains("BMSP"))
                    {
                        this.Header = elem;
                    }
                    else if (elem.Contains("IP:"))
                    {
                        this.Address = elem.Replace("IP: ", "");
                    }
                    else if (elem.Contains("LOCATION:"))
                    {
                        this.Location = elem.Replace("LOCATION: ", "");
                    }
                    else if (elem.Contains("DESCRIPTION:"))
                    {
                        this.Description = elem.Replace("DESCRIPTION: ", "");
                    }
                    else if (elem.Contains("STREAM_PORT:"))
                    {
                        this.SystemPort = elem.Replace("STREAM_PORT: ", "");
                    }
                    else if (elem.Contains("WEB_PORT:"))
                    {
                        this.WebPort = elem.Replace("WEB_PORT: ", "");
                    }

                }
                // IsSuccess is set for any "200 OK" reply, even one with no field lines, so
                // callers may still see null Address or ports.
                this.IsSuccess = true;
            }
        }
    }
}
