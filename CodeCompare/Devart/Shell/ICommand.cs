namespace Devart.Shell
{
	/// <summary>A command known to the shell, identified by its name and group.</summary>
	public interface ICommand
	{
		string Name { get; }

		string Group { get; }

		string Text { get; set; }

		string ToolTip { get; }

		int ImageIndex { get; }

		CommandBehaviour Behaviour { get; }

		bool Enabled { get; set; }

		bool Visible { get; set; }

		bool Checked { get; set; }
	}
}
