// Stand-in for the trial-period check of the maker's licensing layer (not available here). The
// features it guards are gated by LicenseChecker where they are used, so there is no check thread
// to start.
static class TrialChecks_E3A309F4393CD847B345BE3BA0450A7F
{
	public static void StartTrialCheckThread()
	{
	}
}
