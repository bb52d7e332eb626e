/*
 * Pairs a non-null command category and command name, compared by value so two keys with the same
 * strings are equal and hash alike.
 */
using System;

/// <summary>Identifies a studio command by category and name.</summary>
internal sealed class CommandKey
{
	// fields
	private string category;
	private string name;

	// constructors
	public CommandKey(string category, string name)
	{
		if (category == null)
		{
			throw new ArgumentNullException(StringLookup.hn(-326491845));
		}
		if (name == null)
		{
			throw new ArgumentNullException(StringLookup.hn(-326491859));
		}
		this.category = category;
		this.name = name;
	}

	// methods
	public string GetCategory()
	{
		return category;
	}

	public string GetCommandName()
	{
		return name;
	}

	public override int GetHashCode()
	{
		// XOR of both string hashes, so a key whose category equals its name hashes to 0.
		return category.GetHashCode() ^ name.GetHashCode();
	}

	public override bool Equals(object obj)
	{
		CommandKey other = obj as CommandKey;
		// The hash check rejects most mismatches before the strings are compared.
		return other != null && other.GetHashCode() == GetHashCode() && other.category == category && other.name == name;
	}
}
