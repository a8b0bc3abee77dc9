/*
 * Adds conversion helpers to string and SecureString. AsBool and AsInt parse leniently with fixed
 * fallbacks. IsEqual compares two SecureString contents byte by byte through unmanaged BSTR copies
 * that are zeroed on release. The last two methods convert between SecureString and plain string.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Net;


namespace ObbeTix.Tools2
{
    /// <summary>
    /// 字符串扩展类
    /// </summary>
    public static class StringExtension
    {
        /// <summary>
        /// to bool
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool AsBool(this string value)
        {
            bool result = false;
            // Accepts "true" or "false" in any letter case with surrounding whitespace; null or
            // any other text leaves false.
            bool.TryParse(value, out result);
            return result;
        }

        /// <summary>
        /// to int32
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int AsInt(this string value)
        {
            int result;
            // Failure yields -1, so "-1", null, "abc" and out-of-range text such as "3000000000"
            // all return the same value.
            return int.TryParse(value, out result) ? result : -1;
        }

        /// <summary>
        /// 判断字符串类型是SecureString是否相等
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static bool IsEqual(this SecureString s1, SecureString s2)
        {
            if (s1 == null)
            {
                throw new ArgumentNullException(nameof(s1));
            }
            if (s2 == null)
            {
                throw new ArgumentNullException(nameof(s2));
            }
            // Unequal character counts return false before any unmanaged copy is made.
            if (s1.Length != s2.Length)
            {
                return false;
            }
            IntPtr ss1 = IntPtr.Zero;
            IntPtr ss2 = IntPtr.Zero;
            try
            {
                ss1 = Marshal.SecureStringToBSTR(s1);
                ss2 = Marshal.SecureStringToBSTR(s2);
                // The four bytes before a BSTR hold its length in bytes, so a 3-character string
                // reads 6 and the loop compares both bytes of each UTF-16 character.
                var length1 = Marshal.ReadInt32(ss1, -4);
                var length2 = Marshal.ReadInt32(ss2, -4);
                if (length1 == length2)
                {
                    for (int x = 0; x < length1; ++x)
                    {
                        var b1 = Marshal.ReadByte(ss1, x);
                        var b2 = Marshal.ReadByte(ss2, x);
                        if (b1 != b2)
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
                return true;
            }
            finally
            {
                // Runs on every return path, wiping and freeing each copy that was made; a pointer
                // still zero means that conversion never happened.
                if (ss2 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(ss2);
                }
                if (ss1 != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(ss1);
                }
            }
        }

        /// <summary>
        /// SecureString to plain string.
        /// </summary>
        /// <returns>The plain string.</returns>
        /// <param name="secureStr">Secure string.</param>
        public static string ToPlainString(this SecureString secureStr)
        {
            // NetworkCredential exposes the secure content as its Password, returning a managed
            // string copy.
            return new NetworkCredential(string.Empty, secureStr).Password;
        }

        /// <summary>
        /// String to SecureString 
        /// </summary>
        /// <returns>The secure string.</returns>
        /// <param name="plainStr">Plain string.</param>
        public static SecureString ToSecureString(this string plainStr)
        {
            // A null plainStr throws NullReferenceException at ToCharArray. The returned
            // SecureString stays writable and belongs to the caller to dispose.
            SecureString sec = new SecureString();
            sec.Clear();

            foreach (char c in plainStr.ToCharArray())
            {
                sec.AppendChar(c);
            }
            return sec;
        }
    }

}
