using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Capabilities the installed licence activates; the licence manager lists them here and
    /// nothing else does, so without a licence every check answers false.
    /// </summary>
    public static class LicenseHandler
    {
        private static HashSet<LICENSE_CAP> m_lstActivated = new HashSet<LICENSE_CAP>();

        /// <summary>
        /// Lists the capability as activated by the licence of that feature.
        /// </summary>
        public static void SetLicense(LICENSE_FEATURE_ID nFeature, LICENSE_CAP nCap)
        {
            lock (m_lstActivated)
                m_lstActivated.Add(nCap);
        }

        public static void ClearLicense(LICENSE_FEATURE_ID nFeature, LICENSE_CAP nCap)
        {
            lock (m_lstActivated)
                m_lstActivated.Remove(nCap);
        }

        public static bool CheckActivation(LICENSE_CAP nCap)
        {
            lock (m_lstActivated)
                return m_lstActivated.Contains(nCap);
        }
    }
}
