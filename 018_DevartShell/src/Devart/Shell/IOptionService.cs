namespace Devart.Shell
{
	/// <summary>Option groups by name, edited as a copy and applied on finish.</summary>
	public interface IOptionService
	{
		event OptionsChangedEventHandler OptionsChanged;

		IOptionGroup GetOptionGroup(string name);

		IOptionGroup StartEditGroup(string name);

		void FinishEditGroup(string name, bool apply);
	}
}
