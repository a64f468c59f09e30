/*
 * End-to-end tests that start the downloader with dotnet in a fresh temporary working folder, type
 * a menu choice on its input and read its console output. Each test instance first starts the
 * local site server and passes its address to the downloader as http_proxy, so requests are
 * answered from the site folder. Saved files are compared byte for byte with the served ones, and
 * the last PageIndex line of cfg.ini shows where the program stopped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CVDownloader.Tests
{
    /// <summary>
    /// Runs the built program as a user does, against the site's stand-in reached as its HTTP proxy.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private static readonly string Dir = AppContext.BaseDirectory;
        /// <summary>
        /// cfg.ini lives beside the test binaries, not in the work folder, so tests seed and check
        /// it there and Dispose deletes it.
        /// </summary>
        private static readonly string Cfg = Dir + "\\cfg.ini";
        private readonly string work = Directory.CreateTempSubdirectory().FullName;
        private readonly List<Process> processes = new List<Process>();
        private readonly string proxy;

        public ProgramTests()
        {
            // Port 0 lets the server pick a free port, which is why the bound address is parsed
            // from its log line.
            var site = Start(null, Path.Combine(Dir, "ChinazSite.dll"), "--urls", "http://127.0.0.1:0");
            var line = ReadUntil(site, "Now listening on: ");
            proxy = line.Substring(line.IndexOf("http://"));
            // Draining the server's remaining output in the background keeps its pipe from filling
            // and blocking it.
            site.StandardOutput.ReadToEndAsync();
        }

        [Fact]
        public void FreshStartSavesPageOneWithRetryThenWalksFromPageTwo()
        {
            var app = Run("1");
            // The app is killed once it logs the five-page line, so only files saved by then are
            // checked.
            Assert.NotNull(ReadUntil(app, "开始初始化5页数据"));
            app.Kill();
            app.WaitForExit();
            Assert.Equal(Site("a.rar"), Saved("简历_A.rar"));
            Assert.Equal(Site("b.zip"), Saved("简历B.rar"));
            Assert.Equal(Site("f.rar"), Saved("简历F.rar"));
            // Exactly four files: the three above plus D; b.zip is expected under a .rar name.
            Assert.Equal(4, Directory.GetFiles(Path.Combine(work, "Files\\")).Length);
            Assert.Equal(Site("d.doc"), Saved("简历D.doc"));
            Assert.Matches(@"PageIndex\s*=\s*4\s*$", File.ReadAllText(Cfg));
        }

        [Fact]
        public void ResumeTypedWithSpacesFetchesOnlyTheSavedPage()
        {
            File.WriteAllText(Cfg, "[Cfg]\nPageIndex=435\n");
            // The padded choice must still select resume.
            var app = Run(" 2 ");
            // Resuming here exits by itself, saving only page 435's file and leaving PageIndex
            // unchanged.
            Assert.True(app.WaitForExit(30000));
            Assert.Equal(Site("e.rar"), File.ReadAllBytes(Assert.Single(Directory.GetFiles(Path.Combine(work, "Files\\")))));
            Assert.Matches(@"PageIndex\s*=\s*435\s*$", File.ReadAllText(Cfg));
        }

        [Fact]
        public void ResumeWithNoSavedPageStartsAtPageTwo()
        {
            // A Cfg section without a PageIndex key.
            File.WriteAllText(Cfg, "[Cfg]\n");
            var app = Run("2");
            Assert.Contains("开始初始化2页数据", ReadUntil(app, "开始初始化"));
        }

        [Fact]
        public void AnyOtherChoiceFallsBackToAFreshStart()
        {
            File.WriteAllText(Cfg, "[Cfg]\nPageIndex=435\n");
            var app = Run("abc");
            Assert.NotNull(ReadUntil(app, "输入有误"));
            // The very next line after the error must start at page 1, ignoring the saved 435.
            Assert.Contains("开始初始化1页数据", app.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            // Processes are killed before the folder they use as working directory is deleted.
            processes.ForEach(p => p.Kill());
            Directory.Delete(work, true);
            File.Delete(Cfg);
        }

        private Process Start(string httpProxy, params string[] args)
        {
            var info = new ProcessStartInfo("dotnet", args) { WorkingDirectory = work, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            // HttpClient's default proxy reads http_proxy, which routes the app's requests to the
            // site server.
            info.Environment["http_proxy"] = httpProxy;
            var process = Process.Start(info);
            processes.Add(process);
            return process;
        }

        private Process Run(string choice)
        {
            var app = Start(proxy, Path.Combine(Dir, "CVDownloader.dll"));
            app.StandardInput.WriteLine(choice);
            return app;
        }

        private static string ReadUntil(Process app, string text)
        {
            string line;
            // Returns the first line containing text, or null if output ends first, which is why
            // tests assert NotNull.
            while ((line = app.StandardOutput.ReadLine()) != null && !line.Contains(text))
            {
            }
            return line;
        }

        private static byte[] Site(string file)
        {
            return File.ReadAllBytes(Path.Combine(Dir, "site", "files", file));
        }

        private byte[] Saved(string name)
        {
            return File.ReadAllBytes(Path.Combine(work, "Files\\", name));
        }
    }
}
