using System;
using System.Windows.Forms;
using Devart.CodeCompare.Vs;
using Devart.Common;
using Microsoft.VisualStudio.TextManager.Interop;
using System.ComponentModel;

/// <summary>
/// Implements <see cref="Int64Converter"/> without exception in case of wrong input format.
/// </summary>
/// <remarks>
/// Int64Converter performs auto conversion in <see cref="PropertyGrid"/> and throw 
/// <see cref="FormatException"/> during editing. This class is designed to correct this 
/// behavior in <see cref="PropertyGrid"/> without using  try/catch statement and 
/// to let <see cref="PropertyGrid"/> finish editing. This class redefines the 
/// method <see cref="Int64Converter.ConvertFrom(ITypeDescriptorContext, System.Globalization.CultureInfo, Object)"/>
/// and returns it by default if an exception is caught.
/// </remarks>
internal sealed class SafeInt64Converter : Int64Converter
{
	#region Overridden methods

	/// <summary>
	/// Converting process without exceptions.
	/// </summary>
	/// <param name="context"></param>
	/// <param name="culture"></param>
	/// <param name="value"></param>
	/// <returns></returns>
	public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
	{
		// Any exception from base parsing is caught, not only FormatException.
		try
		{
			return base.ConvertFrom(context, culture, value);
		}
		catch (Exception)
		{
			// Invalid text becomes 0, boxed as Int64 so the grid receives a long; a bare literal 0
			// would box as Int32.
			return (Int64)0;
		}
	}

	#endregion
}
