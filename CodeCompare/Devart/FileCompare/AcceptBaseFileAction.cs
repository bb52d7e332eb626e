/*
 * Accept action tied to the base file; all behaviour comes from AcceptFileAction.
 */
using Devart.Common.IoC;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	public sealed class AcceptBaseAction : AcceptFileAction
	{
		public AcceptBaseAction(FileCompareControl compareControl)
			: base(compareControl, ComparedItemType.BaseFile)
		{ }
	}//class AcceptBaseFileAction
}
