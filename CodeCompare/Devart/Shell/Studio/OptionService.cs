using System;
using System.Collections.Generic;
using Devart.Common;
using Devart.Shell.Controls;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// Option groups by name, created by the shell on first request. An edit session works on a
	/// second instance of the group; finishing it with apply copies the values back and raises
	/// OptionsChanged. The options pages registered here show in the options dialog. The values of
	/// the groups and of the shared options come from the options file and are saved to it on OK
	/// in the dialog and by Save.
	/// </summary>
	public sealed class OptionService : IOptionService
	{
		private readonly Func<string, IOptionGroup> createGroup;
		private readonly Dictionary<string, IOptionGroup> groups = new Dictionary<string, IOptionGroup>(StringComparer.InvariantCultureIgnoreCase);
		private readonly Dictionary<string, IOptionGroup> edits = new Dictionary<string, IOptionGroup>(StringComparer.InvariantCultureIgnoreCase);
		private readonly List<PageInfo> pages = new List<PageInfo>();
		private readonly OptionsStorage storage;
		private readonly OptionsFile file;

		public OptionService(Func<string, IOptionGroup> createGroup, OptionsStorage storage, string path)
		{
			this.createGroup = createGroup;
			this.storage = storage;
			this.file = new OptionsFile(path);
			storage.Load(this.file);
		}

		public event OptionsChangedEventHandler OptionsChanged;

		public IOptionGroup GetOptionGroup(string name)
		{
			IOptionGroup group;
			if (!this.groups.TryGetValue(name, out group))
			{
				group = this.createGroup(name);
				if (group is StudioShellOptionGroup)
					((StudioShellOptionGroup)group).Read(this.file, name);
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
			{
				if (dialog.ShowDialog(ServiceManager.Windows.DialogOwner) == System.Windows.Forms.DialogResult.OK)
					this.Save();
			}
		}

		/// <summary>Writes the values of the option groups and of the shared options to the options file.</summary>
		public void Save()
		{
			foreach (KeyValuePair<string, IOptionGroup> pair in this.groups)
			{
				if (pair.Value is StudioShellOptionGroup)
					((StudioShellOptionGroup)pair.Value).Write(this.file, pair.Key);
			}
			this.storage.Save(this.file);
			this.file.Save();
		}

		internal sealed class PageInfo
		{
			public string Category;
			public string Caption;
			public Func<BaseOptionsControl> Create;
		}
	}
}
