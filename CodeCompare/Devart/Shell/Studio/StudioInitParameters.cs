using System.Collections.Generic;

namespace Devart.Shell.Studio
{
	/// <summary>What the shell starts with: the main window title and the modules to load.</summary>
	public sealed class StudioInitParameters
	{
		public StudioInitParameters(string title, params IModule[] modules)
		{
			this.Title = title;
			this.Modules = new List<IModule>(modules);
		}

		public string Title { get; private set; }

		public IList<IModule> Modules { get; private set; }
	}
}
