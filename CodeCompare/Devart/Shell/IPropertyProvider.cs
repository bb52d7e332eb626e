namespace Devart.Shell
{
	/// <summary>Something with named properties to read and set.</summary>
	public interface IPropertyProvider
	{
		bool IsPropertySupported(string propertyName);

		object GetProperty(string propertyName);

		void SetProperty(string propertyName, object value);
	}
}
