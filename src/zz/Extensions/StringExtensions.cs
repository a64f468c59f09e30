/*
 * String helpers for regex replacement, lenient integer parsing and taking the text after a
 * marker; each method works only on the string it extends.
 */
using System.Text.RegularExpressions;

namespace zz.Extensions
{
    /// <summary>
    /// 字符串扩展
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// 用replacement替换pattern的每个匹配
        /// </summary>
        public static string ReplaceOfRegex(this string input, string replacement, string pattern)
        {
            return Regex.Replace(input, pattern, replacement);
        }

        /// <summary>
        /// 转为整数,不是数字时为0
        /// </summary>
        public static int ToInt(this string input)
        {
            // TryParse leaves value at 0 when parsing fails, and its default style allows
            // surrounding spaces, so " 2 " gives 2.
            int.TryParse(input, out var value);
            return value;
        }

        /// <summary>
        /// 取value之后的文本,isLast为true时从最后一次出现处取
        /// </summary>
        public static string Substring(this string input, string value, bool isLast)
        {
            // The cut starts at the marker's index plus its length: for "x/y/z" and "/", false
            // cuts at 2 giving "y/z", true cuts at 4 giving "z".
            return input.Substring((isLast ? input.LastIndexOf(value) : input.IndexOf(value)) + value.Length);
        }
    }
}
