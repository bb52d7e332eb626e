using System;
using System.Collections.Generic;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// UI contexts: activating or deactivating one shows or hides the bars and tool windows bound
	/// to it.
	/// </summary>
	public sealed class UIContextsService : IUIContextsService
	{
		private readonly ICommandBarService commandBars;
		private readonly Dictionary<string, Guid> contexts = new Dictionary<string, Guid>();
		private readonly HashSet<string> active = new HashSet<string>();
		private readonly HashSet<string> setByCaller = new HashSet<string>();
		private readonly Dictionary<string, string> barContexts = new Dictionary<string, string>();
		private readonly Dictionary<Guid, string> toolWindowContexts = new Dictionary<Guid, string>();

		public UIContextsService(ICommandBarService commandBars)
		{
			this.commandBars = commandBars;
		}

		/// <summary>Raised when a context bound to a tool window is activated or deactivated.</summary>
		public event EventHandler ToolWindowVisibilityChanged;

		public IEnumerable<Guid> ToolWindows
		{
			get { return this.toolWindowContexts.Keys; }
		}

		public bool IsToolWindowVisible(Guid toolWindow)
		{
			string context;
			return this.toolWindowContexts.TryGetValue(toolWindow, out context) && this.active.Contains(context);
		}

		public IEnumerable<string> Contexts
		{
			get { return this.contexts.Keys; }
		}

		public void RegisterUIContext(string name, Guid guid)
		{
			this.contexts[name] = guid;
		}

		public void SetCommandBarAutoVisibility(string barId, string context)
		{
			this.barContexts[barId] = context;
			this.commandBars.SetBarVisible(barId, this.active.Contains(context));
		}

		public void SetToolWindowAutoVisibility(Guid toolWindow, string context)
		{
			this.toolWindowContexts[toolWindow] = context;
		}

		/// <summary>Sets a context; from then on the shell leaves that context to its caller.</summary>
		public void SetUIContextActive(string name, bool isActive)
		{
			this.setByCaller.Add(name);
			this.SetActive(name, isActive);
		}

		/// <summary>Sets a context for the shell, unless a caller has taken it over.</summary>
		internal void SetUIContextActiveByShell(string name, bool isActive)
		{
			if (!this.setByCaller.Contains(name))
				this.SetActive(name, isActive);
		}

		private void SetActive(string name, bool isActive)
		{
			if (isActive)
				this.active.Add(name);
			else
				this.active.Remove(name);
			foreach (KeyValuePair<string, string> pair in this.barContexts)
			{
				if (pair.Value == name)
					this.commandBars.SetBarVisible(pair.Key, isActive);
			}
			EventHandler handler = this.ToolWindowVisibilityChanged;
			if (handler != null && this.toolWindowContexts.ContainsValue(name))
				handler(this, EventArgs.Empty);
		}

		public bool IsUIContextActive(string name)
		{
			return this.active.Contains(name);
		}
	}
}
