/*
 * Keeps process-wide static settings and a shared icon list. GetSystemInfo copies values from
 * ConfigOperate into the static fields, decrypts the unit name, makes a log folder under
 * AppRunPath and builds log file names from the current time; the constructor just calls it.
 * SetImageList loads file-type icons from the FileTypeICO folder, keyed by upper-case name, and
 * GetImageIndex finds an icon by a file name's extension. Call order matters: AppRunPath must be
 * loaded before icons are read, and BaseImageList must be filled before GetImageIndex runs.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using RALROREL.Common.Utilities;

namespace RALROREL.Common
{
    /// <summary>
    /// 系统全局变量
    /// </summary>
    public class SystemsBase
    {
        /// <summary>
        /// 当前运行的进程名
        /// </summary>
        public static string AppName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
        /// <summary>
        /// 当前软件运行目录
        /// </summary>
        public static string AppRunPath;
        public static string AppTitle;
        public static string AppLogo;
        /// <summary>
        /// 当前运行的客户端:CS 或 BS
        /// </summary>
        public static AppType apptype;
        /// <summary>
        /// 当前系统项目名称
        /// </summary>
        public static string ProjectName;
        /// <summary>
        /// BS系统驱动类型
        /// </summary>
        public static bool DebugType;
        /// <summary>
        /// 是否使用虚拟路径
        /// </summary>
        public static bool IsUserVirthPath;
        /// <summary>
        /// 虚拟目录入口
        /// </summary>
        public static string VirthDir;
        /// <summary>
        /// 日志文件名称
        /// </summary>
        public static string logfilename = "";
        /// <summary>
        /// 异常日志
        /// </summary>
        public static string errlogfilename = "";

        /// <summary>
        /// 首页地址
        /// </summary>
        public static string StartPage = "http://www.homepage.example";
        /// <summary>
        /// 附件上传控件下载程序的路径
        /// </summary>
        public static string SoftUpLoadToolUrl = "00690079007b0072003e00380030007a0077006e0073006a00650033006b006500710075002f00680076006f0032006c006f0034005400540057007800670079005c00720068006a0075006a004a006e006d006e006f00790035007c006d0079";

        /// <summary>
        /// 当前注册版本是否合法
        /// </summary>
        public static string reguser = "";//版本合法传出用户名
        public static string regtime = "";
        public static string WorkPath = "";
        public static string UnitName = "";
        public static string Address = "";
        public static string TelePhone = "";
        public static string regendtime = "";
        /// <summary>
        /// 产品版本
        /// </summary>
        public static string RegestVersion = "";
        /// <summary>
        /// 初始化类 默认采用
        /// GetSystemInfo()
        /// </summary>
        public SystemsBase()
        {
            GetSystemInfo();
        }
        public static void GetSystemInfo()
        {
            // Loading happens only while AppTitle is null or empty, so once a non-empty title is
            // loaded, every later call, including each constructor call, does nothing; an empty
            // ApplicationTitle setting makes every call reload.
            if (AppTitle == null || AppTitle == "")
            {
                ConfigOperate Config = new ConfigOperate();

                AppTitle = Config.GetValue("ApplicationTitle");
                AppLogo = Config.GetValue("AppLogo") == "" ? @"/res/icon/logo.png" : Config.GetValue("AppLogo");
                apptype = Config.Apptype;
                AppRunPath = Config.BasePath;
                ProjectName = Config.GetValue("ProjectName");
                DebugType = Config.GetValue("DebugType") == "true";
                IsUserVirthPath = Config.GetValue("IsUserVirthPath") == "true";
                VirthDir = Config.GetValue("Virtualdir");
                StartPage = Config.GetValue("StartPage");
                // An empty UploadUrl keeps the field's built-in value, unlike StartPage, which is
                // overwritten even when the setting is empty.
                SoftUpLoadToolUrl = Config.GetValue("UploadUrl") == "" ? SoftUpLoadToolUrl : Config.GetValue("UploadUrl");

                RegestVersion = Config.GetValue("RegestVersion").ToString();
                // UnitName is passed through DES.Decrypt with DESType.DESMR1 before it is kept.
                UnitName = DES.Decrypt(Config.GetValue("UnitName").ToString(), DESType.DESMR1);
                Address = Config.GetValue("Address").ToString();
                TelePhone = Config.GetValue("TelePhone").ToString();
                WorkPath = Config.GetValue("WorkPath").ToString();

                // AppRunPath is joined without a separator, so it must end with one; the log
                // folder is created if it is missing.
                if (!Directory.Exists(AppRunPath + "log")) Directory.CreateDirectory(AppRunPath + "log");
                // The error log name replaces .log with Error.log, so a name like abc.log becomes
                // abcError.log.
                logfilename = AppRunPath + "log\\" + StringUtil.GetNowTimestoString().Replace("-", "") + ".log";
                errlogfilename = logfilename.Replace(".log", "Error.log");
            }
        }

        public static ImageList BaseImageList;

        public static void SetImageList()
        {
            // Clearing instead of replacing keeps the same ImageList object, and indexes restart
            // from 0 as icons are re-added.
            if (BaseImageList == null) BaseImageList = new ImageList(); else BaseImageList.Images.Clear();
            SetImageList(BaseImageList);
        }
        /// <summary>
        /// 从FileTypeICO目录加载文件类型图标到列表中
        /// </summary>
        /// <param name="imageList"></param>
        public static void SetImageList(ImageList imageList)
        {
            //初始化imageList
            if (imageList == null) imageList = new ImageList();
            // Only *.ico files are loaded; Directory.GetFiles throws if FileTypeICO does not exist
            // under AppRunPath.
            string[] files = Directory.GetFiles(AppRunPath + "FileTypeICO", "*.ico");
            foreach (string filestr in files)
            {
                FileInfo file = new FileInfo(filestr);
                // The key is the upper-case name without .ICO, e.g. pdf.ico becomes PDF, and
                // GetImageIndex matches against it. The icon is read whole, so the file is not kept
                // open.
                imageList.Images.Add(file.Name.ToUpper().Replace(".ICO", ""), new Icon(filestr));
            }
        }
        /// <summary>
        /// 获取图片的索引
        /// </summary>
        public static int GetImageIndex(string FileName)
        {
            string extension = "";
            // The extension is the text after the last dot, so report.v2.pdf gives pdf. A dot at
            // position 0 does not count, and names without a dot match only the three folder
            // words, which map to the Directory key.
            if (FileName.IndexOf(".") > 0)
            {
                extension = FileName.Split('.')[FileName.Split('.').Length - 1];
            }
            else if (FileName == "目录" || FileName == "Directory" || FileName == "文件夹")
            {
                extension = "Directory";
            }
            // Keys are compared case-insensitively; with no match the result stays 0, the first
            // icon. BaseImageList must already be filled by SetImageList.
            int ImageIndex = 0;
            foreach (string key in BaseImageList.Images.Keys)
            {
                if (extension.ToUpper() == key.ToUpper()) ImageIndex = BaseImageList.Images.IndexOfKey(key);
            }
            return ImageIndex;
        }
    }
}
