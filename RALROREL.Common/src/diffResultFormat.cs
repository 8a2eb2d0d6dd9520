namespace RALROREL.Common
{
	/// <summary>
	/// 时间相差结果类型
	/// </summary>
	public enum diffResultFormat{
		yymm, //年 月
		yy,		//年
		mm,		//月
		dd		//日
	} 
}
