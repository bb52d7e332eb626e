namespace Devart.Shell
{
	/// <summary>A document that shows its own information on the status bar.</summary>
	public interface IStatusBarUser
	{
		bool UseStatusBar { get; set; }

		void SetInfo();
	}
}
