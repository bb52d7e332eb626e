namespace Devart.Common.IoC
{
	/// <summary>An action whose command text changes with its state.</summary>
	public interface IDynamicTextAction : IAction
	{
		string Text { get; }
	}
}
