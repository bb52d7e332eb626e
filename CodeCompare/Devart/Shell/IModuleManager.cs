using System;

namespace Devart.Shell
{
	/// <summary>The shell's loaded modules, found by their type's GUID.</summary>
	public interface IModuleManager
	{
		/// <summary>The loaded module whose type has this GUID, or null.</summary>
		bool IsModuleLoaded(Guid moduleGuid);

		IModule LoadModule(Guid moduleGuid);
	}
}
