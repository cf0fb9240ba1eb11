/*
 * Extension helper that compares byte arrays element by element.
 */
namespace DataManMS.Utility
{
    internal static class BufferManipulations
    {
        public static bool CompareByteArrays(this byte[] arr1, byte[] arr2)
        {
            if (arr1 == null || arr2 == null)
            {
                return false;
            }

            int i = 0;
            int arrayLength = arr1.Length;

            while ((i < arrayLength) && (i < arr2.Length) && (arr1[i] == arr2[i]))
            {
                i++;
            }

            // True when every byte of arr1 matched; a longer arr2 still passes, e.g. {1,2} against
            // {1,2,3} gives true.
            return (i == arrayLength);
        }
    }
}
