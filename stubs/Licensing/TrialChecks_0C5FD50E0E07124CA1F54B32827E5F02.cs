// Stand-in for the trial-period check of the maker's licensing layer (not available here). The
// features it guards are gated by LicenseChecker where they are used, so there is no check thread
// to start.
static class TrialChecks_0C5FD50E0E07124CA1F54B32827E5F02
{
	public static void StartTrialCheckThread()
	{
	}
}
