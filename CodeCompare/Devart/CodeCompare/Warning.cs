namespace Devart.CodeCompare
{
	/// <summary>
	/// A message shown above a compare pane. Two warnings are equal when they are of the same kind
	/// with the same text, so a list holds each one once.
	/// </summary>
	public class Warning
	{
		private readonly string text;

		public Warning(string text)
		{
			this.text = text ?? string.Empty;
		}

		public string Text
		{
			get { return this.text; }
		}

		/// <summary>A critical warning means the pane does not show the file as it is.</summary>
		public virtual bool IsCritical
		{
			get { return false; }
		}

		public override bool Equals(object obj)
		{
			Warning other = obj as Warning;
			return other != null && other.GetType() == GetType() && other.text == this.text;
		}

		public override int GetHashCode()
		{
			return GetType().GetHashCode() ^ this.text.GetHashCode();
		}
	}
}
