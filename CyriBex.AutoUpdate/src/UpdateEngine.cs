/*
 * Runs an update end to end: FetchManifestAsync downloads and parses the manifest, Evaluate turns
 * it into an UpdateResult, and ApplyAsync downloads the listed files into a fresh temporary
 * directory. ApplyAsync then either starts MRUpdater.exe from the application directory, passing
 * the temp directory, the application directory and the entry point, or copies the temp tree over
 * the application directory itself. It copies in place only when no full update is forced and no
 * listed file is the entry point, the running executable or locked. Download progress and each
 * step are reported through the Log event.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace CyriBex.AutoUpdate
{
    /// <summary>
    /// 更新引擎核心流程：拉取清单 → 检查 → 下载到临时目录 → 启动 MRUpdater 替换。
    /// 主程序本身不直接覆盖（进程内自更新需要引导进程完成）。
    /// </summary>
    public class UpdateEngine
    {
        private readonly string _appDir;
        private readonly FileDownloader _downloader;

        public event Action<string> Log;

        /// <param name="appDir">主程序（宿主应用）所在目录</param>
        /// <param name="timeoutMs">单文件请求超时（毫秒）</param>
        public UpdateEngine(string appDir = null, int timeoutMs = 30000)
        {
            _appDir = appDir ?? AppDomain.CurrentDomain.BaseDirectory;
            _downloader = new FileDownloader(timeoutMs);
            // Turns byte counts into log lines: 512 of 2048 bytes logs 25%, and an unknown total
            // of -1 logs 0%.
            _downloader.ProgressChanged += (done, total) =>
            {
                int p = total > 0 ? (int)(done * 100 / total) : 0;
                Log?.Invoke($"[下载] {done}/{total} ({p}%)");
            };
        }

        /// <summary>从服务器拉取 UpdateList.xml。</summary>
        public async Task<UpdateManifest> FetchManifestAsync(string serverUrl, CancellationToken ct = default)
        {
            var listUrl = serverUrl.TrimEnd('/') + "/UpdateList.xml";
            Log?.Invoke($"拉取清单: {listUrl}");
            var xml = await HttpGetStringAsync(listUrl, ct);
            return ManifestSerializer.FromXml(xml);
        }

        /// <summary>对比本机版本与清单，给出需更新的文件列表。</summary>
        public UpdateResult Evaluate(UpdateManifest manifest, string currentVersion)
        {
            return UpdateChecker.Check(manifest, currentVersion, _appDir);
        }

        /// <summary>
        /// 将需要更新的文件下载到临时目录，然后启动 MRUpdater 引导替换或原地复制。
        /// 返回 true 表示已开始或完成更新。
        /// </summary>
        public async Task<bool> ApplyAsync(UpdateManifest manifest, UpdateResult result, bool restartIfNeeded = true, CancellationToken ct = default)
        {
            if (!result.HasUpdate) return false;

            // A new GUID per call keeps separate runs from sharing or resuming each other's
            // partial files.
            var tempRoot = Path.Combine(Path.GetTempPath(), "CyriBexUpdate_" + (manifest.ApplicationId ?? "app") + "_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempRoot);
            Log?.Invoke($"临时目录: {tempRoot}");

            // 1) 下载到临时目录，保留相对路径结构
            var files = result.FilesToUpdate;
            int idx = 0;
            foreach (var f in files)
            {
                ct.ThrowIfCancellationRequested();
                idx++;
                var relative = string.IsNullOrEmpty(f.RelativePath) ? f.Name : f.RelativePath;
                // Backslashes in manifest paths become URL separators, so lib\a.dll is fetched
                // from Url/lib/a.dll.
                var url = manifest.Url.TrimEnd('/') + "/" + relative.Replace('\\', '/');
                var dest = CombineWithin(tempRoot, relative);

                Log?.Invoke($"({idx}/{files.Count}) 下载 {relative}");
                // A download that still fails after its retries throws out of ApplyAsync. The temp
                // directory stays in place and nothing in the application directory has been
                // touched yet.
                await _downloader.DownloadAsync(url, dest, f.Hash, ct);
            }

            // 2) 整包更新 / 主程序自身需更新 -> 启动 MRUpdater 由其负责替换
            bool needsBootstrap = NeedsBootstrap(result, manifest);
            Log?.Invoke($"需要引导进程替换: {needsBootstrap}");

            if (needsBootstrap)
            {
                var updater = Path.Combine(_appDir, "MRUpdater.exe");
                if (!File.Exists(updater))
                    throw new FileNotFoundException("未找到 MRUpdater.exe，无法替换正在运行的主程序。", updater);

                var psi = new ProcessStartInfo
                {
                    FileName = updater,
                    Arguments = $"{QuoteArg(tempRoot)} {QuoteArg(_appDir)} {QuoteArg(manifest.EntryPoint)}",
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                Log?.Invoke($"启动引导进程: {updater} {psi.Arguments}");
                // Process.Start returns at once, and Environment.Exit then ends this process so it
                // holds no files the updater must replace. The return below is reached only when
                // restartIfNeeded is false.
                Process.Start(psi);

                if (restartIfNeeded)
                {
                    Log?.Invoke("主程序即将退出，由 MRUpdater 完成更新并重启。");
                    Environment.Exit(0);
                }
                return true;
            }

            // 3) 仅替换少量非锁定文件 -> 可以直接复制，然后删除临时目录
            CopyDirectory(tempRoot, _appDir);
            Directory.Delete(tempRoot, true);
            Log?.Invoke("更新完成（原地替换）。");
            return true;
        }

        /// <summary>
        /// Rejects manifest paths that resolve outside the base directory, such as ..\..\x.dll. The
        /// root is compared with a trailing separator, so a sibling like C:\tmp\ab2 does not pass
        /// for the root C:\tmp\ab.
        /// </summary>
        private static string CombineWithin(string baseDir, string relative)
        {
            var root = Path.GetFullPath(baseDir);
            var rootWithSep = root.EndsWith(Path.DirectorySeparatorChar.ToString()) ? root : root + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(root, relative));
            if (!full.StartsWith(rootWithSep, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException($"清单中的文件路径超出目标目录: {relative}");
            return full;
        }

        /// <summary>
        /// Quotes one command-line argument so the receiving process parses it back unchanged.
        /// Backslashes stay literal unless they precede a quote or the closing quote; there they
        /// are doubled, and a quote gets one extra escaping backslash. For example, C:\app\ becomes
        /// "C:\app\\" and a"b becomes "a\"b".
        /// </summary>
        private static string QuoteArg(string value)
        {
            var sb = new StringBuilder("\"");
            int slashes = 0;
            foreach (var ch in value ?? string.Empty)
            {
                if (ch == '\\') { slashes++; continue; }
                sb.Append('\\', ch == '"' ? slashes * 2 + 1 : slashes);
                sb.Append(ch);
                slashes = 0;
            }
            sb.Append('\\', slashes * 2).Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Bootstrap is needed when a full update was forced, or when any listed file is the
        /// manifest entry point, this process's own executable, or currently locked in the
        /// application directory.
        /// </summary>
        private bool NeedsBootstrap(UpdateResult result, UpdateManifest manifest)
        {
            if (result.ForceFull) return true;

            var selfName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);

            foreach (var f in result.FilesToUpdate)
            {
                if (string.Equals(f.Name, manifest.EntryPoint, StringComparison.OrdinalIgnoreCase)) return true;
                if (string.Equals(f.Name, selfName, StringComparison.OrdinalIgnoreCase)) return true;

                var relative = string.IsNullOrEmpty(f.RelativePath) ? f.Name : f.RelativePath;
                if (IsLocked(Path.Combine(_appDir, relative))) return true;
            }

            return false;
        }

        private static bool IsLocked(string path)
        {
            if (!File.Exists(path)) return false;
            try
            {
                // An exclusive write open fails with IOException while another process holds the
                // file; other failures, such as denied access, count as not locked.
                using (new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
                {
                    return false;
                }
            }
            catch (IOException) { return true; }
            catch { return false; }
        }

        private static void CopyDirectory(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                var name = Path.GetFileName(file);
                // MRUpdater.exe is skipped, so the in-place copy never overwrites the updater.
                if (string.Equals(name, "MRUpdater.exe", StringComparison.OrdinalIgnoreCase)) continue;
                File.Copy(file, Path.Combine(target, name), true);
            }
            foreach (var dir in Directory.GetDirectories(source))
            {
                CopyDirectory(dir, Path.Combine(target, Path.GetFileName(dir)));
            }
        }

        private static async Task<string> HttpGetStringAsync(string url, CancellationToken ct)
        {
            // 不引用 System.Net.Http，仅使用 WebRequest
            var req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            req.Method = "GET";
            // A fixed 30-second timeout, independent of the timeoutMs given to the constructor.
            req.Timeout = 30_000;
            req.UserAgent = "CyriBexAutoUpdate/1.0";

            using (var resp = (System.Net.HttpWebResponse)await req.GetResponseAsync())
            using (var stream = resp.GetResponseStream())
            using (var reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }
    }
}
