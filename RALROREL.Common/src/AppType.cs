/*
 * Declares the application kinds, each member labelled by EnumText so EnumEx can turn values into
 * text.
 */
using RALROREL.Common.Utilities;

namespace RALROREL.Common
{
	/// <summary>
	/// 应用程序类型
	/// </summary>
    public enum AppType
    {
        [EnumText("NULL")]
        NULL = 0,

        [EnumText("Web应用程序")]
        Web = 1,

        [EnumText("Windows应用程序")]
        Windows = 2
    }



}
