/*
 * Downloads resume files from a listing site, page by page. Main either starts fresh or resumes
 * from a page number saved in cfg.ini, then calls DownLoadByUrl for each listing page.
 * DownLoadByUrl uses GetFirstEntitiesByUrl to scrape each entry's detail page for two download
 * links, and tries the second link only when the first fails. Main saves the page number after
 * every page, so an interrupted run can pick up again. Pauses after each page and after each retry
 * keep the request rate down.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using zz;
using zz.Helpers;
using zz.Extensions;

namespace CVDownloader
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("~#root:欢迎使用本软件:VCDownloader   简历下载者。作者:李明");
            Console.WriteLine("~#root:【请输入数字 1或2 来启动下载,1：从头开始下载。 2：从上次下载断开地址开始下载 ,请输入后按下回车】");
            Console.Write("~#root:");
            var status = Console.ReadLine().ReplaceOfRegex("","\\s").ToInt();
            // Any input other than 1 or 2, including empty input, is treated as a fresh start.
            if(status!=1&&status!=2)
            {
                Console.WriteLine("~#root:输入有误。默认从第一页开始下载");
                status = 1;
            }
            var url = "http://sc.chinaz.com/jianli/free.html";
            var cfgPath = AppDomain.CurrentDomain.BaseDirectory+"\\cfg.ini";
            // Listing page 1 is free.html, fetched only by a fresh start; the loop below starts
            // at this page.
            var pageIndex = 2; //默认开始从第2页开始
            if(status==1)
            {
                // A fresh start handles page 1 here; the loop then continues from page 2.
                DownLoadByUrl(url, 1);
            }
            else 
              //读取本地缓存地址
            {
                if (File.Exists(cfgPath))
                {
                    // A missing or unparsable saved value reads as 0 and falls back to page 2.
                    var p = INIHelper.ReadString("PageIndex", "Cfg", pageIndex.ToString(), cfgPath).ToInt();
                    pageIndex = p == 0 ? pageIndex : p;
                }
            }

            // The loop covers pages up to 435. Each page number is saved only after that page
            // finishes. If a run stops while downloading page 10, cfg.ini holds 9, so a resumed
            // run downloads page 9 again.
            for (int i = pageIndex; i < 436; i++)
            {
                url = string.Format("http://sc.chinaz.com/jianli/free_{0}.html", i);
                DownLoadByUrl(url,i);
                //存储当前页码
                INIHelper.WriteString("PageIndex", "Cfg", i.ToString(), cfgPath);
            }
            Console.ReadKey();
        }

       static void DownLoadByUrl(string url,int pageIndex)
        {
            Console.WriteLine(string.Format("~#root:开始初始化{0}页数据,loading...",pageIndex));
            var instances = GetFirstEntitiesByUrl(url);
            Console.WriteLine(string.Format("~#root:初始化{0}页完成!开始下载数据...", pageIndex));
            //下载逻辑        
            foreach (var item in instances)
            {
                // GetFirstEntitiesByUrl gives each entry either no links or exactly two. Entries
                // with no links are skipped.
                if (item.FileDownloadUrl.Count > 1)
                {
                    // The extension is taken from the first link and is also used for the fallback
                    // download. Both links are therefore expected to serve the same file type.
                    var exn = ToFileNamePart(item.FileDownloadUrl[0].Substring("/", true).Substring(".", true));
                    var fileName = ToFileNamePart(item.FileName);
                    var isDownload = HttpHelper.Download(item.FileDownloadUrl[0], "Files\\", "." + exn, fileName);
                    if (isDownload)
                    {
                        Console.WriteLine("~#download:" + item.FileName + "下载成功");
                    }
                    else
                    {
                        Console.WriteLine("~#download:" + item.FileName + "下载失败,重试中...");
                        var isDownloadAgain = HttpHelper.Download(item.FileDownloadUrl[1], "Files\\", "." + exn, fileName);
                        if (isDownloadAgain)
                        {
                            Console.WriteLine("~#download:" + item.FileName + "重试下载成功");
                        }
                        else
                        {
                            Console.WriteLine("~#download:" + item.FileName + "重试下载失败,忽略本文件");
                        }
                        Console.WriteLine("~#download:本次属于重试,睡眠3秒 - - ");
                        // This pause happens after every retry, whether the retry succeeded or
                        // not.
                        Thread.Sleep(3000);
                    }
                }

            }
            Console.WriteLine("~#root------------------------本次下载完成--防止请求过高--睡眠1秒---------------------");
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Replaces each character that is not allowed in a file name with '_', so "a/b" becomes
        /// "a_b". A null name is returned unchanged.
        /// </summary>
        private static string ToFileNamePart(string name)
        {
            if (name == null)
            {
                return name;
            }
            var invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>
        /// Makes one request for the listing page and then one request for each entry's detail
        /// page, one after another. If the page has no #container element, the result is empty.
        /// </summary>
        static List<FirstEntity> GetFirstEntitiesByUrl(string url)//http://sc.chinaz.com/jianli/free.html
        {
            var instances = new List<FirstEntity>() { };
            var document = new HtmlAgilityPack.HtmlDocument();
            document.LoadHtml(new Uri(url).GetWebContent("utf-8"));
            var firstUlList = document.DocumentNode.SelectNodes("//*[@id=\"container\"]");
            if (firstUlList != null)
            {

                // Only the first matching container is used. Each p element under one of its div
                // children becomes one entry.
                var secondUlList = firstUlList[0].SelectNodes("div/p");
                foreach (var node in secondUlList)
                {
                    var instance = new FirstEntity();
                    // The detail-page address is read by attribute position: it is the third
                    // attribute of the entry's first child node. The entry's name is that node's
                    // inner HTML.
                    instance.FirstDownloadUrl = node.FirstChild.Attributes[2].Value;
                    instance.FileName = node.FirstChild.InnerHtml;
                    var document2 = new HtmlAgilityPack.HtmlDocument();
                    document2.LoadHtml(new Uri(instance.FirstDownloadUrl).GetWebContent("utf-8"));
                    var firstUlList2 = document2.DocumentNode.SelectNodes("//*[@id=\"down\"]/div[2]/ul");
                    var colDownLoadUrl = new List<string>();
                    if (firstUlList2 != null)
                    {
                        var secondUlList2 = firstUlList2[0].SelectNodes("li");
                        // If the detail page has fewer than two list items, the link list stays
                        // empty and DownLoadByUrl skips this entry.
                        if (secondUlList2.Count() > 1)
                        {
                            // For each of the first two list items, the first attribute of its
                            // first child is taken as a download link. The first one becomes the
                            // primary link and the second the fallback.
                            colDownLoadUrl.Add(secondUlList2[0].FirstChild.Attributes[0].Value);
                            colDownLoadUrl.Add(secondUlList2[1].FirstChild.Attributes[0].Value);
                        }

                    }
                    instance.FileDownloadUrl = colDownLoadUrl;
                    instances.Add(instance);
                }
            }
            return instances;
        }
    }
}
