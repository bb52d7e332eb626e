// Stand-in for one of the trial-period checks of the maker's licensing layer (not available here);
// it starts the one check in TrialCheck. Public: the Visual Studio package calls it.
public static class TrialChecks_8796EF53C0F3AD4E93BA1CD2411A5AFA
{
	public static void Check()
	{
		TrialCheck.Start();
	}
}
