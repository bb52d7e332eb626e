namespace Devart.FileCompare
{
	/// <summary>An element of no particular kind.</summary>
	public class OtherDescription : ElementDescriptionBase
	{
		public OtherDescription(string name)
			: base(name)
		{
		}

		public override ElementType Type
		{
			get { return ElementType.Other; }
		}
	}
}
