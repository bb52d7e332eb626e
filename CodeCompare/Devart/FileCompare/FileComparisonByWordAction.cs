/*
 * Toolbar action that switches to word comparison, in which case is kept and punctuation is
 * ignored. It shows as latched while that mode is active and returns false without a
 * WordComparison license.
 */
using Devart.Shell.Compare;
using Devart.Shell.TextCompare;

namespace Devart.FileCompare
{
	public class FileComparisonByWordAction : SymbolComparisonAction
	{
		public FileComparisonByWordAction(TextCompareControl compareControl)
			: base(compareControl, Devart.Shell.SymbolComparisonType.CaseSensitiveAndPunctuationIgnored)
		{
		}

		protected override bool IsLatched
		{
			get { return base.CompereControl.SymbolComparison == Devart.Shell.SymbolComparisonType.CaseSensitiveAndPunctuationIgnored; }
		}

		public override bool Execute(params object[] args)
		{
			// The license is checked on every run, so a licence change takes effect without
			// recreating the action.
			if (!Devart.CodeCompare.GlobalServices.ServiceProvider.Resolve<ILicenseChecker>().CheckLicense(ProFeature.WordComparison))
				return false;

			return base.Execute(args);
		}
	}
}
