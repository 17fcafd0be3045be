/*
 * Parses a number written with either a dot or a comma as decimal mark by first mapping both to
 * the current culture's separator.
 */
namespace General.Extensions
{
    using System.Threading;

    public static class StringExtensions
    {
        public static double SaveParse(this string source)
        {
            string separator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            string s = source.Replace(".", separator).Replace(",", separator);
            return double.Parse(s);
        }
    }
}
