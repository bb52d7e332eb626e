using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Represents a pair of values.
/// </summary>
/// <typeparam name="T0">The type returned by <see cref="GetFirst"/></typeparam>
/// <typeparam name="T1">The type returned by <see cref="GetSecond"/></typeparam>
internal sealed class Pair<T0, T1> {
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T0 _first;
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly T1 _second;

	/// <summary>
	/// Initializes the new instance of <see cref="Pair{T0,T1}"/> class
	/// </summary>
	/// <param name="first">The first value of the pair</param>
	/// <param name="second">The second value of the pair</param>
	[DebuggerHidden]
	public Pair(T0 first, T1 second) {
		_first = first;
		_second = second;
	}

	public T0 GetFirst()
	{
		return _first;
	}

	public T1 GetSecond()
	{
		return _second;
	}

	/// <summary>
	/// Determines whether the specified <see cref="object"/> is equal to the current <see cref="Pair{T0,T1}"/>.
	/// </summary>
	/// <param name="obj">The <see cref="object"/> to compare with the current <see cref="Pair{T0,T1}"/>.</param>
	/// <returns><b>true</b> if the specified <see cref="object"/> is equal to the current
	/// <see cref="Pair{T0,T1}"/>; otherwise, <b>false</b>.</returns>
	[DebuggerHidden]
	public override bool Equals(object obj) {
		// A pair of a different generic type, or null, never equals this one.
		var otherPair = obj as Pair<T0, T1>;
		return ReferenceEquals(this, otherPair) || (otherPair != null &&
			EqualityComparer<T0>.Default.Equals(_first, otherPair._first) &&
			EqualityComparer<T1>.Default.Equals(_second, otherPair._second));
	}

	/// <summary>
	/// Serves as a hash function for a <see cref="Pair{T0,T1}"/> object.
	/// </summary>
	/// <returns>A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.</returns>
	[DebuggerHidden]
	public override int GetHashCode() {
		// Combines both hashes so that swapping first and second usually gives a different code.
		return (1377359212 + EqualityComparer<T0>.Default.GetHashCode(_first)) * -1521134295 +
			EqualityComparer<T1>.Default.GetHashCode(_second);
	}

	[DebuggerHidden]
	public override string ToString()
	{
		return string.Format("({0}, {1})", _first, _second);
	}
}
