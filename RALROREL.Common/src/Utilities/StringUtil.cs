/*
 * Collects string helpers used across the library. They cover null- and DBNull-tolerant trimming
 * and separator-joined appending, filling a model's properties by reflection with coerced values,
 * and date and weekday formatting. They also cover HTML escaping, an MD5 hex digest, amounts
 * written in Chinese capital numerals, substring counting, XML node lookup, and cookies on the
 * current HTTP request. Instance members are reached through the one shared Instance; the static
 * ones need none. The cookie helpers pass names and values through DES.Encrypt and DES.Decrypt, so
 * SetCookie, GetCookie and ClearCookie(name) must use the same DESType choices.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Web;
using System.Reflection;

namespace RALROREL.Common.Utilities
{
	/// <summary>
	/// 字符串 操作类
	/// </summary>
	public sealed class StringUtil
	{
		/// <summary>
		/// 单态类实例化
		/// </summary>
		public static readonly StringUtil Instance=new StringUtil();
		
		private StringUtil()
		{
		}

		/// <summary>
		/// 将字符串拼接到旧字符串中
		/// </summary>
		/// <param name="strOld"></param>
		/// <param name="strAppandStr"></param>
		/// <returns></returns>
		public string AppandStringBySeparator(string strOld, string strAppandStr)
		{
			// An empty separator glues the new text on directly.
			return AppandStringBySeparator(strOld,strAppandStr,"");
		}

		/// <summary>
		/// 将字符串拼接到 StringBuilder对象中
		/// </summary>
		/// <param name="objStrBuilder"></param>
		/// <param name="strAppandStr"></param>
		public void AppandStringBySeparator(StringBuilder objStrBuilder, string strAppandStr)
		{
			AppandStringBySeparator(objStrBuilder,strAppandStr,"");
		}

		/// <summary>
		/// 将字符串拼接到旧字符串中,以指定的 分隔符 进行分隔
		/// </summary>
		/// <param name="strOld"></param>
		/// <param name="strAppandStr"></param>
		/// <param name="strSeparator"></param>
		/// <returns></returns>
		public  string AppandStringBySeparator(string strOld, string strAppandStr, string strSeparator)
		{
			string str_result = "";

			try
			{
				// The old text is trimmed, with null and DBNull becoming "", and the result is
				// trimmed again; for example ("a,b", " c ", ",") gives "a,b,c".
				StringBuilder object_strBuilder = new StringBuilder(Trim(strOld));
				AppandStringBySeparator(object_strBuilder,strAppandStr,strSeparator);
				str_result = object_strBuilder.ToString().Trim();
			}
			catch(Exception ex)
			{
				throw ex;
			}

			return str_result;
		}

		/// <summary>
		/// 将字符串拼接到 StringBuilder对象中,以指定的 分隔符 进行分隔
		/// </summary>
		/// <param name="objStrBuilder"></param>
		/// <param name="strAppandStr"></param>
		/// <param name="strSeparator"></param>
		public  void AppandStringBySeparator(StringBuilder objStrBuilder, string strAppandStr, string strSeparator)
		{
			try
			{
				// A null builder is replaced by a local one, so the caller never sees the appended
				// text.
				if(objStrBuilder == null)
				{
					objStrBuilder = new StringBuilder(""); 
				}
				strAppandStr = Trim(strAppandStr);

				// Blank or null text is skipped, and the separator goes only between items, so
				// appending "x", "" and "y" with ',' gives "x,y".
				if(strAppandStr != "")
				{
					if(objStrBuilder.Length == 0)
					{
						objStrBuilder.Append(strAppandStr);
					}
					else
					{
						objStrBuilder.Append(strSeparator).Append(strAppandStr);
					}
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// 清空HttpCookie
		/// </summary>
		public static void ClearCookie()
		{
			// Each cookie the browser sent is expired by giving a same-named response cookie a
			// past expiry; the request collection is then emptied so later reads in this request
			// find none.
			foreach (string name in HttpContext.Current.Request.Cookies.AllKeys)
				HttpContext.Current.Response.Cookies[name].Expires = DateTime.Now.AddDays(-1);
			HttpContext.Current.Request.Cookies.Clear();
		}

		/// <summary>
		/// 清空指定的HttpCookieName
		/// </summary>
		/// <param name="name"></param>
		public static void ClearCookie(string name)
		{
			// The name is encrypted with DESMR1 to match SetCookie, so a plain name would miss the
			// stored cookie.
			name = DES.Encrypt(name, DESType.DESMR1);
			// Response.Cookies[name] creates the entry when absent, so an expired cookie is sent
			// even if the browser had none.
			HttpContext.Current.Response.Cookies[name].Expires = DateTime.Now.AddDays(-1);
			if (HttpContext.Current.Request.Cookies[name] != null)
				HttpContext.Current.Request.Cookies[name].Value=null;
		}

		/// <summary>
		/// 将时间格式化日期转换成星期
		/// </summary>
		/// <param name="Date"></param>
		/// <returns></returns>
		public static string ConvertDayOfWeek(DateTime Date)
		{
			return ConvertDayOfWeekToZh(Date.DayOfWeek);
		}

		/// <summary>
		/// 将时间格式字符串转换为星期
		/// </summary>
		/// <param name="Date"></param>
		/// <returns></returns>
		public static string ConvertDayOfWeek(string Date)
		{
			try
			{
				DateTime time = Convert.ToDateTime(Date);
				return ConvertDayOfWeekToZh(time.DayOfWeek);
			}
			catch
			{
				// Unparseable text returns this message instead of throwing, so a weekday name is
				// not guaranteed.
				return "输入的日期" + Date + "格式错误";
			}
		}

		/// <summary>
		/// 返回中文表示的星期几
		/// </summary>
		/// <param name="dw"></param>
		/// <returns></returns>
		public static string ConvertDayOfWeekToZh(DayOfWeek dw)
		{
			string Result = "";
			// "D" formats the numeric value, 0 for Sunday through 6 for Saturday; any other cast
			// value falls through to "".
			string datestr = dw.ToString("D");
			if (datestr == null)
			{
				return Result;
			}
			if (datestr == "0")
			{
				return "星期日";
			}
			if (datestr == "1")
			{
				return "星期一";
			}
			if (datestr == "2")
			{
				return "星期二";
			}
			if (datestr == "3")
			{
				return "星期三";
			}
			if (datestr == "4")
			{
				return "星期四";
			}
			if (datestr == "5")
			{
				return "星期五";
			}
			if (datestr == "6")
			{
				return "星期六";
			}
			else
			{
				return Result;
			}
		}

		/// <summary>
		/// 转换日期显示方式为英文还是中文
		/// </summary>
		/// <param name="Date"></param>
		/// <param name="outtype"></param> 
		public static string ConvertDayOfWeekToZh(string Date, string outtype)
		{
			try
			{
				DateTime time = Convert.ToDateTime(Date);
				// Any outtype other than "ch" returns the English member name such as "Monday".
				if (outtype == "ch") //中文
				{
					return ConvertDayOfWeekToZh(time.DayOfWeek);
				}
				else //英文
				{
					return time.DayOfWeek.ToString();
				}
			}
			catch
			{
				return "输入的日期" + Date + "格式错误";
			}
		}

		/// <summary>
		/// 将当前日期转换为中文显示的星期几
		/// </summary>
		/// <returns></returns>
		public static string ConvertDayoOfWeek()
		{
			return ConvertDayOfWeekToZh(System.DateTime.Now.DayOfWeek);
		}
		
		/// <summary>
		/// 将任意类型的对象转换为字符串
		/// </summary>
		/// <param name="objValue"></param>
		/// <returns></returns>
		public  string CStr(object objValue)
		{
			// Same null and DBNull handling as Trim, but without trimming.
			if(objValue==null || objValue==DBNull.Value)
			{
				objValue="";
			}
			return objValue.ToString();

		}

		/// <summary>
		/// 字符串加密算法
		/// </summary>
		/// <param name="cleanString">待加密字符串</param>
		/// <returns></returns>
		public string Encrypt(string cleanString)
		{
			// Hashes the UTF-16 little-endian bytes of the text, so the digest differs from MD5 of
			// its UTF-8 form; the result is 16 bytes as upper-case hex pairs joined by '-', 47
			// characters.
			Byte[] clearBytes = new UnicodeEncoding().GetBytes(cleanString);
			Byte[] hashedBytes = ((HashAlgorithm)CryptoConfig.CreateFromName("MD5")).ComputeHash(clearBytes);
			return BitConverter.ToString(hashedBytes);
		}

		/// <summary>
		/// 用反射把某个对象的值和指定的属性关联起来
		/// </summary>
		/// <param name="objDataModel"></param>
		/// <param name="strColumnName"></param>
		/// <param name="objValue"></param>
		public void FillDataToModelObj(object objDataModel, string strColumnName, object objValue)
		{
			//定义一个对象的指定属性输出类,用于存储属性
			if(objDataModel != null && strColumnName !="")
			{
				// The lookup is case-sensitive and finds only public properties; an unknown name
				// leaves the object untouched.
				PropertyInfo objPropertyInfo = objDataModel.GetType().GetProperty(strColumnName);
				if(objPropertyInfo != null)
				{
					// GetValidateData coerces the raw value by the property's TypeCode, so blank
					// or malformed numbers, booleans and dates arrive as 0, false or the fixed
					// fallback date.
					objPropertyInfo.SetValue(objDataModel, GetValidateData(Type.GetTypeCode(objPropertyInfo.PropertyType), objValue), null);
				}
			}
		}
		
		/// <summary>
		/// 把对象格式化为日期格式
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string  Formatdatetime(string s)
		{
			if (s!="")
			{
				// Empty text gives the literal "NULL"; other text goes through DateTime.Parse
				// under the current culture and throws if it cannot be read.
				return DateTime.Parse(s).ToString("yyyy-MM-dd");
			}
			else{return "NULL";}
		}

		/// <summary>
		/// 指定格式式化日期格式 
		/// </summary>
		/// <param name="s">字符串</param>
		/// <param name="timeform">要转换的格式</param>
		/// <returns></returns>
		public static string Formatdatetime(string s,string timeform)
		{
			if (s!="")
			{
				return DateTime.Parse(s).ToString(timeform);
			}
			else{return "NULL";}
		}


		/// <summary>
		/// 替换字符串
		/// </summary>
		/// <param name="oldstr"></param>
		/// <param name="newstr"></param>
		/// <param name="strinfo"></param>
		/// <returns></returns>
		public static string Formatoldstrtonewstr(string oldstr,string newstr,string strinfo)
		{
			try
			{
				// Replace does not throw when oldstr is absent, so then strinfo returns unchanged;
				// the catch runs only on an exception, such as a null or empty oldstr or a null
				// strinfo.
				strinfo=strinfo.Replace(oldstr,newstr);
				
			}
			catch 
			{
				strinfo="在字符串"+strinfo+"中没有找到要替换的"+oldstr;
			}
			return strinfo;
		}

		/// <summary>
		/// 格式化字符串
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string FormatString(string str)
		{
			// '&' is not escaped here, so existing entities pass through; each single space
			// becomes two &nbsp; entities.
			str=str.Replace(" ","&nbsp;&nbsp;");
			str=str.Replace("<","&lt;");
			str=str.Replace(">","&gt;");
			str=str.Replace("\n","<br>");			
			return str;
		}

		/// <summary>
		/// 格式化字符串 长度超过显示如下面的形式 （123456.....）
		/// </summary>
		/// <param name="str"></param>
		/// <param name="len"></param>
		/// <returns></returns>
		public static string FormatString(string str,int len)
		{
			if(str.Length>len)
			{
				// The "..." comes after the cut, so the result is up to len+3 long; for example
				// ("123456", 3) gives "123...".
				str=str.Substring(0,len)+"...";
			}
			return str;
		}

		/// <summary>
		/// 去除首尾空格及单引号、冒号、双引号
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string Get_SafeStr(string str)
		{
			// Only single quotes, colons and double quotes are stripped after trimming, so a'b:c
			// with surrounding spaces gives abc.
			return str.Trim().Replace("'","").Replace(":", "").Replace("\"","");
		}

		/// <summary>
		/// 获取指定name的cookie
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static string GetCookie(string name)
		{
			string cookie=null;
			try
			{
				// Looks the cookie up under the DESMR1-encrypted name and decrypts its value with
				// DESMR3, mirroring SetCookie; a missing cookie or a failed decryption returns
				// null.
				name = DES.Encrypt(name, DESType.DESMR1);
				cookie = HttpContext.Current.Request.Cookies[name].Value;
				cookie = DES.Decrypt(cookie, DESType.DESMR3);
				return cookie;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// 获取当前时间的字符串表现形式
		/// </summary>
		/// <returns></returns>
		public static string GetNowTimestoString()
		{
			// Parts are not zero-padded, so a time of 9:05:03 contributes "-9-5-3".
			return DateTime.Now.Year.ToString()+"-"+
				DateTime.Now.Month.ToString()+"-"+
				DateTime.Now.Day.ToString()+"-"+
				DateTime.Now.Hour.ToString()+"-"+
				DateTime.Now.Minute.ToString()+"-"+
				DateTime.Now.Second.ToString();
		}

		/// <summary>
		/// 根据数据类型对值进行 静态处理
		/// </summary>
		/// <param name="ptTypeCode"></param>
		/// <param name="objValue"></param>
		/// <returns></returns>
		public  object GetValidateData(TypeCode ptTypeCode, object objValue)
		{
			// The value first becomes trimmed text, with null and DBNull giving "", so every
			// conversion below starts from a string.
			string str_value = Trim(objValue);
			switch(ptTypeCode)
			{
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
					// Blank or unconvertible text gives 0 of the target type, including overflow;
					// for example "300" for Byte and "12.5" for Int32 both return 0.
					if(str_value.Trim()=="")
					{
						return Convert.ChangeType(0 , ptTypeCode);
					}
					else
					{						
						try
						{
							return Convert.ChangeType(str_value , ptTypeCode);
						}
						catch
						{
							return Convert.ChangeType(0 , ptTypeCode);
						}
					}
				case TypeCode.Boolean:
					if(str_value.Trim()=="")
					{
						return false;
					}
					try
					{
						// Only "true" or "false", in any case, convert; anything else such as "1"
						// ends in the catch and gives false.
						return Convert.ChangeType( str_value , ptTypeCode );	
					}
					catch
					{
						return false;						
					}
				case TypeCode.DateTime:
					// Blank or unparseable text yields the fixed new DateTime(1900,1,1) value
					// rather than throwing.
					if(str_value.Trim()=="")
					{
						return new DateTime(1900,1,1);
					}
					try
					{
						return DateTime.Parse(str_value);
					}
					catch
					{
						return new DateTime(1900,1,1);
					}
				default:
					// Other kinds convert directly with no fallback: String returns the trimmed
					// text, Char needs exactly one character, Object returns the text itself, and
					// failures throw.
					return Convert.ChangeType( str_value , ptTypeCode );
			}

		}

		/// <summary>
		/// 获取XML特定标记的节点列表的节点数组 
		/// </summary>
		/// <param name="strXMLPath"></param>
		/// <param name="strTagName"></param>
		/// <returns></returns>
		public XmlNodeList GetXMLNodes(string strXMLPath, string strTagName)
		{
			XmlTextReader objXMLTReader = null;
			try
			{
				XmlDocument xmlDoc = new XmlDocument();
				// Both resolvers are null, so external resources the file references are not
				// fetched.
				xmlDoc.XmlResolver = null;
				
				objXMLTReader = new XmlTextReader(strXMLPath);
				objXMLTReader.XmlResolver = null;
				xmlDoc.Load(objXMLTReader);

				// The list survives the reader closing in finally because the document is already
				// loaded into memory.
				return xmlDoc.GetElementsByTagName(strTagName);
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				if(objXMLTReader != null)
				{
					objXMLTReader.Close();
				}
			}
		}

		/// <summary>
		/// 添加HTML
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string inHTML(string str)
		{
			// Empty input comes back unchanged; null throws on Length.
			if (str.Length <= 0)
				return str;
  
			// '&' is replaced first so the '&' in entities added later is not escaped again; for
			// example a<b&c becomes a&lt;b&amp;c.
			return str.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").
				Replace("\"", "&quot;").Replace("\n", "<br>");
		}

		/// <summary>
		/// 判断字符串是否为空的方法
		/// </summary>
		/// <param name="inputString"></param>
		/// <returns></returns>
		public  bool IsNullOrEmpty(string inputString)
		{
			// Whitespace-only text also counts as empty.
			return inputString== null || inputString.Trim()== string.Empty;   
		}

		/// <summary>
		/// 金额大小写转换
		/// </summary>
		/// <param name="LowMoney"></param>
		/// <returns></returns>
		public static string MoneyLowToUp(decimal LowMoney) 
		{
			// MyNumber holds the digits 0 to 9; MyUnit2 holds the unit for each integer position
			// counted from the right, from index 0 (元) up to 12. MyUnit1 holds the group marks for
			// positions 4, 8 and 12, and MyUnit3 the two fractional units.
			System.Collections.ArrayList MyNumber=new System.Collections.ArrayList();
			System.Collections.ArrayList MyUnit1=new System.Collections.ArrayList();
			System.Collections.ArrayList MyUnit2=new System.Collections.ArrayList();
			System.Collections.ArrayList MyUnit3=new System.Collections.ArrayList();
			
			MyNumber.Add("零");
			MyNumber.Add("壹");
			MyNumber.Add("贰");
			MyNumber.Add("叁");
			MyNumber.Add("肆");
			MyNumber.Add("伍");
			MyNumber.Add("陆");
			MyNumber.Add("柒");
			MyNumber.Add("捌");
			MyNumber.Add("玖");
			MyUnit1.Add("万");
			MyUnit1.Add("亿");
			MyUnit1.Add("万亿");
			MyUnit2.Add("元");
			MyUnit2.Add("拾");
			MyUnit2.Add("佰");
			MyUnit2.Add("千");
			MyUnit2.Add("万");
			MyUnit2.Add("拾");
			MyUnit2.Add("佰");
			MyUnit2.Add("千");
			MyUnit2.Add("亿");
			MyUnit2.Add("拾");
			MyUnit2.Add("佰");
			MyUnit2.Add("千");
			MyUnit2.Add("万");
			MyUnit3.Add("角");
			MyUnit3.Add("分");

			// Splits at '.'; for example 1005.5 gives integer part "1005" and fraction "5".
			string str=LowMoney.ToString();
			string rstr="";
			string mystr=""; 
			string mystrdecimal="";		
			try 
			{
				if (str.IndexOf(".")>-1)
				{
					mystr=str.Substring(0,str.IndexOf("."));
					mystrdecimal=str.Substring(str.IndexOf(".")+1,str.Length-str.IndexOf(".")-1);
				}
				else
				{
					mystr=str;
					mystrdecimal="";
				}
				// i is the position from the right, so the digit read is mystr[Length-1-i] with
				// unit MyUnit2[i], and zero digits get no unit. More than 13 integer digits run
				// past MyUnit2, and a minus sign fails int.Parse; both end in the catch, which
				// returns "".
				for (int i=mystr.Length-1;i>=0;i--)
				{
					int intMyNumber=int.Parse(mystr.Substring(mystr.Length-i-1,1));
					if (intMyNumber==0) 
					{
						rstr+=MyNumber[intMyNumber].ToString();
					}
					else
					{
						rstr+=MyNumber[intMyNumber].ToString()+MyUnit2[i].ToString();
					}
					// Adds the group mark at positions 4, 8 and 12 unless the digit's own unit
					// already ends in it or the last four digits read are all zero; for example
					// 100000 gets 万 after its zero at position 4.
					if (i%4==0 && i!=0 && rstr.Substring(rstr.Length-1,1)!=MyUnit1[i/4-1].ToString() && !mystr.Substring(0,mystr.Length-i).EndsWith("0000"))
					{
						rstr+=MyUnit1[i/4-1].ToString();
					}
					// Removes a 零 standing second from the end, which folds runs of zeros into one
					// and drops a zero before a unit; for example 1005 passes through 壹千零零 and
					// becomes 壹千零.
					while (rstr.Length>1 && rstr.Substring(rstr.Length-2,1)==MyNumber[0].ToString())
					{
						rstr=rstr.Substring(0,rstr.Length-2)+rstr.Substring(rstr.Length-1,1);
					}   
				}
				// A trailing 零 becomes 元, so 100 ends as 壹佰元 and 0 as 零元.
				if (rstr.Substring(rstr.Length-1,1)==MyNumber[0].ToString())
				{
					rstr=(rstr.Length>1?rstr.Substring(0,rstr.Length-1):rstr)+MyUnit2[0].ToString();
				}
				for (int i=0;i<mystrdecimal.Length;i++)
				{
					// Only the first two fraction digits (角, then 分) are used; later digits are
					// truncated, not rounded.
					if (i>1)
					{
						break;
					}
					int intMyNumber=int.Parse(mystrdecimal.Substring(i,1));
					if (intMyNumber==0) 
					{
						rstr+=MyNumber[intMyNumber].ToString();
					}
					else
					{
						rstr+=MyNumber[intMyNumber].ToString()+MyUnit3[i].ToString();
					}
				}
				// Drops the zeros a fraction such as .00 leaves, so 100.00 still gives 壹佰元整;
				// 1005.5 traces to 壹千零伍元伍角整.
				while (rstr.Substring(rstr.Length-1,1)==MyNumber[0].ToString())
				{
					rstr=rstr.Substring(0,rstr.Length-1);
				}
				return rstr+"整";
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// 替换HTML
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		public static string outHTML(string str)
		{
			if (str.Length <= 0)
				return str;
			// Same replacements as inHTML, in the same order.
			return str.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").
				Replace("\"", "&quot;").Replace("\n", "<br>");
		}

		/// <summary>
		/// 在Http中设置Cookie
		/// </summary>
		/// <param name="name"></param>
		/// <param name="values"></param>
		public static void SetCookie(string name,string values)
		{
			// Name and value use different DESType choices that GetCookie and ClearCookie(name)
			// must repeat; no expiry is set, so the cookie lasts for the browser session.
			name = DES.Encrypt(name, DESType.DESMR1);
			values = DES.Encrypt(values, DESType.DESMR3);
			HttpContext.Current.Response.Cookies[name].Value = values;
		}


		/// <summary>
		/// 显示打印设置/预览
		/// </summary>
		/// <param name="ReportURL"></param>
		public void ShowPrintPreview(string ReportURL)
		{
			// 在新窗口打开报表，载入后弹出浏览器的打印设置/预览
			HttpContext.Current.Response.Write("<script language=JavaScript>var printwin=window.open('"+HttpUtility.JavaScriptStringEncode(ReportURL)+"','_blank');printwin.onload=function(){printwin.print();};</script>");
		}

		/// <summary>
		/// 对象转化为字符类型,并去除前后空格
		/// </summary>
		/// <param name="objValue"></param>
		/// <returns></returns>
		public string Trim(object objValue)
		{
			// Null and DBNull.Value both become "", so a database null and a missing value trim to
			// the same empty text.
			if(objValue==null || objValue==DBNull.Value)
			{
				objValue="";
			}
			return objValue.ToString().Trim();
		}

		/// <summary>
		/// 根据要查找的字符串及查找类型(for, replace, split)。用于查找一个字符串在另外一个字符串里面的个数。
		/// </summary>
		/// <param name="sourceString"></param>
		/// <param name="appointString"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static int GetCountByAppointString(string sourceString, string appointString, string type)
		{
			//check string is null
			if( sourceString == null || appointString == null ) return -3; 

			int number=0;
			int appointStringLength=appointString.Length;
			int sourceStringLength=sourceString.Length;

			//source shorter than the substring, or either of them empty
			if(sourceStringLength < appointStringLength) return -1;
			// The length check comes first, so an empty source with a non-empty substring gives
			// -1, and -2 is left for an empty substring.
			if(sourceStringLength == 0 || appointStringLength == 0) return -2;

			// "for" counts overlapping matches, while "replace" and "split" count non-overlapping
			// ones, so "aaa" with "aa" gives 2, 1 and 1; any other type returns 0.
			if( type == "for" )
			{
				//逐个位置比较子串
				for ( int i = 0 ; i <= sourceString.Length - appointStringLength ; i++ )
				{
					//if subString == appointString
					if ( sourceString.Substring(i, appointStringLength) == appointString )
					{
						number++;
					}
				}
			}
			else if ( type == "replace" )
			{
				//remove every occurrence with string.Replace()
				sourceString = sourceString.Replace(appointString, string.Empty);
				//the length removed, divided by the substring's length
				number = ( sourceStringLength - sourceString.Length ) / appointStringLength ;
			}
			else if ( type == "split" )
			{
				//split on the substring: one more piece than occurrences
				number = sourceString.Split( new string [] {appointString}, StringSplitOptions.None ).Length - 1;
			}
			return number;
		}

	}
}
