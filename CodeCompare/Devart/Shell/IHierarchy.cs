namespace Devart.Shell
{
	/// <summary>A hierarchy (project-like container) that documents can belong to.</summary>
	public interface IHierarchy
	{
	}
}
