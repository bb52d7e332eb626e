namespace Devart.FileCompare
{
	/// <summary>
	/// What a code element is: its name and kind, and how well it matches another element.
	/// </summary>
	public abstract class ElementDescriptionBase
	{
		private readonly string name;

		protected ElementDescriptionBase(string name)
		{
			this.name = name ?? string.Empty;
		}

		public string Name
		{
			get { return this.name; }
		}

		private string displayName;

		/// <summary>The text shown for the element (the name unless set otherwise).</summary>
		public virtual string DisplayName
		{
			get { return this.displayName ?? this.name; }
			set { this.displayName = value; }
		}

		/// <summary>The kind shown before the name, e.g. "class".</summary>
		public virtual string PrefixName
		{
			get { return Type.ToString().ToLowerInvariant(); }
		}

		public abstract ElementType Type { get; }

		/// <summary>
		/// 0 for elements of another kind; otherwise 1, plus 10 for the same name (case-sensitive)
		/// or 5 for the same name ignoring case.
		/// </summary>
		public virtual int GetRelevance(ElementDescriptionBase other)
		{
			if (other == null || other.Type != Type)
				return 0;
			if (other.name == this.name)
				return 11;
			if (string.Compare(other.name, this.name, System.StringComparison.OrdinalIgnoreCase) == 0)
				return 6;
			return 1;
		}
	}
}
