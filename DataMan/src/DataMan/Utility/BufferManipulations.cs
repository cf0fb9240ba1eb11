namespace DataMan.Utility
{
    /// <summary>
    /// Some additional util functions for byte arrays
    /// </summary>
    internal static class BufferManipulations
    {
        /// <summary>
        /// Compares two byte arrays
        /// </summary>
        /// <param name="arr1"></param>
        /// <param name="arr2"></param>
        /// <returns>True if the arrays are the same</returns>
        public static bool CompareByteArrays(this byte[] arr1, byte[] arr2)
        {
            //both arrays must not be null
            if(arr1 == null || arr2 == null)
            {
                return false;
            }

            //the second array must be long enough to hold the first
            if(arr2.Length < arr1.Length)
            {
                return false;
            }
            
            // This is a prefix test: it is true when arr2 starts with arr1. For example, {1,2}
            // against {1,2,3} is true, and an empty arr1 matches any non-null arr2.
            int index = 0;
            int count = arr1.Length;

            while(index < count && arr1[index] == arr2[index])
            {
                index++;
            }

            //if index is not equal to count the arrays did not equal
            return (index == count);

        }
    }
}
