/*
 * Warning shown when a compared file's path no longer exists; it always reports itself as
 * critical.
 */
using Devart.CodeCompare;
namespace Devart.FileCompare
{
	public class FileNotFoundWarning : Devart.CodeCompare.Warning
	{
		public FileNotFoundWarning() : base(Resources.Strings.FileNotFoundWarningText) { }

		public override bool IsCritical
		{
			get { return true; }
		}
	}
}
