/*
 * Keeps one HttpClient for the program's requests and saves a URL's bytes to a named file,
 * reporting success as true or false instead of throwing.
 */
using System;
using System.IO;
using System.Net.Http;

namespace zz.Helpers
{
    /// <summary>
    /// Http请求帮助类
    /// </summary>
    public static class HttpHelper
    {
        /// <summary>
        /// 共用的HttpClient
        /// </summary>
        public static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// 下载文件并保存为path下的fileName+extension,失败返回false
        /// </summary>
        public static bool Download(string url, string path, string extension, string fileName)
        {
            try
            {
                var bytes = Client.GetByteArrayAsync(url).GetAwaiter().GetResult();
                // The folder is created only after the bytes arrive, and CreateDirectory does
                // nothing when it already exists.
                Directory.CreateDirectory(path);
                // The extension is appended as given, so it must include its dot, e.g. "简历D" +
                // ".doc".
                File.WriteAllBytes(Path.Combine(path, fileName + extension), bytes);
                return true;
            }
            catch (Exception)
            {
                // Network and file errors alike become false, so callers cannot tell which step
                // failed.
                return false;
            }
        }
    }
}
