/*
 * Runs as a separate helper process that waits for a program file to be released, copies a staged
 * folder tree over a target folder, deletes the staged copy and starts the program again. Main
 * reads the staging folder, the target folder, the entry file name and an optional wait in
 * seconds. It then calls WaitForUnlock, CopyAll and Process.Start in that order. Each step appends
 * a timestamped line to a log in the temp folder, and an exception ends the run after it is
 * logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace MRUpdater
{
    internal static class Program
    {
        /// <summary>
        /// Every run appends to this same file in the user's temp folder; nothing here trims it.
        /// </summary>
        private static string LogPath = Path.Combine(Path.GetTempPath(), "MRUpdater.log");

        private static void Log(string msg)
        {
            // A failure to write the log is swallowed so that logging can never stop an update.
            try { File.AppendAllText(LogPath, $"[{DateTime.Now:HH:mm:ss}] {msg}\r\n"); } catch { }
        }

        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                if (args.Length < 3) { Log("参数不足：tempDir targetDir entryExe"); return; }
                // Quotes are trimmed in case a caller wraps paths that contain spaces in literal
                // quote characters.
                var tempDir = args[0].Trim('"');
                var targetDir = args[1].Trim('"');
                var entryExe = args[2].Trim('"');
                // The optional fourth argument is a number of seconds: the default 60 gives
                // WaitForUnlock up to 120 polls of 500 ms. A value that is not a number makes
                // int.Parse throw, which the outer catch logs before any file is copied.
                var waitSeconds = args.Length > 3 ? int.Parse(args[3]) : 60;
                Log($"启动: temp={tempDir} target={targetDir} entry={entryExe}");
                var entryPath = Path.Combine(targetDir, entryExe);
                // The wait ends quietly on timeout and copying goes ahead; if the file is still
                // held, File.Copy throws and the outer catch logs it.
                WaitForUnlock(entryPath, waitSeconds);
                CopyAll(tempDir, targetDir);
                Log("文件拷贝完成");
                // Failure to remove the staging folder is ignored, because the update itself has
                // already been copied.
                try { Directory.Delete(tempDir, true); } catch { }
                // The program is restarted only if the entry file exists in the target after the
                // copy.
                if (File.Exists(entryPath))
                {
                    Log($"重启: {entryPath}");
                    Process.Start(new ProcessStartInfo { FileName = entryPath, WorkingDirectory = targetDir, UseShellExecute = false });
                }
                Log("引导进程结束");
            }
            catch (Exception ex)
            {
                Log("异常: " + ex);
            }
        }

        private static void WaitForUnlock(string path, int waitSeconds)
        {
            // There is nothing to wait for when the entry file does not exist yet, for example on
            // a first install.
            if (!File.Exists(path)) return;
            // The loop polls twice per second, so waitSeconds 10 means at most 20 checks; zero or
            // a negative value skips the wait.
            for (int i = 0; i < waitSeconds * 2; i++)
            {
                if (!IsLocked(path)) return;
                Thread.Sleep(500);
            }
        }

        private static bool IsLocked(string path)
        {
            try
            {
                // Opening for write with FileShare.None succeeds only when no other handle has the
                // file open; the handle is closed at once.
                using (File.Open(path, FileMode.Open, FileAccess.Write, FileShare.None)) { return false; }
            }
            catch (IOException) { return true; }
            catch { return false; }
        }

        private static void CopyAll(string source, string target)
        {
            // CreateDirectory also creates missing parents, and the recursion below builds each
            // subfolder the same way.
            Directory.CreateDirectory(target);
            foreach (var f in Directory.GetFiles(source))
            {
                var name = Path.GetFileName(f);
                // A file with the helper's own name is skipped at every folder level, so a copy of
                // it in the staging tree is never written into the target.
                if (string.Equals(name, "MRUpdater.exe", StringComparison.OrdinalIgnoreCase)) continue;
                // The third argument set to true overwrites existing files in the target.
                File.Copy(f, Path.Combine(target, name), true);
            }
            foreach (var d in Directory.GetDirectories(source))
                CopyAll(d, Path.Combine(target, Path.GetFileName(d)));
        }
    }
}
