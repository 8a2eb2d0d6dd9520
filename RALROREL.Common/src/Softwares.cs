/*
 * Names ten members with implicit values 0 through 9; none carries an EnumText label, so EnumEx
 * finds no text for them.
 */
namespace RALROREL.Common
{
	/// <summary>
	/// 系统向DOC文件写入数据类型
	/// </summary>
    public enum Softwares
    {
        EXCEL,
        WINWORD,
        MSACCESS,
        POWERPNT,
        OUTLOOK,
        INFOPATH,
        MSPUB,
        VISIO,
        IEXPLORE,
        ITUNES
    }
}
