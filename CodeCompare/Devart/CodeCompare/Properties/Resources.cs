/*
 * Gives typed access to a resource string through a ResourceManager that is built on first read.
 * When Culture is null the choice is left to the thread's UI culture.
 */
using System.Globalization;
using System.Resources;

namespace Devart.CodeCompare.Properties
{
  /// <summary>
  /// Texts of the launcher's handler search, from the embedded resource Devart.CodeCompare.Properties.Resources.
  /// </summary>
  internal static class Resources
  {
    private static ResourceManager resourceManager;

    internal static ResourceManager ResourceManager
    {
      get
      {
        if (resourceManager == null)
          resourceManager = new ResourceManager("Devart.CodeCompare.Properties.Resources", typeof(Resources).Assembly);
        return resourceManager;
      }
    }

    internal static CultureInfo Culture { get; set; }

    /// <summary>
    /// Returns null when the key is missing from the resource.
    /// </summary>
    internal static string NoStandaloneOrVsEnvironmentFound
    {
      get { return ResourceManager.GetString("NoStandaloneOrVsEnvironmentFound", Culture); }
    }
  }
}
