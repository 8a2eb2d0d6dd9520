/*
 * Holds one fixed display text for an enum member; EnumEx reads it through Value.
 */
using System;

namespace RALROREL.Common.Utilities
{
	/// <summary>
	/// 枚举的描述特性
	/// </summary>
	public class EnumTextAttribute:Attribute
	{
		private string _value;

		public EnumTextAttribute(string value)
		{
			this._value=value;
		}
		public string Value
		{
			get { return _value; }
		}
	}
}
