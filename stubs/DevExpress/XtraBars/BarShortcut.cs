// Stands in for DevExpress.XtraBars.BarShortcut (DevExpress WinForms toolbars, not available
// here): a one- or two-key shortcut and its display text.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	public class BarShortcut
	{
		public BarShortcut(Keys key1, Keys key2)
		{
			this.Key1 = key1;
			this.Key2 = key2;
		}

		public Keys Key1 { get; private set; }

		public Keys Key2 { get; private set; }

		/// <summary>"Ctrl+K, Ctrl+C" for a chord, "Ctrl+S" for a single key, empty for none.</summary>
		public override string ToString()
		{
			KeysConverter converter = new KeysConverter();
			if (this.Key1 == Keys.None)
				return string.Empty;
			string text = converter.ConvertToString(this.Key1);
			if (this.Key2 != Keys.None)
				text += ", " + converter.ConvertToString(this.Key2);
			return text;
		}
	}
}
