using System;

namespace Devart.Common
{
	/// <summary>
	/// An enum value as a list item: shows the value's name and equals any wrapper of the same
	/// value, so a combo box can select it by a fresh wrapper.
	/// </summary>
	public sealed class EnumWrapper<T> where T : struct
	{
		public EnumWrapper(T value)
		{
			this.Value = value;
		}

		public T Value { get; private set; }

		public override bool Equals(object obj)
		{
			EnumWrapper<T> other = obj as EnumWrapper<T>;
			return other != null && other.Value.Equals(this.Value);
		}

		public override int GetHashCode()
		{
			return this.Value.GetHashCode();
		}

		public override string ToString()
		{
			return this.Value.ToString();
		}
	}
}
