using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
namespace DataMan.Utility
{
	/// <summary>
	/// Both public methods return "" on any failure, so callers cannot tell a failure from an empty
	/// input or result.
	/// </summary>
	public static class Encrypt
	{
		#region Members
		private const string strKey = "PLACEHOLDER_KEY_0000000000000000";
		private const string strIV = "PLACEHOLDER_IV16";
		#endregion Members

		#region Functions
		public static string EncryptString (string InputText)
		{
			try
			{
				using (AesManaged myAes = new AesManaged ())
				{
					// After UTF-8 encoding, AES accepts only 16, 24 or 32 key bytes and a 16-byte
					// IV. Other lengths throw here and the caller gets "".
					myAes.Key = Encoding.UTF8.GetBytes (strKey);
					myAes.IV = Encoding.UTF8.GetBytes (strIV);
					return Convert.ToBase64String(EncryptStringToBytes_Aes (InputText, myAes.Key, myAes.IV));
				}
			}
			catch
			{
				return "";
			}
		}//EncryptString
		
		public static string DecryptString (string InputText)
		{
			try
			{
				using (AesManaged myAes = new AesManaged ())
				{
					myAes.Key = Encoding.UTF8.GetBytes (strKey);
					myAes.IV = Encoding.UTF8.GetBytes (strIV);
                    // Input that is not valid Base64 throws here. Input encrypted with another key
                    // or IV typically fails on padding while reading. Both come back as "".
                    return DecryptStringFromBytes_Aes(Convert.FromBase64String(InputText), myAes.Key, myAes.IV);
				}
			}
			catch
			{
				return "";
			}
		}//DecryptString
				
		/// <summary>
		/// Null or empty plaintext yields an empty array, which EncryptString turns into "" rather
		/// than a padded block.
		/// </summary>
		private static byte[] EncryptStringToBytes_Aes (string plainText, byte[] Key, byte[] IV)
		{
			// Check arguments.
			if (plainText == null || plainText.Length <= 0)
				return new byte[0];
			if (Key == null || Key.Length == 0)
				return new byte[0];
			if (IV == null || IV.Length == 0)
				return new byte[0];

			byte[] encrypted;
			// Create an AesManaged object with the specified key and IV.
			using (AesManaged aesAlg = new AesManaged ())
			{
				aesAlg.Key = Key;
				aesAlg.IV = IV;

				// Create an encryptor to perform the stream transform.
				ICryptoTransform encryptor = aesAlg.CreateEncryptor (aesAlg.Key, aesAlg.IV);
				// Create the streams used for encryption.
				using (MemoryStream msEncrypt = new MemoryStream ())
				{
					using (CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write))
					{
						// Without braces only the Write sits inside this using. Disposing the
						// writer closes the CryptoStream, which writes the final padded block.
						using (StreamWriter swEncrypt = new StreamWriter (csEncrypt))

							//Write all data to the stream.
							swEncrypt.Write (plainText);
						// Must come after that dispose, or the last block would be missing.
						// MemoryStream.ToArray still works after the stream is closed.
						encrypted = msEncrypt.ToArray ();
					}
				}
			}
			// Return the encrypted bytes from the memory stream.
			return encrypted;
		}//EncryptStringToBytes_Aes

		private static string DecryptStringFromBytes_Aes (byte[] cipherText, byte[] Key, byte[] IV)
		{
			// Check arguments.
			if (cipherText == null || cipherText.Length == 0)
				return "";
			if (Key == null || Key.Length == 0)
				return "";
			if (IV == null || IV.Length == 0)
				return "";
			// Declare the string used to hold the decrypted text.

			string plaintext = null;

			// Create an AesManaged object with the specified key and IV.
			using (AesManaged aesAlg = new AesManaged ())
			{
				aesAlg.Key = Key;
				aesAlg.IV = IV;

				// Create a decrytor to perform the stream transform.
				ICryptoTransform decryptor = aesAlg.CreateDecryptor (aesAlg.Key, aesAlg.IV);
				// Create the streams used for decryption.
				using (MemoryStream msDecrypt = new MemoryStream (cipherText))
				{
					using (CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (StreamReader srDecrypt = new StreamReader (csDecrypt))
						{
							// Read the decrypted bytes from the decrypting stream
							// and place them in a string.

							plaintext = srDecrypt.ReadToEnd ();
                            return plaintext;
                        }
                    }
				}
			}
		}//DecryptStringFromBytes_Aes
		#endregion Functions
	}
}
