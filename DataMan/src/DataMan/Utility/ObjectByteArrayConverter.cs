using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DataMan.Utility
{
    /// <summary>
    /// Converts any object into an array of bytes.
    /// </summary>
    public static class ObjectByteArrayConverter
    {
        #region ObjectToByteArray

        /// <summary>
        /// Marshals object into any array of bytes. Byte array must be large enough to marshal the entire object or an ArguementException will be thrown.
        /// </summary>
        /// <param name="sourceObj"></param>
        /// <param name="destinationArray"></param>
        public static void ObjectToByteArray(this Object sourceObj, ref byte[] destinationArray)
        {
            // The size is checked before taking a pointer, since StructureToPtr writes without any
            // bounds check of its own.
            CheckRange(destinationArray, 0, Marshal.SizeOf(sourceObj));
            unsafe
            {
                // fixed pins the array, so the garbage collector cannot move it while the
                // marshaller writes through the pointer.
                fixed (byte* pByte = destinationArray)
                {
                    Marshal.StructureToPtr(sourceObj, (IntPtr)pByte, true);
                }
            }
        }

        /// <summary>
        /// Marshals object into any array of bytes. Byte array must be large enough to marshal the entire object or an ArguementException will be thrown.
        /// </summary>
        /// <param name="sourceObj"></param>
        /// <param name="destinationArray"></param>
        /// <param name="destinationIndex"></param>
        public static void ObjectToByteArray(this Object sourceObj, ref byte[] destinationArray, Int32 destinationIndex)
        {
            CheckRange(destinationArray, destinationIndex, Marshal.SizeOf(sourceObj));
            unsafe
            {
                fixed (byte* pByte = destinationArray)
                {
                    // CheckRange has tested destinationIndex against the size, so pByte +
                    // destinationIndex stays inside the pinned array.
                    Marshal.StructureToPtr(sourceObj, (IntPtr)(pByte + destinationIndex), true);
                }
            }
        }

        #endregion

        #region ByteArrayToObject

        /// <summary>
        /// Converts an array of bytes into a preallocated object.
        /// </summary>
        /// <param name="sourceArray"></param>
        /// <param name="destinationObj"></param>
        public static void ByteArrayToObject(this byte[] sourceArray, ref Object destinationObj)
        {
            CheckRange(sourceArray, 0, Marshal.SizeOf(destinationObj));
            unsafe
            {
                fixed (byte* pByte = sourceArray)
                {
                    // This overload fills an existing object, so destinationObj must be an
                    // instance of a class with sequential or explicit layout. A boxed struct is
                    // rejected.
                    Marshal.PtrToStructure((IntPtr)pByte, destinationObj);
                }
            }
        }

        /// <summary>
        /// Returns an object cast to the destinationType.
        /// </summary>
        /// <param name="sourceArray"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public static object ByteArrayToObject(this byte[] sourceArray, Type destinationType)
        {
            CheckRange(sourceArray, 0, Marshal.SizeOf(destinationType));
            unsafe
            {
                fixed (byte* pByte = sourceArray)
                {
                    // The returned object is a new copy, so later changes to sourceArray do not
                    // reach it.
                    return Marshal.PtrToStructure((IntPtr)pByte, destinationType);
                }
            }
        }

        /// <summary>
        /// Returns an object cast to the destinationType with an insertion index into the source array.
        /// </summary>
        /// <param name="sourceArray"></param>
        /// <param name="sourceIndex"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public static object ByteArrayToObject(this byte[] sourceArray, Int32 sourceIndex, Type destinationType)
        {
            CheckRange(sourceArray, sourceIndex, Marshal.SizeOf(destinationType));
            unsafe
            {
                fixed (byte* pByte = sourceArray)
                {
                    return Marshal.PtrToStructure((IntPtr)(pByte + sourceIndex), destinationType);
                }
            }
        }

        #endregion

        /// <summary>
        /// Ensures that size bytes starting at index lie within the array.
        /// </summary>
        private static void CheckRange(byte[] array, Int32 index, Int32 size)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            // The test is written as a subtraction so that index + size cannot overflow. Length
            // 10, index 4, size 8 gives 6 < 8 and throws, while index 10 with size 0 passes.
            if (index < 0 || index > array.Length || array.Length - index < size)
            {
                throw new ArgumentException("The byte array is too small for the structure at the given index.");
            }
        }

        /// <summary>
        /// Converts a byte array into an ASCII string
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteArrayToString(this byte[] bytes)
        {
        	// A null array throws ArgumentNullException. The text is cut at the first NUL: {0x41,
        	// 0x42, 0, 0x43} gives "AB". With no NUL, the whole array is decoded.
        	string val = Encoding.UTF8.GetString(bytes);
        	int index = val.IndexOf('\0');
       		if( index >= 0 )
        	{
        		val = val.Remove(index);
        	}
            return val;
        }

        /// <summary>
        /// Converts a string to a byte.
        /// </summary>
        /// <param name="value"> string to convert</param>
        /// <returns> converted byte</returns>
        public static byte ToByte(this string value)
        {
            // Only "" is mapped to 0 here, and Convert also gives 0 for null. Non-numeric text
            // throws FormatException, and out-of-range values such as "300" throw
            // OverflowException.
            if (value == "") return 0;
            return Convert.ToByte(value);
        }

        /// <summary>
        /// Converts a string to a unsigned 16-bit integer.
        /// </summary>
        /// <param name="value">string to convert</param>
        /// <returns>convert unsigned integer</returns>
        public static UInt16 ToUInt16(this string value)
        {
            if (value == "") return 0;
            return Convert.ToUInt16(value);
        }

        /// <summary>
        /// Converts a string to a 16-bit integer
        /// </summary>
        /// <param name="value">string value</param>
        /// <returns>converted integer</returns>
        public static Int16 ToInt16(this string value)
        {
            if (value == "") return 0;
            return Convert.ToInt16(value);
        }

        /// <summary>
        /// Converts a string to a 32-bit integer
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Int32 ToInt32(this string value)
        {
            if (value == "") return 0;
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Converts a string to a unsigned 32-bit integer
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static UInt32 ToUInt32(this string value)
        {
            if (value == "") return 0;
            return Convert.ToUInt32(value);
        }

        /// <summary>
        /// Convert string to a unsigned 64 bit integer
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static UInt64 ToUInt64(this string value)
        {
            if (value == "") return 0;
            return Convert.ToUInt64(value);
        }
       
        /// <summary>
        /// Convert a string to NI/W string (0 terminated, to be precise)
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static Byte[] StringToByte(this String str)
        {
            // An empty string gives a zero-length array with no terminator. Null becomes "\0"
            // below and gives {0}.
            if (str == "")
            {
                return new byte[0];
            }
            // append the terminating 0
            str += "\0";

            // The length is the UTF-8 byte count plus one: "AB" gives {0x41, 0x42, 0}.
            byte[] retVal = Encoding.UTF8.GetBytes(str);
            return (retVal);
        }

        /// <summary>
        /// Copies a string (NI/W string) to an existing buf
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="str"></param>
        public static void SetString(this byte[] buf, string str)
        {
            // An empty string writes a single 0, so the buffer still reads as empty.
            Byte[] temp = (str == "") ? new byte[] { 0 } : StringToByte(str);
            if (temp != null)
            {
                // At most buf.Length bytes are copied, and the rest of buf is left unchanged. With
                // a 3-byte buf, "ABCD" writes "ABC" with no terminator, and a multi-byte UTF-8
                // character can be cut.
                Int32 size = (buf.Length > temp.Length) ? (temp.Length) : (buf.Length);
                Array.Copy(temp, buf, size);  
            }
        }

        /// <summary>
        /// Converts byte array into a copy of itself starting at index
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte[] ToArrayCopy(this byte[] buf, Int32 index)
        {
            // An index equal to Length gives an empty array. A larger index makes remain negative,
            // so new Byte[] throws OverflowException, and a negative index makes Array.Copy throw.
            Int32 remain = buf.Length - index;
            Byte[] tmp = new Byte[remain];
            Array.Copy(buf, index, tmp, 0, remain);

            return tmp;
        }
    }
}
