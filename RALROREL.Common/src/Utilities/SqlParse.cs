/*
 * Pulls pieces out of SQL text by plain string searching: the select list, bare column names, the
 * ORDER BY clause with its column and direction, and a count query that wraps the statement.
 * Keyword searches run on a lowercased copy, and the cut is made in the unchanged original, so
 * returned text keeps its case. Only the last " order by " is considered, and a match at position
 * 0 counts as absent. One shared Instance is exposed.
 */
using System;
using System.Text;

namespace RALROREL.Common.Utilities
{
	/// <summary>
	/// SQL解析类
	/// </summary>
	public sealed class SqlParse
	{
		/// <summary>
		/// 单态类实例化
		/// </summary>
		public static readonly SqlParse Instance=new SqlParse();
		
		private SqlParse()
		{
		}

		/// <summary>
		/// 得到字段列表
		/// </summary>
		/// <param name="strFields">待解析字段字符串</param>
		/// <returns>解析后字段字符串</returns>
		public string GetClearedFileds(string strFields)
		{
			StringBuilder object_strBuilder=new StringBuilder("");
			//去掉首尾空格
			strFields = StringUtil.Instance.Trim(strFields); 
			if(strFields=="") {return "";}
			// Splits on every comma, uppercases each piece and reduces it to a bare name; for
			// example "a.Id, b.Name as N" becomes "ID,N".
			string[] rs_fieldList = strFields.Split(',');
			//将所有的字段分割开，以大写形式加入列表
			for(int i=0;i<rs_fieldList.Length;i++)
			{
				string curFieldName = StringUtil.Instance.Trim(rs_fieldList[i]).ToUpper();
				// Empty pieces, as from "a,,b" or a trailing comma, are dropped.
				if(curFieldName == "") {continue;}

				//处理 某字段 As 别名
				int startIndex = curFieldName.IndexOf("AS ",0);
				if(startIndex >=0 )
				{
					// startIndex+2 keeps the space after AS, for example " N"; the trim in
					// AppandStringBySeparator removes it.
					curFieldName = curFieldName.Substring(startIndex+2);
				}
				else
				{
					//处理 表名.字段名
					string [] fieldItems = curFieldName.Split('.');
					if(fieldItems.Length >=2 )
					{
						curFieldName = fieldItems[1].Trim();
					}
					else
					{
						curFieldName=fieldItems[0].Trim();
					}
				}

				//拼接字符串
				StringUtil.Instance.AppandStringBySeparator(object_strBuilder,curFieldName,",");
			}

			return object_strBuilder.ToString();	
		}

		/// <summary>
		/// 得到SQL语句中的Order字段
		/// </summary>
		/// <param name="strOrder">待解析字段</param>
		/// <param name="strField">解析后字段</param>
		/// <returns>排序方式</returns>
		public int GetOrderField(string strOrder, ref string strField)
		{			
			// Works on a lowercased copy, so strField comes back lowercase; for example " ORDER BY
			// Name DESC" gives strField "name" and returns 1.
			strOrder = strOrder.ToLower();
			int intOrderType=0;

			// Blank input returns early with an empty field and 0.
			if(strOrder.Trim()=="") {strField = "";return intOrderType;}
			string str_tmp = "";
			// With no " by " found, str_tmp stays empty and so does strField.
			int i = strOrder.LastIndexOf(" by ");
			if(i>0)
			{
				str_tmp = strOrder.Substring(i+4,strOrder.Length-i-4);
			}
			i = str_tmp.LastIndexOf(",");
			if(i>0)
			{
				strField = str_tmp.Substring(0,i);
			}
			else
			{
				strField = str_tmp;
			}
			
			int int_tmp1 = strField.IndexOf(" asc");
			int int_tmp2 = strField.IndexOf(" desc");
			// Yields 1 only when " desc" is found and " asc" is absent or earlier; with neither
			// keyword present, both indexes are -1 and the result is 0.
			intOrderType = int_tmp1 >= int_tmp2 ? 0 : 1;

			// The larger index is the later keyword, and text from there on is dropped.
			if(System.Math.Max(int_tmp1,int_tmp2) > 0) 
			{
				strField = strField.Substring(0,System.Math.Max(int_tmp1,int_tmp2));
			}

			return intOrderType;
		}

		/// <summary>
		/// 获得Order字符串
		/// </summary>
		/// <param name="strSQL">SQL</param>
		/// <returns></returns>
		public string GetOrderString(string strSQL)
		{
			string strOrder="";
			string object_SQL = strSQL;

			strSQL = strSQL.ToLower();
			// Returns the original-case tail from " order by ", leading space included, or "" when
			// there is none.
			int i = strSQL.LastIndexOf(" order by "); //找到ORDER BY子句的位置
			
			if(i > 0)
			{
				strOrder = object_SQL.Substring(i,object_SQL.Length-i) ;
				return strOrder;
			}

			return strOrder;
		}

		/// <summary>
		/// 得到SELECT列表
		/// </summary>
		/// <param name="strSQL"></param>
		/// <returns></returns>
		public string GetSelectFields(string strSQL)
		{
			string str_returnValue = strSQL;

			strSQL = strSQL.ToLower();
			// Takes the text between the first "select" and the first " from ", for example " a,
			// b" from "SELECT a, b FROM t"; without " from " the length is negative and Substring
			// throws.
			int int_begin = strSQL.IndexOf("select",0)+6; //从select后
			int int_end = strSQL.IndexOf(" from ",0);

			return str_returnValue.Substring(int_begin,int_end-int_begin) ;
		}

		/// <summary>
		/// 得到统计记录数的SQL语句
		/// </summary>
		/// <param name="strSQL">SQL语句</param>
		/// <returns></returns>
		public string GetTotalCountStrBySQL(string strSQL)
		{
			//先去掉order语句
			int i = strSQL.ToLower().LastIndexOf(" order by "); //如果有ORDER字句，则清除
			if(i > 0)
			{
				strSQL = strSQL.Substring(0,i) ;
			}				
			
			// For example, "select * from t order by id" becomes "Select count(*) from (select *
			// from t) TB_Temp".
			return "Select count(*) from ("+ strSQL +") TB_Temp";
		}

		/// <summary>
		/// 移除SQL语句中排序部分
		/// </summary>
		/// <param name="strSQL"></param>
		/// <returns></returns>
		public string RemoveOrderBy(string strSQL)
		{
			string object_SQL = strSQL;

			strSQL = strSQL.ToLower();
			int i=strSQL.LastIndexOf(" order by ");
			// Without a match after position 0, the input comes back unchanged.
			if(i > 0)
			{
				return object_SQL.Substring(0,i) ;
			}   

			return object_SQL;    
		}

	}
}
