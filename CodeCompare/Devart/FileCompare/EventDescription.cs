/*
 * Describes an event by name, visibility and event type, which becomes the member type, and
 * records whether add and remove accessors are declared; events are never marked static.
 */
namespace Devart.FileCompare
{
	/// <summary>An event and which accessors it declares.</summary>
	public class EventDescription : MemberDescription
	{
		public EventDescription(string name, AccessType visibilityModifier, string eventType, bool hasAdd, bool hasRemove)
			: base(name, visibilityModifier, eventType, false)
		{
			this.HasAdd = hasAdd;
			this.HasRemove = hasRemove;
		}

		public override ElementType Type
		{
			get { return ElementType.Event; }
		}

		public bool HasAdd { get; private set; }

		public bool HasRemove { get; private set; }
	}
}
