using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Quadalor_Common.Util
{
    public static class EncryptUtil
    {
        /// <summary>
        /// A 128-bit digest as 32 hex characters: the first half of the SHA-256 of the input.
        /// </summary>
        public static string Sha128(byte[] bytes)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return string.Concat(sha.ComputeHash(bytes).Take(16).Select(b => b.ToString("x2")));
            }
        }

        public static string Sha128(string text)
        {
            return Sha128(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }

    public static class StringHelper
    {
        /// <summary>
        /// Length as the host counts positions: UTF-16 code units.
        /// </summary>
        public static int GetWordTextLength(string text)
        {
            return text?.Length ?? 0;
        }
    }

    public static class DebugHelper
    {
        public static string GetUniqueKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// The segment index as the service takes it, e.g. page 2 of 3 gives "2/3".
        /// </summary>
        public static string GetIndex(int page, int total)
        {
            return $"{page}/{total}";
        }
    }

    public static class Datetime
    {
        public static long DateTime2Unix(DateTime time)
        {
            return new DateTimeOffset(time.ToUniversalTime()).ToUnixTimeSeconds();
        }
    }

    public static class Converter
    {
        public static int EnumToInt(Enum value)
        {
            return Convert.ToInt32(value);
        }

        public static string EnumToIntString(Enum value)
        {
            return EnumToInt(value).ToString();
        }
    }
}
