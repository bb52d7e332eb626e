/*
 * Puts a license check in front of smart collapsing: Execute returns false without collapsing when
 * SmartCollapsing is unlicensed, and otherwise runs the base action.
 */
using Devart.CodeCompare;
using Devart.Common.IoC;
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	public class ToggleUnchangedRegionsAction : SmartCollapseAction
	{
		public ToggleUnchangedRegionsAction(TextCompareControl compareControl) : base(compareControl)
		{
		}
		
		public override bool Execute(params object[] args)
		{
			if (!GlobalServices.ServiceProvider.Resolve<ILicenseChecker>().CheckLicense(ProFeature.SmartCollapsing))
			{
				return false;
			}

			return base.Execute(args);
		}
	}
}
