/*
 * Holds an immutable Guid and integer version as one value key, where two keys are equal only when
 * both fields match.
 */
using System;

internal struct CacheKey : IEquatable<CacheKey>
{
	private readonly Guid id;
	private readonly int version;

	public CacheKey(Guid id, int version)
	{
		this.id = id;
		this.version = version;
	}

	public Guid GetId()
	{
		return id;
	}

	public int GetVersion()
	{
		return version;
	}

	public static bool operator ==(CacheKey left, CacheKey right)
	{
		return left.Equals(right);
	}

	public static bool operator !=(CacheKey left, CacheKey right)
	{
		return !left.Equals(right);
	}

	public override int GetHashCode()
	{
		// XOR mixes both hashes, and equal keys get equal hashes because Equals compares exactly
		// these two fields.
		return version.GetHashCode() ^ id.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		// Null or any boxed value of another type fails the type test and yields false.
		return obj is CacheKey && Equals((CacheKey)obj);
	}

	public bool Equals(CacheKey other)
	{
		return version == other.version && id == other.id;
	}
}
