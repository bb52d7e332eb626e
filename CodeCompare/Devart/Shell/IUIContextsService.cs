using System;

namespace Devart.Shell
{
	/// <summary>
	/// Named UI contexts; a bar or tool window bound to a context is shown only while the context
	/// is active.
	/// </summary>
	public interface IUIContextsService
	{
		void RegisterUIContext(string name, Guid guid);

		void SetCommandBarAutoVisibility(string barId, string context);

		void SetToolWindowAutoVisibility(Guid toolWindow, string context);

		void SetUIContextActive(string name, bool active);

		bool IsUIContextActive(string name);
	}
}
