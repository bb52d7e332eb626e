// Stand-in for one of the trial-period checks of the maker's licensing layer (not available here);
// it starts the one check in TrialCheck.
static class TrialChecks_E3A309F4393CD847B345BE3BA0450A7F
{
	public static void StartTrialCheckThread()
	{
		TrialCheck.Start();
	}
}
