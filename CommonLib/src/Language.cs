using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Texts of the user interface by id ("IDS_..."); an id with no text shows as itself.
    /// </summary>
    public class Language
    {
        private static Language m_Instance = null;

        public Dictionary<string, string> m_lstText = new Dictionary<string, string>();

        public static Language GetInstance()
        {
            lock (typeof(Language))
            {
                if (m_Instance == null)
                    m_Instance = new Language();
                return m_Instance;
            }
        }

        public string GetText(string strID)
        {
            string strText;
            lock (m_lstText)
                return m_lstText.TryGetValue(strID, out strText) ? strText : strID;
        }
    }
}
