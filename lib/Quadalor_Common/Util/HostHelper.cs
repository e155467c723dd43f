using System.Linq;
using System.Text;

namespace Quadalor_Common.Util
{
    /// <summary>
    /// Turns a host's text into the text that is uploaded: paragraph, cell, line and page marks
    /// become "\n" (or are dropped), invisible characters are removed.
    /// </summary>
    public static class HostHelper
    {
        private static readonly char[] markChars = { '\r', '\u0007', '\u000B', '\u000C' };

        private static readonly char[] zeroWidthChars = { '\u200B', '\u200C', '\u200D', '\uFEFF' };

        public static bool IsInvisible(char c)
        {
            return markChars.Contains(c) || zeroWidthChars.Contains(c);
        }

        public static string ReplaceSpecialChars(string text, bool keepLineBreaks)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            string mark = keepLineBreaks ? "\n" : string.Empty;
            StringBuilder builder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\u0007')
                {
                    // A cell end is the pair "\r\u0007" and stands for one mark.
                    i++;
                    builder.Append(mark);
                }
                else if (markChars.Contains(c))
                {
                    builder.Append(mark);
                }
                else if (c == '\u001E')
                {
                    builder.Append('-');
                }
                else if (!zeroWidthChars.Contains(c))
                {
                    builder.Append(c);
                }
            }
            return builder.ToString();
        }

        public static string RemoveInvisibleCharas(string text)
        {
            return string.IsNullOrEmpty(text) ? string.Empty : new string(text.Where(c => !IsInvisible(c)).ToArray());
        }

        /// <summary>
        /// True when the text holds something other than whitespace and invisible characters.
        /// </summary>
        public static bool HasValidCharacters(string text)
        {
            return !string.IsNullOrWhiteSpace(RemoveInvisibleCharas(text));
        }
    }
}
