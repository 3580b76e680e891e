/*
 * Encrypts a string with DES, using the same key bytes as both key and IV, and returns the
 * ciphertext as uppercase hex text turned back into bytes. DesDecrypt takes raw ciphertext bytes,
 * so a caller holding hex text must run it through StrToHexByte first. The two hex helpers convert
 * between bytes and text with two characters per byte.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace UninstallSurvey
{
	public sealed class DESEncrypt
	{
		static string key = "CHANGEME";

		private DESEncrypt() { }

		//DES加密字符串 
		/// <summary> 
		/// 加密 
		/// </summary> 
		public static byte[] DesEncrypt(string encryptString)
		{
			// The key bytes come from Encoding.Default, so they depend on the system code page,
			// and DES needs exactly 8 of them or CreateEncryptor throws.
			byte[] keys = System.Text.Encoding.Default.GetBytes(key);
			DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
			MemoryStream stream = new MemoryStream();

			CryptoStream cryptoStream = new CryptoStream(stream, provider.CreateEncryptor(keys, keys), CryptoStreamMode.Write);
			StreamWriter writer = new StreamWriter(cryptoStream);
			// WriteLine adds a line break after the plaintext, which the ReadLine in DesDecrypt
			// strips again; closing the writer flushes the final padded block before ToArray reads
			// the stream.
			writer.WriteLine(encryptString);
			writer.Close();
			cryptoStream.Close();

			byte[] bytes = stream.ToArray();
			stream.Close();
			// For example, ciphertext bytes {0x0A, 0xFF} become the text "0AFF", and the method
			// returns the encoded bytes of that text.
			string s = ByteToHexStr(bytes);
			return System.Text.Encoding.Default.GetBytes(s);
		}

		//DES解密字符串 
		/// <summary> 
		/// 解密 
		/// </summary> 
		public static string DesDecrypt(byte[] CypherText)
		{
			byte[] keys = System.Text.Encoding.Default.GetBytes(key);

			DESCryptoServiceProvider provider = new DESCryptoServiceProvider();
			//READ FROM THIS 

			MemoryStream stream = new MemoryStream(CypherText);

			//CONVERT THAT TO CRYPTO STREAM 
			CryptoStream cryptoStream = new CryptoStream(stream, provider.CreateDecryptor(keys, keys), CryptoStreamMode.Read);

			//READ THAT NOW DECRYPTED STREAM 
			StreamReader reader = new StreamReader(cryptoStream);
			string text = null;
			try
			{
				// Only the first line is read; a decryption failure such as a wrong key or bad
				// padding is caught and gives "".
				text = reader.ReadLine();
			}
			catch (Exception e)
			{
				Console.WriteLine("返回了未知数据" + e);
				return "";
			}
			reader.Close();
			cryptoStream.Close();
			stream.Close();
			return text;
		}




		//--------------------编码处理----------------------
		public static string ByteToHexStr(byte[] bytes)
		{
			string returnStr = "";
			if (bytes != null)
			{
				for (int i = 0; i < bytes.Length; i++)
				{
					returnStr += bytes[i].ToString("X2");
				}
			}
			return returnStr;
		}
		public static byte[] StrToHexByte(string hexString)
		{
			hexString = hexString.Replace(" ", "");
			if ((hexString.Length % 2) != 0)
				hexString += " ";
			byte[] returnBytes = new byte[hexString.Length / 2];
			for (int i = 0; i < returnBytes.Length; i++)
				returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
			return returnBytes;
		}

	}
}
