/*
 * Holds the file comparison settings: two flags of its own, plus two inherited text comparison
 * settings whose values depend on a license check made each time they are read. Each flag setter
 * raises OnOptionChanged only when the value really changes. AssignInternal copies the base
 * settings and then these flags from another options object.
 */
namespace Devart.FileCompare
{
	public class FileCompareOptions :
		Devart.Shell.TextCompare.TextCompareOptions,
		Devart.CodeCompare.IFileCompareOptions
	{
		public FileCompareOptions()
		{
			// The license checker is resolved once, when the object is created, and every later
			// check of SymbolComparison and UseOutlining goes through it.
			_licenseChecker = Devart.CodeCompare.GlobalServices.ServiceProvider.Resolve<Devart.Shell.Compare.ILicenseChecker>();
		}
		
		#region Public properties

		public bool EnableStructureComparison
		{
			get { return _enableStructureComparison; }
			set
			{
				if (_enableStructureComparison != value)
				{
					_enableStructureComparison = value;
					OnOptionChanged();
				}
			}
		}

		public bool PreventShowResultChoiceDialog
		{
			get { return _preventShowResultChoiceDialog; }
			set
			{
				if (_preventShowResultChoiceDialog != value)
				{
					_preventShowResultChoiceDialog = value;
					OnOptionChanged();
				}
			}
		}

		public override Devart.Shell.SymbolComparisonType SymbolComparison
		{
			get
			{
				// If the SymbolComparison feature is not licensed, the stored base value is
				// ignored and plain case-sensitive comparison is reported.
				if (_licenseChecker.CheckLicense(Devart.Shell.Compare.ProFeature.SymbolComparison))
					return base.SymbolComparison;

				return Devart.Shell.SymbolComparisonType.CaseSensitive;
			}
		}

		public override bool UseOutlining
		{
			get
			{
				// Outlining is gated on the same SymbolComparison feature check, so an unlicensed
				// copy reads false whatever the base value is.
				return _licenseChecker.CheckLicense(Devart.Shell.Compare.ProFeature.SymbolComparison)
					&& base.UseOutlining;
			}
		}

		#endregion // Public properties

		protected override void AssignInternal(Devart.Shell.Compare.CompareOptionsBase other)
		{
			base.AssignInternal(other);

			// The two flags are copied only when the source is also a FileCompareOptions. They go
			// through the setters, so a copy that changes a flag also raises OnOptionChanged.
			var opts = other as FileCompareOptions;
			if (opts != null)
			{
				EnableStructureComparison = opts.EnableStructureComparison;
				PreventShowResultChoiceDialog = opts.PreventShowResultChoiceDialog;
			}
		}

		#region Private fields

		bool _enableStructureComparison, _preventShowResultChoiceDialog;
		Devart.Shell.Compare.ILicenseChecker _licenseChecker;

		#endregion // Private fields
	}
}
