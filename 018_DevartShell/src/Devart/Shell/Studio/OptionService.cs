using System;
using System.Collections.Generic;
using Devart.Shell.Controls;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Option groups by name, created by the shell on first request. An edit session works on a
	/// second instance of the group; finishing it with apply copies the values back and raises
	/// OptionsChanged. The options pages registered here show in the options dialog.
	/// </summary>
	public sealed class OptionService : IOptionService
	{
		private readonly Func<string, IOptionGroup> createGroup;
		private readonly Dictionary<string, IOptionGroup> groups = new Dictionary<string, IOptionGroup>(StringComparer.InvariantCultureIgnoreCase);
		private readonly Dictionary<string, IOptionGroup> edits = new Dictionary<string, IOptionGroup>(StringComparer.InvariantCultureIgnoreCase);
		private readonly List<PageInfo> pages = new List<PageInfo>();

		public OptionService(Func<string, IOptionGroup> createGroup)
		{
			this.createGroup = createGroup;
		}

		public event OptionsChangedEventHandler OptionsChanged;

		public IOptionGroup GetOptionGroup(string name)
		{
			IOptionGroup group;
			if (!this.groups.TryGetValue(name, out group))
			{
				group = this.createGroup(name);
				if (group != null)
					this.groups.Add(name, group);
			}
			return group;
		}

		public IOptionGroup StartEditGroup(string name)
		{
			StudioShellOptionGroup group = this.GetOptionGroup(name) as StudioShellOptionGroup;
			if (group == null)
				return null;
			StudioShellOptionGroup copy = this.createGroup(name) as StudioShellOptionGroup;
			copy.CopyValuesFrom(group);
			this.edits[name] = copy;
			return copy;
		}

		public void FinishEditGroup(string name, bool apply)
		{
			IOptionGroup copy;
			if (!this.edits.TryGetValue(name, out copy))
				return;
			this.edits.Remove(name);
			if (!apply)
				return;
			((StudioShellOptionGroup)this.GetOptionGroup(name)).CopyValuesFrom((StudioShellOptionGroup)copy);
			OptionsChangedEventHandler handler = this.OptionsChanged;
			if (handler != null)
				handler(name);
		}

		/// <summary>Adds a page to the options dialog, under a category node when one is given.</summary>
		public void RegisterOptionsPage(string category, string caption, Func<BaseOptionsControl> create)
		{
			this.pages.Add(new PageInfo { Category = category, Caption = caption, Create = create });
		}

		/// <summary>Shows the options dialog at the page of the given type (the first page when null).</summary>
		public void ShowOptionsDialog(Type pageType)
		{
			using (OptionsDialog dialog = new OptionsDialog(this.pages, pageType))
				dialog.ShowDialog(ServiceManager.Windows.DialogOwner);
		}

		internal sealed class PageInfo
		{
			public string Category;
			public string Caption;
			public Func<BaseOptionsControl> Create;
		}
	}
}
