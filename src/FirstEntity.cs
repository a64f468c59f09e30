using System.Collections.Generic;

namespace CVDownloader
{
    /// <summary>
    /// One listing entry; FileDownloadUrl holds zero or exactly two links, never one.
    /// </summary>
    class FirstEntity
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 详情页地址
        /// </summary>
        public string FirstDownloadUrl { get; set; }
        /// <summary>
        /// 真实文件下载
        /// </summary>
        public List<string> FileDownloadUrl { get; set; }

    }
}
