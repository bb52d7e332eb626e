namespace Devart.Shell
{
	/// <summary>A group of named option values with their defaults.</summary>
	public interface IOptionGroup
	{
		object GetValue(string name);

		object GetDefaultValue(string name);

		void SetValue(string name, object value);
	}
}
