using System;
using System.Text;

namespace CommonLib
{
    public static class CommUtil
    {
        /// <summary>
        /// Writes the OID bytes as upper-case hex, two characters a byte, so byte n starts at
        /// character 2n.
        /// </summary>
        public static void ConvertbyteOIDTostrOID(ref string strOID, byte[] btOID)
        {
            StringBuilder sb = new StringBuilder(btOID.Length * 2);
            foreach (byte b in btOID)
                sb.Append(b.ToString("X2"));
            strOID = sb.ToString();
        }
    }
}
