// Part of the stand-in for the maker's licensing layer (not available here): the trial-period check
// that its TrialChecks_* classes start. It keeps the check in force through the product's own licence
// check: the first time a guarded feature runs in this process, LicenseChecker.CheckLicenseUpdate asks
// for a licence as the product does when the trial has run out or no licence is installed.
using Devart.CodeCompare;
using Devart.Shell.Compare;

static class TrialCheck
{
	private static bool started;

	public static void Start()
	{
		if (started)
			return;
		ILicenseChecker checker = GlobalServices.ServiceProvider == null ? null : GlobalServices.ServiceProvider.GetService<ILicenseChecker>();
		// Before a checker is registered (the VS package starts its check first), the next start runs it.
		if (checker == null)
			return;
		started = true;
		checker.CheckLicenseUpdate();
	}
}
