// Stand-in for the start of the maker's licensing layer in the Visual Studio package (not available
// here); it starts the one check in TrialCheck.
public static class TrialExecuter
{
	public static void Initialize()
	{
		TrialCheck.Start();
	}
}
