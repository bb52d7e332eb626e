/*
 * Accept action tied to the user's own file; behaviour lives in AcceptFileAction.
 */
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	public sealed class AcceptMineAction : AcceptFileAction
	{
		public AcceptMineAction(FileCompareControl compareControl)
			: base(compareControl, ComparedItemType.MyFile)
		{ }
	}//class AcceptMineFileAction
}
