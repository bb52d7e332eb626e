using System;

namespace Devart.Shell
{
	/// <summary>Knows the modules of the shell by their GUID.</summary>
	public interface IModuleManager
	{
		bool IsModuleLoaded(Guid id);

		IModule LoadModule(Guid id);
	}
}
