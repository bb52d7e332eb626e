namespace Devart.FileCompare
{
	/// <summary>A parameter of a method or delegate: its type and name.</summary>
	public class Parameter
	{
		public Parameter(string type, string name)
		{
			this.Type = type ?? string.Empty;
			this.Name = name ?? string.Empty;
		}

		public string Type { get; private set; }

		public string Name { get; private set; }

		public override string ToString()
		{
			return this.Type.Length > 0 ? this.Type + " " + this.Name : this.Name;
		}
	}
}
