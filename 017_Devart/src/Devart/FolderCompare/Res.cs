using System.Resources;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Texts of the folder comparison looked up by their dotted resource key.
	/// </summary>
	internal static class Res
	{
		private static readonly ResourceManager resourceManager = new ResourceManager("Devart.FolderCompare.Res", typeof(Res).Assembly);

		public static string GetString(string key)
		{
			return resourceManager.GetString(key);
		}
	}
}
