//-------------------------------------------------------------------------
/// <summary>
/// class for DataMan (class for increment Seq.)
/// </summary>
/// <remarks>
///  ClassName : Seq
/// </remarks>
//-------------------------------------------------------------------------
namespace DataMan
{
   	/// <summary>
	/// the variable of Seq.
	/// </summary>
    public class Seq
    {       
        /// <summary>
        /// Shared by every caller in the process, so sequence numbers are unique across sessions
        /// only until they wrap.
        /// </summary>
        private static ushort _seq = 0;
        private static object _thisLock = new object();
        //-------------------------------------------------------------------------
		/// <summary>
		/// this function for Increment Seq. 
		/// </summary>
		/// <returns>
		/// return Seq
		/// </returns>
		//-------------------------------------------------------------------------
        public static ushort Increment()
        {
            lock (_thisLock)
            {
                // Skips 0 on wrap: after 65535 the next value is 1, so 0 is never handed out.
                if (_seq == ushort.MaxValue)
                    _seq = 0;

                // Returns the new value, so the first call yields 1.
                return _seq = (ushort)(_seq + 1);
            }
        }
    }
}
