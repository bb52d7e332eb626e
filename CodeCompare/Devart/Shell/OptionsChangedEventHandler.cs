/*
 * Handler type of IOptionService.OptionsChanged; it receives the name of the option group.
 */
namespace Devart.Shell
{
	public delegate void OptionsChangedEventHandler(string optionsGroupName);
}
