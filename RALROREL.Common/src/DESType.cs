/*
 * Declares the algorithm choices that StringUtil passes to DES.Encrypt and DES.Decrypt; each
 * member carries an EnumText label, and the numbering jumps from 3 to 5.
 */
using RALROREL.Common.Utilities;

namespace RALROREL.Common
{
	/// <summary>
	/// 使用的算法类型
	/// </summary>
    public enum DESType
    {
        [EnumText("MRDESONE")]
        DESMR1 = 1,

        [EnumText("MRDESTOW")]
        DESMR2 = 2,

        [EnumText("MRDESTREE")]
        DESMR3 = 3,

        [EnumText("MD5")]
        DESMD5 = 5,

        [EnumText("SHA1")]
        DESSHA1 = 6
    }
}
