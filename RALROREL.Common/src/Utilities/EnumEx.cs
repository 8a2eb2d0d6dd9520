/*
 * Maps enum members to and from the text in their EnumText attributes, using reflection over the
 * enum's public fields. One shared Instance is exposed, and the private constructor stops other
 * instances being made. GetEnumList builds value and text pairs for a whole enum. GetEnumText goes
 * from one value to its label, and Parse goes from a label back to a member.
 */
using System;
using System.Collections;

namespace RALROREL.Common.Utilities
{
	/// <summary>
	/// 枚举....扩展类
	/// </summary>
	public sealed class EnumEx
	{
		/// <summary>
		/// 单态类实例化
		/// </summary>
		public static readonly EnumEx Instance=new EnumEx();
		
		private EnumEx()
		{
		}

		/// <summary>
		/// 获得枚举 对应数据字典
		/// </summary>
		/// <returns></returns>
		public IList GetEnumList(Type enumType)
		{
			// Each pair's key is converted to the underlying integral type, so for AppType.Web the
			// key is the int 1 rather than the enum value; members without EnumText are left out,
			// so Softwares yields an empty list.
			Type type = Enum.GetUnderlyingType(enumType); //获得枚举返回类型

			ArrayList itemList=new ArrayList();
			foreach(System.Reflection.FieldInfo fieldInfo in enumType.GetFields())
			{
				EnumTextAttribute[] enumAttrs=fieldInfo.GetCustomAttributes(typeof(EnumTextAttribute),false) as EnumTextAttribute[];
				if(enumAttrs.Length>0)
				{				
					itemList.Add(new DictionaryEntry( Convert.ChangeType(Enum.Parse(enumType,fieldInfo.Name),type),enumAttrs[0].Value));
				}
			}

			return itemList;
		}

		/// <summary>
		/// 获得值为指定枚举的 特性描述
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public string GetEnumText(Enum value)
		{
			string strText=null;
			// A value with no named member, such as (AppType)7, formats as its number, finds no
			// field and returns null.
			System.Reflection.FieldInfo field=value.GetType().GetField(value.ToString());
			if(field==null)
			{
				return strText;
			}
			EnumTextAttribute[] enumAttrs=field.GetCustomAttributes(typeof(EnumTextAttribute),false) as EnumTextAttribute[];
			if(enumAttrs.Length>0)
			{
				strText=enumAttrs[0].Value;
			}

			return strText;
		}

		/// <summary>
		/// 将描述转换为枚举 
		/// </summary>
		/// <param name="type"></param>
		/// <param name="stringValue"></param>
		/// <returns></returns>
		public object Parse(Type type, string stringValue)
		{
			return this.Parse(type, stringValue, false);
		}

		/// <summary>
		/// 将描述转换为枚举 
		/// </summary>
		/// <param name="type">枚举类型</param>
		/// <param name="stringValue">描述值</param>
		/// <param name="ignoreCase">是否忽略描述大小写</param>
		/// <exception cref="System.ArgumentException">type不是枚举类型</exception>
		/// <returns></returns>
		public object Parse(Type type , string stringValue , bool ignoreCase)
		{
			string strText=null;
			// Only a type that is not an enum throws here; a label that matches nothing returns
			// null instead.
			if(!type.IsEnum)
			{
				throw new System.ArgumentException(string.Format(
					"提供的类型必须为枚举类型.  实际类型为 {0}" , 
					type.ToString()));
			}
			// Fields are tried in declaration order and the first matching label wins, so a label
			// shared by two members resolves to the earlier one.
			foreach (System.Reflection.FieldInfo fieldInfo in type.GetFields())
			{
				EnumTextAttribute[] enumAttrs=fieldInfo.GetCustomAttributes(typeof(EnumTextAttribute),false) as EnumTextAttribute[];
				if(enumAttrs.Length>0)
				{
					strText = enumAttrs[0].Value;
				}
				
				if (string.Compare(strText, stringValue, ignoreCase) == 0)
				{
					return Enum.Parse(type, fieldInfo.Name);
				}
			}
			return null;
		}

	}
}
