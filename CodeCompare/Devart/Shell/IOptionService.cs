using System;
using Devart.Shell.Controls;

namespace Devart.Shell
{
	/// <summary>Option groups by name, edited as a copy and applied on finish; the options pages and their dialog.</summary>
	public interface IOptionService
	{
		event OptionsChangedEventHandler OptionsChanged;

		IOptionGroup GetOptionGroup(string name);

		IOptionGroup StartEditGroup(string name);

		void FinishEditGroup(string name, bool apply);

		void RegisterOptionsPage(string category, string caption, Func<BaseOptionsControl> create);

		void ShowOptionsDialog(Type pageType);
	}
}
