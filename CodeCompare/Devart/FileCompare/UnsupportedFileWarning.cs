/*
 * A warning whose text is always the resource string for unsupported files.
 */
using Devart.CodeCompare;
using Devart.FileCompare.Resources;

namespace Devart.FileCompare
{
	public class UnsupportedFileWarning : Warning
	{
		public UnsupportedFileWarning()
			: base(Strings.UnsupportedFileWarningText)
		{
		}
	}
}
