/*
 * Update host example. It loads the update settings from the program folder and stops if they are
 * missing or if the startup check is off. It then fetches the manifest, compares it with the
 * current version and, when automatic updating is on, applies the files without a restart and
 * saves the new version number into the settings.
 */
using System;
using CyriBex.AutoUpdate;

namespace UpdateHost
{
    /// <summary>
    /// 宿主示例：读取 UpdaterConfig.xml → 拉取清单 → 检查 → 更新 → 记录新版本。
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            var config = UpdateConfig.Load(dir);
            if (config == null) { Console.WriteLine("未找到 UpdaterConfig.xml"); return; }
            Console.WriteLine($"{config.ApplicationId} 当前版本 {config.CurrentVersion}");
            if (!config.CheckOnStartup) return;

            var engine = new UpdateEngine(dir);
            // Progress messages go to the console only when the settings are not silent.
            if (!config.Silent) engine.Log += Console.WriteLine;
            // Result blocks until the download finishes, and a failure surfaces as an
            // AggregateException.
            var manifest = engine.FetchManifestAsync(config.ServerUrl).Result;
            var result = engine.Evaluate(manifest, config.CurrentVersion);
            Console.WriteLine(result.HasUpdate ? $"有新版本 {result.LatestVersion}，{result.FilesToUpdate.Count} 个文件需更新" : "已是最新版本");
            if (!result.HasUpdate || !config.AutoUpdate) return;

            // 不让引擎直接退出进程：先记录新版本，本程序结束后由 MRUpdater 完成替换。
            engine.ApplyAsync(manifest, result, restartIfNeeded: false).Wait();
            // The new version is saved only after ApplyAsync completes without throwing, so a
            // failed update leaves the old number in place.
            config.CurrentVersion = result.LatestVersion;
            config.Save(dir);
            Console.WriteLine($"已更新到 {config.CurrentVersion}");
        }
    }
}
