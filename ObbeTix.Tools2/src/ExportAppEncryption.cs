/*
 * Encrypts and decrypts strings with DES and a fixed key. ExportAppEncryption exposes extension
 * methods that all route to one shared SimpleEncryption instance. SimpleEncryption turns text into
 * Base64 ciphertext and back through memory streams.
 */
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace ObbeTix.Tools2
{
    /// <summary>
    /// 公共类加解密
    /// </summary>
    public static class ExportAppEncryption
    {
        /// <summary>
        /// 公共类加解密
        /// </summary>
        private static readonly SimpleEncryption DefaultEnc = new SimpleEncryption("CHANGEME");

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="originalString"></param>
        /// <returns></returns>
        public static string Encrypt(this string originalString)
        {
            // Null and empty input return an empty string, so calling the extension on a null
            // string does not throw.
            return DefaultEnc.Encrypt(originalString);
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="cryptedString"></param>
        /// <returns></returns>
        public static string Decrypt(this string cryptedString)
        {
            return DefaultEnc.Decrypt(cryptedString);
        }
    }

    /// <summary>
    /// EncryptingAndDecrypting
    /// </summary>
    public sealed class SimpleEncryption
    {
        /// <summary>
        /// The ASCII bytes of the constructor argument serve as both the DES key and the IV. DES
        /// needs exactly 8 bytes, so any other length makes CreateEncryptor or CreateDecryptor
        /// throw.
        /// </summary>
        private byte[] KeyBytes { get; set; }

        /// <summary>
        /// 构造加解密实例
        /// </summary>
        /// <param name="pk"></param>
        public SimpleEncryption(string pk)
        {
            KeyBytes = Encoding.ASCII.GetBytes(pk);
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="originalString"></param>
        /// <returns></returns>
        public string Encrypt(string originalString)
        {
            if (string.IsNullOrEmpty(originalString))
            {
                return string.Empty;
            }
            using (var desEncrypt = new DESCryptoServiceProvider())
            {
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, desEncrypt.CreateEncryptor(KeyBytes, KeyBytes), CryptoStreamMode.Write))
                    {
                        // The writer is flushed before FlushFinalBlock so every text byte reaches
                        // the cipher before padding is added. Padding rounds up to the next 8-byte
                        // block: 5 ASCII characters become 8 bytes (12 Base64 characters), and 8
                        // characters become 16 bytes (24 characters).
                        var writer = new StreamWriter(cs);
                        writer.Write(originalString);
                        writer.Flush();
                        cs.FlushFinalBlock();
                        writer.Flush();
                        // GetBuffer can be longer than the data written, so only the first
                        // ms.Length bytes are encoded.
                        return System.Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
                    }
                }
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="cryptedString"></param>
        /// <returns></returns>
        public string Decrypt(string cryptedString)
        {
            if (string.IsNullOrEmpty(cryptedString))
            {
                return string.Empty;
            }
            using (var desEncrypt = new DESCryptoServiceProvider())
            {
                // Text that is not valid Base64 throws FormatException here. Ciphertext from
                // another key typically fails with CryptographicException while reading.
                using (MemoryStream ms = new MemoryStream(System.Convert.FromBase64String(cryptedString)))
                {
                    using (CryptoStream cs = new CryptoStream(ms, desEncrypt.CreateDecryptor(KeyBytes, KeyBytes), CryptoStreamMode.Read))
                    {
                        using (var reader = new StreamReader(cs))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
        }
    }

}
