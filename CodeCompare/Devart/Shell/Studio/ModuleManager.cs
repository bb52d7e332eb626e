/*
 * Looks up the startup modules by the GUID of their runtime type; being loaded means only being
 * one of these modules.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell.Studio
{
	/// <summary>The modules the shell was started with.</summary>
	public sealed class ModuleManager : IModuleManager
	{
		private readonly IList<IModule> modules;

		public ModuleManager(IList<IModule> modules)
		{
			this.modules = modules;
		}

		public bool IsModuleLoaded(Guid moduleGuid)
		{
			return this.LoadModule(moduleGuid) != null;
		}

		public IModule LoadModule(Guid moduleGuid)
		{
			foreach (IModule module in this.modules)
			{
				// Type.GUID is compared, and the first module that matches is returned.
				if (module.GetType().GUID == moduleGuid)
					return module;
			}
			return null;
		}
	}
}
