namespace Devart.Shell.Compare
{
	/// <summary>Names of the comparison options the shell's option group holds.</summary>
	public static class ComparisonOptions
	{
		/// <summary>Whether the memory check before a comparison is skipped for short files (bool).</summary>
		public const string IgnoreMemorySafetyCheckName = "IgnoreMemorySafetyCheck";

		/// <summary>The size in bytes up to which a file counts as short (int).</summary>
		public const string MinimumFileSizeToOptimalOptionsName = "MinimumFileSizeToOptimalOptions";
	}
}
