namespace Devart.Common.IoC
{
	/// <summary>An action shown as a toggle; Latched is its checked state.</summary>
	public interface ILatchedAction
	{
		bool Latched { get; }
	}
}
