/*
 * Reads one shared message by key from a resource manager created with the class; without a
 * culture argument, the current UI culture applies.
 */
using System.Resources;

namespace Devart.Shell.CommonRes
{
	/// <summary>
	/// Messages shared by the shell's commands.
	/// </summary>
	internal static class CommonResXT
	{
		private static readonly ResourceManager resourceManager = new ResourceManager("Devart.Shell.CommonRes.CommonResXT", typeof(CommonResXT).Assembly);

		internal static string FindNextCommandDisabled
		{
			get { return resourceManager.GetString("FindNextCommandDisabled"); }
		}
	}
}
