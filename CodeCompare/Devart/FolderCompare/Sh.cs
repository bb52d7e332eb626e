using System.Resources;

namespace Devart.FolderCompare
{
	/// <summary>
	/// Messages of the external file comparer.
	/// </summary>
	internal static class Sh
	{
		private static readonly ResourceManager resourceManager = new ResourceManager("Devart.FolderCompare.Sh", typeof(Sh).Assembly);

		public static string Get_ConfigFileIsWrong()
		{
			return resourceManager.GetString("ConfigFileIsWrong");
		}
	}
}
