/*
 * Toolbar action that switches comparison to whole lines (SymbolComparisonType.None). It shows as
 * latched while that mode is active and does nothing without a LineComparison license.
 */
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	public class FileComparisonByLineAction : SymbolComparisonAction
	{
		public FileComparisonByLineAction(TextCompareControl compareControl)
			: base(compareControl, Devart.Shell.SymbolComparisonType.None)
		{
		}

		protected override bool IsLatched
		{
			get { return base.CompereControl.SymbolComparison == Devart.Shell.SymbolComparisonType.None; }
		}

		public override bool Execute(params object[] args)
		{
			// When the feature is unlicensed, Execute returns false and the comparison mode stays
			// as it was.
			if (!Devart.CodeCompare.GlobalServices.ServiceProvider.Resolve<ILicenseChecker>().CheckLicense(ProFeature.LineComparison))
				return false;

			return base.Execute(args);
		}
	}
}
