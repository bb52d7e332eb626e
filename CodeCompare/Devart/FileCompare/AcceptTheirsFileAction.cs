/*
 * Accept action tied to their file; behaviour comes from AcceptFileAction.
 */
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	public sealed class AcceptTheirsAction : AcceptFileAction
	{
		public AcceptTheirsAction(FileCompareControl compareControl)
			: base(compareControl, ComparedItemType.TheirFile)
		{ }
	}//class AcceptTheirsFileAction
}
