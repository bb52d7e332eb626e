namespace Devart.Shell
{
	/// <summary>A node of a hierarchy.</summary>
	public interface INode
	{
	}
}
