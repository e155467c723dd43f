/*
 * Extension forms of text helpers: special-character replacement defers to HostHelper, and a URL
 * opens through the shell so the default handler takes it.
 */
using System.Diagnostics;

namespace Quadalor_Common.Util
{
    public static class StringExtensions
    {
        public static string ReplaceSpecialChars(this string text, bool keepLineBreaks)
        {
            return HostHelper.ReplaceSpecialChars(text, keepLineBreaks);
        }

        public static void OpenInBrowser(this string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }
}
