using System;

namespace Devart.Shell
{
	/// <summary>A module loaded by the shell: it attaches, sets up its UI and detaches.</summary>
	public interface IModule : IServiceProvider
	{
		void Attach();

		void SetupUI();

		void Detach();

		IToolWindowControl CreateToolWindowControl(Guid persistenceSlot);

		object GetService(Guid serviceGuid);
	}
}
