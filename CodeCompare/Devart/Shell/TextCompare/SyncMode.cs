namespace Devart.Shell.TextCompare
{
	/// <summary>What a merge button beside a block does; each has its own images.</summary>
	public enum SyncMode
	{
		Replace,
		Insert,
		Delete,
		Conflict
	}
}
