/*
 * Gives derived classes a shared Thread field and helpers that invoke delegates. It also offers
 * static helpers that kill processes by name, launch external programs and report elapsed time
 * from a shared stopwatch. Every RunDos overload ends in the four-argument one, which alone starts
 * the program. Derived classes must assign Mrthread before StartThread, and callers must assign
 * and start MRStopWatch before GetRunTime.
 */
using System.Threading;

namespace RALROREL.Common
{
    public class Process
    {
        protected delegate void MRMethod();
        protected delegate void MRMethod_(string MethodName);
        /// <summary>
        /// Starts null, so a derived class must assign a Thread here before calling StartThread.
        /// </summary>
        protected Thread Mrthread = null;
        protected void ExecuteMrMethod(MRMethod mrmethod)
        {
            mrmethod();
        }

        protected void ExecuteMrMethod(string name, MRMethod_ mrmethod)
        {
            mrmethod(name);
        }

        protected void StartThread()
        {
            Mrthread.Start();
        }

        /// <summary>
        /// Only drops the reference and does not stop or join a thread that was started.
        /// </summary>
        protected void EndThread()
        {
            Mrthread = null;
        }

        #region 執行DOS相關

        /// <summary>
        /// 關閉程序
        /// </summary>
        /// <param name="AppName">程序檔名(不含附檔名)</param>
        public static void KillNowRunApp(string AppName)
        {
            System.Diagnostics.Process[] MR_processes = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process p in MR_processes)
            {
                // The match is exact and case-sensitive against ProcessName, which has no
                // extension, so every running process named "notepad" is killed, but "notepad.exe"
                // matches nothing.
                if (AppName == p.ProcessName)
                    p.Kill();
            }
        }

        /// <summary>
        /// Shared by all callers, and nothing here creates or starts it, so it must be set and
        /// started before GetRunTime.
        /// </summary>
        public static System.Diagnostics.Stopwatch MRStopWatch;
        /// <summary>
        /// Overwritten by each RunDos call, so it refers only to the most recently created process.
        /// </summary>
        private static System.Diagnostics.Process process;
        /// <summary>
        /// 執行Dos指令
        /// </summary>
        /// <param name="fileName">檔名</param>
        /// <param name="argument">參數</param>
        /// <param name="hidden">是否隱藏</param>
        public static void RunDos(string fileName, string argument, bool hidden)
        {
            // This instance only carries the chosen window style into the four-argument overload,
            // which builds its own process.
            process = new System.Diagnostics.Process();
            if (hidden)
            {
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            }
            else
            {
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Normal;
            }
            // Never waits for the program to finish.
            RunDos(fileName, argument, process.StartInfo.WindowStyle, false);
        }

        /// <summary>
        /// 執行Dos指令
        /// </summary>
        /// <param name="fileName">檔名</param>
        /// <param name="argument">參數</param>
        /// <param name="processWindowStyle">ProcessWindowStyle</param>
        public static void RunDos(string fileName, string argument, System.Diagnostics.ProcessWindowStyle processWindowStyle)
        {
            RunDos(fileName, argument, processWindowStyle, false);
        }

        /// <summary>
        ///  執行Dos指令
        /// </summary>
        /// <param name="fileName">檔名</param>
        /// <param name="argument">參數</param>
        /// <param name="processWindowStyle">ProcessWindowStyle</param>
        /// <param name="WaitforExit">WaitforExit</param>
        public static void RunDos(string fileName, string argument, System.Diagnostics.ProcessWindowStyle processWindowStyle, bool WaitforExit)
        {
            process = new System.Diagnostics.Process();
            process.EnableRaisingEvents = false;
            process.StartInfo.FileName = fileName;
            process.StartInfo.Arguments = argument;
            // Starts the file directly rather than through the shell, so fileName must name an
            // executable, not a document to open with an associated program.
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.WindowStyle = processWindowStyle;
            process.Start();
            if (WaitforExit)
                process.WaitForExit();
            // Close releases this component's resources but does not end the child, so without
            // waiting the program keeps running after return.
            process.Close();
        }

        /// <summary>
        /// 執行時間
        /// </summary>
        /// <returns></returns>
        public static string GetRunTime()
        {
            // Stopping freezes the count, so repeated calls return the same value until the
            // stopwatch is restarted; 1250 elapsed milliseconds gives "1250ms".
            MRStopWatch.Stop();
            return MRStopWatch.ElapsedMilliseconds.ToString() + "ms";
        }

        #endregion
    }
}
