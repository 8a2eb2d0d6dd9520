/*
 * Writes timestamped lines to a general log file or an error log file in a log folder under the
 * run path. Each static write first constructs a Log so that the folder exists and both file paths
 * are set before the append.
 */
using System;
using RALROREL.Common.Utilities;
using System.IO;

namespace RALROREL.Common
{
    public class Log
    {
        public static string LogFile;
        public static string ErrorLogFile;
        public Log()
        {
            if(!Directory.Exists(SystemsBase.AppRunPath+"\\log"))
            {
                Directory.CreateDirectory(SystemsBase.AppRunPath + "\\log");
            }
            // The static paths are set only once, so every later write goes to the file named at
            // the first call.
            if(LogFile==null)
            LogFile = SystemsBase.AppRunPath + "\\log\\" + StringUtil.GetNowTimestoString().Replace("-","") + ".log";
            if (ErrorLogFile == null)
                ErrorLogFile = LogFile.Replace(".log", "Error.log");
        }

        public static void WriteLog(string LogInfo)
        {
            new Log();
            File.AppendAllText(LogFile, DateTime.Now.ToString() + ">>>" + LogInfo + "\r\n");
        }

        public static void WriteErrorLog(string ErrorLogInfo)
        {
            new Log();
            File.AppendAllText(ErrorLogFile, DateTime.Now.ToString() + ">>>" + ErrorLogInfo + "\r\n");
        }
    }

    public class CommonVariable
    {
        public CommonVariable()
        {
        }
        /// <summary>
        /// This is set to the moment the type is first initialized, not to a fixed empty value.
        /// </summary>
        public static DateTime EmptyDateTime = DateTime.Now;
    }
}
