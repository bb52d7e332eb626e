// Stand-in for the trial-period check of the maker's licensing layer (not available here). It keeps
// the check in force through the product's own licence check: the first time a guarded feature runs
// in this process, LicenseChecker.CheckLicenseUpdate asks for a licence as the product does when the
// trial has run out or no licence is installed.
using Devart.CodeCompare;
using Devart.Shell.Compare;

static class TrialChecks_0C5FD50E0E07124CA1F54B32827E5F02
{
	private static bool started;

	public static void StartTrialCheckThread()
	{
		if (started)
			return;
		started = true;
		ILicenseChecker checker = GlobalServices.ServiceProvider == null ? null : GlobalServices.ServiceProvider.GetService<ILicenseChecker>();
		if (checker != null)
			checker.CheckLicenseUpdate();
	}
}
