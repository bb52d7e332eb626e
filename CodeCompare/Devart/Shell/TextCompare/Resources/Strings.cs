/*
 * Looks up strings by key through one ResourceManager over this assembly's Strings resource.
 */
using System.Resources;

namespace Devart.Shell.TextCompare.Resources
{
	/// <summary>Strings of the Devart.Shell.TextCompare.Resources.Strings resource (each value is its key).</summary>
	internal static class Strings
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				// Created on first use, then reused for every later lookup.
				if (resourceManager == null)
					resourceManager = new ResourceManager("Devart.Shell.TextCompare.Resources.Strings", typeof(Strings).Assembly);
				return resourceManager;
			}
		}

		internal static string SyntaxErrorsStructureWarningText
		{
			// GetString returns null when the resource has no such key.
			get { return ResourceManager.GetString("SyntaxErrorsStructureWarningText"); }
		}
	}
}
