// Stand-in for the trial-period check of the maker's licensing layer (not available here). The
// features it guards are gated by LicenseChecker where they are used, so there is no check thread
// to start.
static class TrialChecks_35C18E6DAE3E2C42A4377510C0FA6CEC
{
	public static void StartTrialCheckThread()
	{
	}
}
