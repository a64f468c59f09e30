/*
 * Fetches a page synchronously through HttpHelper's shared client and decodes its bytes with a
 * caller-named encoding, turning HTTP request failures into an empty string.
 */
using System;
using System.Net.Http;
using System.Text;
using zz.Helpers;

namespace zz.Extensions
{
    /// <summary>
    /// Uri扩展
    /// </summary>
    public static class UriExtensions
    {
        /// <summary>
        /// 获取网页内容,请求失败时返回空字符串
        /// </summary>
        public static string GetWebContent(this Uri uri, string encodingName)
        {
            try
            {
                var bytes = HttpHelper.Client.GetByteArrayAsync(uri).GetAwaiter().GetResult();
                // The raw bytes are decoded here, so the caller chooses the charset by name.
                return Encoding.GetEncoding(encodingName).GetString(bytes);
            }
            catch (HttpRequestException)
            {
                return "";
            }
        }
    }
}
