/*
 * Writes debug lines through Trace, tagging each with the level and the sender's type name, empty
 * when sender is null.
 */
using System.Diagnostics;

namespace WebServiceStubDll
{
    public static class WebServiceStubUtil
    {
        // Debug log line : [level] sender : message
        public static void OutputDebugString(int nLevel, object sender, string strMessage)
        {
            Trace.WriteLine(string.Format("[{0}] {1} : {2}", nLevel, sender == null ? "" : sender.GetType().Name, strMessage));
        }
    }
}
