/*
 * Three Esc-closing choices with fixed values 0, 1 and 2.
 */
namespace Devart.Shell
{
	public enum ClosingByEscBehavior
	{
		Prompt = 0,
		Close = 1,
		None = 2,
	}

}
