/*
 * Converts values to enum members; on failure it picks a member by a single lowercase letter, or
 * else the first member.
 */
using System;
using System.ComponentModel;
using System.Globalization;

internal sealed class SafeEnumConverter : EnumConverter
{
	public SafeEnumConverter(Type type) : base(type)
	{
	}
	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
		Array values;
		string text;
		int index;
		try
		{
			return base.ConvertFrom(context, culture, value);
		}
		catch (Exception ex)
		{
			values = Enum.GetValues(this.EnumType);
			if (values == null || values.Length == 0)
			{
				throw ex;
			}
			text = value as string;
			if (text != null && text.Length == 1 && (text[0] >= 'a' && text[0] <= 'z'))
			{
				// Trying to search enum value by index obtained by char code
				index = text[0] - 'a';
				// For example, "c" gives index 2, the third declared value; letters past the end
				// return the first value.
				if (index < values.Length)
				{
					return values.GetValue(index);
				}
			}
			return values.GetValue(0);
		}
	}
}
