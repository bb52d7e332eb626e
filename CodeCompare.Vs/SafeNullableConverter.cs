using System;

/// <summary>
///   Converts nullable value to base value.
/// </summary>
internal sealed class SafeNullableConverter<T>: System.ComponentModel.NullableConverter where T:struct 
{
  /// <summary>
  ///   Creates a new instance of the 
  ///   <see cref="System.ComponentModel.NullableConverter"/> class.
  /// </summary>
  public SafeNullableConverter():base(typeof(T?))
  {}

  /// <summary>
  ///   Converts the given object to the type of this converter, 
  ///   using the specified context and culture information.
  /// </summary>
  /// <param name="context">
  ///   An <see cref="System.ComponentModel.ITypeDescriptorContext" /> 
  ///   that provides a format context. You can use this object to get additional 
  ///   information about the environment this converter resides in.
  /// </param>
  /// <param name="culture">
  ///   The <see cref="System.Globalization.CultureInfo" /> to use as the current culture.
  /// </param>
  /// <param name="value">The <see cref="System.Object" /> to convert.</param>
  /// <returns>
  ///   An <see cref="System.Object" /> that represents the converted value.
  /// </returns>
  /// <remarks>
  ///   Returns null for incorrect conversions.
  /// </remarks>
  public override object ConvertFrom(
    System.ComponentModel.ITypeDescriptorContext context, 
    System.Globalization.CultureInfo culture, 
    object value)
  {
    // Any exception from the base conversion, such as text that does not parse as T, yields null.
    // A failed conversion therefore looks the same as an empty value.
    try
    {
      return base.ConvertFrom(context, culture, value);
    }
    catch
    {
      return null;
    }
  }
}
