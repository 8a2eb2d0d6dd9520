/*
 * Plain holder for one logged-in user's values, such as account, role list, department, client IP,
 * session id and login time, with a get/set property over each private field and no logic. Strings
 * start empty rather than null, IDs start at 0 and AccountYear starts at 2005.
 */
using System;

namespace RALROREL.Common
{
	/// <summary>
	///   会话变量定义.
	/// </summary>
	public class SessionContext 
	{
		private string _AccessPage="";
		private int _AccountYear=2005;
		private string _IPAddress="";
		private string _Note="";
		/// <summary>
		/// Stored exactly as assigned; nothing here transforms or clears it.
		/// </summary>
		private string _PassWord="";
		/// <summary>
		/// Roles are kept as one string; splitting it into separate IDs is left to callers.
		/// </summary>
		private string _RoleIDs="";
		private string _SessionID="";
		private string _UserAccount="";
		private int _UserDeptID=0;
		private string _UserDeptName="";
		private int _UserID=0;
		private string _UserTrueName="";
		/// <summary>
		/// Has no initializer, so LoginTime reads as DateTime.MinValue until it is set.
		/// </summary>
		private DateTime _LoginTime;
		
		public string AccessPage
		{
			get
			{ return _AccessPage; }
			set
			{ _AccessPage = value; }
		}
		public int AccountYear
		{
			get
			{ return _AccountYear; }
			set
			{ _AccountYear = value; }
		}
		public string IPAddress
		{
			get
			{ return _IPAddress; }
			set
			{ _IPAddress = value; }
		}
		public string Note
		{
			get
			{ return _Note; }
			set
			{ _Note = value; }
		}
		public string PassWord
		{
			get
			{ return _PassWord; }
			set
			{ _PassWord = value; }
		}
		public string RoleIDs
		{
			get
			{ return _RoleIDs; }
			set
			{ _RoleIDs = value; }
		}
		public string SessionID
		{
			get
			{ return _SessionID; }
			set
			{ _SessionID = value; }
		}
		public string UserAccount
		{
			get
			{ return _UserAccount; }
			set
			{ _UserAccount = value; }
		}
		public int UserDeptID
		{
			get
			{ return _UserDeptID; }
			set
			{ _UserDeptID = value; }
		}
		public string UserDeptName
		{
			get
			{ return _UserDeptName; }
			set
			{ _UserDeptName = value; }
		}
		public int UserID
		{
			get
			{ return _UserID; }
			set
			{ _UserID = value; }
		}
		public string UserTrueName
		{
			get
			{ return _UserTrueName; }
			set
			{ _UserTrueName = value; }
		}
		public DateTime LoginTime
		{
			get
			{ return _LoginTime; }
			set
			{ _LoginTime = value; }
		}
	}
}
