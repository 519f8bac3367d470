/*
 * Converts strings to and from hex-encoded DES ciphertext using a fixed key and IV held in static
 * fields. EncryptData turns the string into UTF-16 bytes, encrypts them and writes each ciphertext
 * byte as two uppercase hex digits. DecryptData reverses those steps, so only EncryptData output
 * round-trips. Both methods report failure through a false return and an empty out string rather
 * than by throwing. CutData is unrelated to the cipher and trims a string to a centred slice.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BELROREL.DICOMSDK.ImageObjects.Commons
{
    public class CryptHelper
    {
        private static readonly byte[] Key64 = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
        private static readonly byte[] Iv64 = { 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 };


        /// <summary>
        /// Returns false with nStr empty for null or empty input or for any exception. Example: "A"
        /// is two UTF-16 bytes, which the provider's default PKCS7 padding fills out to one 8-byte
        /// block, giving 16 hex characters.
        /// </summary>
        internal static bool EncryptData(string oStr, out string nStr)
        {
            nStr = "";
            if (string.IsNullOrEmpty(oStr))
            {
                return false;
            }
            MemoryStream ms = null;
            CryptoStream cs = null;
            try
            {
                //使用二进制存储,转换成string不能正确转换字符串
                ms = new MemoryStream();
                //DES加密
                var tdes = new DESCryptoServiceProvider();
                //创建到内存流的数据流
                cs = new CryptoStream(ms, tdes.CreateEncryptor(Key64, Iv64), CryptoStreamMode.Write);

                var by = Encoding.Unicode.GetBytes(oStr);
                cs.Write(by, 0, by.Length);
                // Pads and writes the last block; reading ms before this call would miss that
                // block.
                cs.FlushFinalBlock();

                var sb = new StringBuilder();
                foreach (var bt in ms.ToArray())
                {
                    // X2 writes two uppercase digits per byte, so 0x0A becomes "0A". DecryptData's
                    // pairwise parse depends on this fixed width.
                    sb.AppendFormat("{0:X2}", bt);
                }
                nStr = sb.ToString();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (cs != null) cs.Close();
                if (ms != null) ms.Close();
            }
        }

        internal static bool DecryptData(string oStr, out string nStr)
        {
            nStr = "";
            if (string.IsNullOrEmpty(oStr))
            {
                return false;
            }
            MemoryStream ms = null;
            CryptoStream cs = null;
            try
            {
                ms = new MemoryStream();
                //DES解密
                var tdes = new DESCryptoServiceProvider();
                //创建到内存流的数据流
                cs = new CryptoStream(ms, tdes.CreateDecryptor(Key64, Iv64), CryptoStreamMode.Write);

                // Each pair of characters becomes one byte, so with odd-length input the last
                // character is ignored. A pair that is not valid hex throws, and the catch reports
                // it as false.
                var by = new byte[oStr.Length / 2];
                for (var i = 0; i < oStr.Length / 2; i++)
                {
                    var num = Convert.ToInt32(oStr.Substring(i * 2, 2), 16);
                    by[i] = (byte)num;
                }
                cs.Write(by, 0, by.Length);
                // Throws when the data is not a whole number of blocks or its padding is invalid,
                // for example a truncated string. The catch turns this into false.
                cs.FlushFinalBlock();

                by = ms.ToArray();
                // Decodes as UTF-16 to match the encoding that EncryptData used.
                nStr = Encoding.Unicode.GetString(by);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                // Errors from closing are written to the console instead of being rethrown, so
                // they cannot replace the method's return value.
                try
                {
                    if (cs != null)
                    {
                        cs.Close();
                    }
                    if (ms != null)
                    {
                        ms.Close();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Returns the middle length characters when oStr is longer, otherwise oStr unchanged.
        /// Example: for 10 characters and length 4, the slice starts at (10-4)/2 = 3 and returns
        /// characters 3 to 6. oStr must not be null, and a negative length makes Substring throw.
        /// </summary>
        internal static string CutData(string oStr, int length)
        {
            if (oStr.Length > length)
            {
                return oStr.Substring((oStr.Length - length) / 2, length);
            }
            return oStr;
        }
    }
}
