namespace Devart.Common
{
	/// <summary>Category and rule ids of the documentation analysis, for SuppressMessage.</summary>
	public static class DevartDocAnalysisRules
	{
		public const string ContractRules = "Devart.Documentation.Contract";
		public const string RequiredOnSummary = "DOC0001:RequiredOnSummary";
		public const string RequiredOnValue = "DOC0002:RequiredOnValue";
		public const string AreParametersListed = "DOC0003:AreParametersListed";
	}
}
