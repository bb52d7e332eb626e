// Stand-in for one of the trial-period checks of the maker's licensing layer (not available here);
// it starts the one check in TrialCheck.
static class TrialChecks_35C18E6DAE3E2C42A4377510C0FA6CEC
{
	public static void StartTrialCheckThread()
	{
		TrialCheck.Start();
	}
}
