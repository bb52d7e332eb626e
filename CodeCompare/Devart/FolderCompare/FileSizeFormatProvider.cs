/*
 * Formats numbers as human-readable file sizes when the format string starts with "FS", for
 * example String.Format(new FileSizeFormatProvider(), "{0:FS}", 3000) giving "3 KByte". GetFormat
 * hands back this object as the ICustomFormatter, so the runtime then calls Format for each
 * argument. Any other format, string arguments and values that fail to convert to decimal go to
 * DefaultFormat instead.
 */
using System;

namespace Devart.FolderCompare
{
    public sealed class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
    {
        public FileSizeFormatProvider()
        {
        }

        private static readonly decimal kb = 1024;
        private static readonly decimal mb = 1024 * 1024;
        private static readonly decimal gb = 1024 * 1024 * 1024;
        /// <summary>
        /// Casting to ulong first keeps 1024 to the fourth power out of int arithmetic, where the
        /// constant would not fit.
        /// </summary>
        private static readonly decimal tb = (decimal)((ulong)1024 * 1024 * 1024 * 1024);

        object IFormatProvider.GetFormat(Type formatType)
        {
            // Returning null for other requests lets the runtime fall back to its own formatting.
            if (formatType == typeof(ICustomFormatter))
                return this;
            return null;
        }

        string ICustomFormatter.Format(String format, Object arg, IFormatProvider formatProvider)
        {
            // Only the "FS" prefix is checked, so "FS2" formats the same as "FS".
            if (format == null || !format.StartsWith("FS"))
                return DefaultFormat(format, arg, formatProvider);

            // Strings are excluded so numeric text is not converted and rescaled.
            if (arg is string)
                return DefaultFormat(format, arg, formatProvider);

            decimal size;

            try
            {
                size = Convert.ToDecimal(arg);
            }
            catch (InvalidCastException)
            {
                return DefaultFormat(format, arg, formatProvider);
            }

            string suffix = string.Empty;
            string floatFormat = "f0";
            // The comparisons are strict, so 1024 stays "1024 Byte", while 3000 gives 3000 / 1024
            // = 2.93, which prints as "3 KByte".
            if (size > tb)
            {
                size = size / tb;
                suffix = " TByte";
            }
            else if (size > gb)
            {
                size = size / gb;
                suffix = " GByte";
            }
            else if (size > mb)
            {
                size = size / mb;
                suffix = " MByte";
            }
            else if (size > kb)
            {
                size = size / kb;
                suffix = " KByte";
            }
            else
            {
                suffix = " Byte";
                floatFormat = "f0";
            }

            // Every unit uses "f0", so sizes print as whole numbers in the current culture.
            return String.Format("{0:" + floatFormat + "}{1}", size, suffix);
        }

        private static string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
        {
            IFormattable formattable = arg as IFormattable;
            if (formattable != null)
                return formattable.ToString(format, formatProvider);
            // A null argument with no IFormattable yields an empty string rather than an
            // exception.
            if (arg == null)
                return string.Empty;
            return arg.ToString();
        }

    }
}
