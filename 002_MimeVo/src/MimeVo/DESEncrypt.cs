/*
 * Converts strings to and from DES ciphertext with one fixed key whose bytes also serve as the IV,
 * and converts bytes to and from uppercase hex text. DesEncrypt returns hex text as bytes, but
 * DesDecrypt takes raw ciphertext, so a hex reply must first go through StrToHexByte.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MimeVo
{
    /// <summary>
    /// DES加密及解密
    /// </summary>
    public sealed class DESEncrypt
    {
        private DESEncrypt() { }

        /// <summary>
        /// Encoded with Encoding.Default on both sides, and DES needs the resulting bytes to be
        /// exactly eight long.
        /// </summary>
        private static string key = "12345678";
        /// <summary>
        /// 加密 秘钥加密字符串
        /// </summary>
        /// <param name="encryptString">加密字符串</param>
        public static byte[] DesEncrypt(string encryptString)
        {
            byte[] rgbKey = Encoding.Default.GetBytes(key);
            DESCryptoServiceProvider dcsp = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, dcsp.CreateEncryptor(rgbKey, rgbKey), CryptoStreamMode.Write);
            StreamWriter sw = new StreamWriter(cs);
            // WriteLine appends a newline before encryption, and DesDecrypt's ReadLine strips it
            // again, so the pair round-trips a single-line string.
            sw.WriteLine(encryptString);
            // Closing the writer flushes it and, through the CryptoStream, writes the final padded
            // block; ms.ToArray still works after the stream is closed.
            sw.Close();
            cs.Close();
            byte[] encrypted = ms.ToArray();
            ms.Close();
            string newString = ByteToHexStr(encrypted);

            // The result is the bytes of the hex text, twice the ciphertext length, so an 8-byte
            // block becomes 16 bytes.
            return Encoding.Default.GetBytes(newString);
        }
        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="CypherText">密文</param>
        public static string DesDecrypt(byte[] CypherText)
        {
            byte[] rgbKey = Encoding.Default.GetBytes(key);
            DESCryptoServiceProvider dcsp = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(CypherText);
            CryptoStream cs = new CryptoStream(ms, dcsp.CreateDecryptor(rgbKey, rgbKey), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cs);
            string rText = null;
            try
            {
                // Any decryption or padding failure lands in the catch and yields an empty string,
                // which PostData treats as a failed upload.
                rText = sr.ReadLine();
            }
            catch (Exception e)
            {
                Console.WriteLine("返回了未知数据"+e);
                return "";
            }
            sr.Close();
            cs.Close();
            ms.Close();
            return rText;
        }

        /// <summary>  
        /// 将字节数组转换成十六进制字符串
        /// </summary>  
        /// <param name="bytes">bytes</param>  
        public static string ByteToHexStr(byte[] bytes)
        {
            string returnStr = "";
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Each byte becomes two uppercase hex digits, so {0x0A, 0xFF} gives "0AFF"; a
                    // null array gives "".
                    returnStr += bytes[i].ToString("X2");
                }
            }
            return returnStr;
        }

        /// <summary>  
        /// 将十六进制字符串转换成字节数组
        /// </summary>  
        /// <param name="hexString">hexString</param>  
        public static byte[] StrToHexByte(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            // An odd-length string loses its last digit, so "0AF" gives the single byte 0x0A; a
            // non-hex pair makes Convert.ToByte throw.
            byte[] returnBytes = new byte[hexString.Length / 2];
            for (int i = 0; i < returnBytes.Length; i++)
                returnBytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            return returnBytes;
        }
    }
}
