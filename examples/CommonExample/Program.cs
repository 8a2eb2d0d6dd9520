/*
 * Console demo that calls the common helpers in turn. It loads system settings before printing the
 * title and unit, and builds the image list before asking for an icon index. It then writes a log
 * line, round-trips a string through DESMR3, prints a count query made from a SELECT, paging
 * figures and a money amount in uppercase form.
 */
using System;
using RALROREL.Common;
using RALROREL.Common.Utilities;

namespace CommonExample
{
    /// <summary>
    /// 示例：读取系统设置、文件图标、日志、编码、SQL、分页与金额大写。
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            SystemsBase.GetSystemInfo();
            Console.WriteLine($"{SystemsBase.AppTitle}（{SystemsBase.apptype}），单位：{SystemsBase.UnitName}");
            SystemsBase.SetImageList();
            Console.WriteLine($"“目录”的图标序号：{SystemsBase.GetImageIndex("目录")}，共 {SystemsBase.BaseImageList.Images.Count} 个图标");
            Log.WriteLog("示例已启动");
            Console.WriteLine($"日志：{Log.LogFile}");

            // Tracing DESMR3 on "Hello": H+3, e+6, l+8, l+7, o+5 give "Kktst", so code is
            // "004b006b007400730074" and Decrypt turns it back into "Hello".
            var code = DES.Encrypt("Hello", DESType.DESMR3);
            Console.WriteLine($"Hello → {code} → {DES.Decrypt(code, DESType.DESMR3)}");
            Console.WriteLine(SqlParse.Instance.GetTotalCountStrBySQL("SELECT * FROM Orders WHERE City='Xi''an' ORDER BY Id"));
            var page = new PageArgs { CurrentPageIndex = 3, TotalRecordCount = 45 };
            Console.WriteLine($"第 3 页：记录 {page.StartRecordNo}–{page.EndRecordNo}，共 {page.TotalPage} 页");
            Console.WriteLine($"123.45 → {StringUtil.MoneyLowToUp(123.45m)}");
        }
    }
}
