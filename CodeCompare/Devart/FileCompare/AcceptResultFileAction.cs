/*
 * Accept action tied to the result file; behaviour comes from AcceptFileAction.
 */
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	public sealed class AcceptResultAction : AcceptFileAction
	{
		public AcceptResultAction(FileCompareControl compareControl)
			: base(compareControl, ComparedItemType.ResultFile)
		{ }
	}//class AcceptResultFileAction
}
