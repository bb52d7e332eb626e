namespace Devart.Common.IoC
{
	/// <summary>An action that can hide its command.</summary>
	public interface IVisibleAction
	{
		bool Visible { get; }
	}
}
