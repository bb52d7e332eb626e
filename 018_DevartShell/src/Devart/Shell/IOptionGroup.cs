namespace Devart.Shell
{
	/// <summary>A named group of option values.</summary>
	public interface IOptionGroup
	{
		string Name { get; }

		object GetValue(string name);

		void SetValue(string name, object value);
	}
}
