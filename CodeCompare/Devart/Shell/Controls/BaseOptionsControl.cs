using System.Windows.Forms;

namespace Devart.Shell.Controls
{
	/// <summary>
	/// Base of the options pages: the options dialog loads the page, then applies or discards its
	/// changes.
	/// </summary>
	public class BaseOptionsControl : UserControl
	{
		/// <summary>The help topic of the page.</summary>
		public virtual string DocumentationUrl
		{
			get { return string.Empty; }
		}

		public virtual void LoadToControls()
		{
		}

		public virtual void ApplyChanges()
		{
		}

		public virtual void DiscardChanges()
		{
		}

		/// <summary>Fills the page from an option group (pages that edit one).</summary>
		protected virtual void LoadToOptionsControl(IOptionGroup optionGroup)
		{
		}
	}
}
