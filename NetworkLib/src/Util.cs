/*
 * Lets the host receive debug text by setting one static delegate; OutputDebugString drops the
 * text when none is set.
 */
namespace NetworkLib
{
    public delegate void Dele_OutputDebugString(string sDubug);

    public class Util
    {
        public static Dele_OutputDebugString D_OutputDebugString;
        public static void OutputDebugString(string sDebug)
        {
            if (D_OutputDebugString != null)
            {
                D_OutputDebugString(sDebug);
            }
        }
    }
}
