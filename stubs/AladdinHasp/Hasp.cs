// Stand-in for the licence dongle's .NET API (namespace Aladdin.HASP); not the vendor's library. It
// holds only the members LicenseManager calls, and no key is ever present: Login answers
// HaspNotFound, IsLoggedIn is false, and every call that needs a session answers InvalidHandle.
// The licence check stays in force: with this stand-in the transcoder licence is never activated.
using System;

namespace Aladdin.HASP
{
    public enum HaspStatus
    {
        StatusOk = 0,
        HaspNotFound = 7,
        InvalidHandle = 9,
    }

    public enum HaspFileId
    {
        ReadWrite = 0xfff4,
    }

    /// <summary>
    /// Thrown by the vendor's API when its native part cannot be loaded; the stand-in has none.
    /// </summary>
    public class DllBrokenException : Exception
    {
        public DllBrokenException(string message) : base(message) { }
    }

    public struct HaspFeature
    {
        private int m_nFeatureId;

        public static HaspFeature FromFeature(int feature)
        {
            return new HaspFeature { m_nFeatureId = feature };
        }

        public int FeatureId
        {
            get { return m_nFeatureId; }
        }
    }

    public class Hasp : IDisposable
    {
        /// <summary>
        /// Scope of GetSessionInfo asking for the key's description (hasp_info/keyspec/hasp/haspid).
        /// </summary>
        public const string KeyInfo = "<haspformat format=\"keyinfo\"/>";

        private HaspFeature m_Feature;

        public Hasp(HaspFeature feature)
        {
            m_Feature = feature;
        }

        /// <summary>
        /// No key is attached, whatever the vendor code: the login fails.
        /// </summary>
        public HaspStatus Login(string vendorCode)
        {
            return HaspStatus.HaspNotFound;
        }

        public bool IsLoggedIn()
        {
            return false;
        }

        public HaspStatus Logout()
        {
            return HaspStatus.InvalidHandle;
        }

        /// <summary>
        /// Without a session there is nothing to describe; info is left as it is.
        /// </summary>
        public HaspStatus GetSessionInfo(string format, ref string info)
        {
            return HaspStatus.InvalidHandle;
        }

        public HaspFile GetFile(HaspFileId fileId)
        {
            return new HaspFile();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A memory file of the key; without a session it cannot be read.
    /// </summary>
    public class HaspFile
    {
        public HaspStatus Read(byte[] buffer, int offset, int length)
        {
            return HaspStatus.InvalidHandle;
        }
    }
}
