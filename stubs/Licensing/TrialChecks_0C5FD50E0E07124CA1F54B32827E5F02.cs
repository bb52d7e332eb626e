// Stand-in for one of the trial-period checks of the maker's licensing layer (not available here);
// it starts the one check in TrialCheck.
static class TrialChecks_0C5FD50E0E07124CA1F54B32827E5F02
{
	public static void StartTrialCheckThread()
	{
		TrialCheck.Start();
	}
}
