namespace Devart.Common
{
	/// <summary>
	/// One entry found by <see cref="FastDirectoryEnumerator"/>.
	/// </summary>
	public sealed class FileData
	{
		public FileData(string path, string name)
		{
			this.Path = path;
			this.Name = name;
		}

		public string Path { get; private set; }

		public string Name { get; private set; }
	}
}
