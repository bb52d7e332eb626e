namespace Devart.Common
{
	/// <summary>Whether the installed build is a release or a beta.</summary>
	public enum BuildType
	{
		Release,
		Beta
	}
}
