namespace Devart.Shell.Interfaces
{
	/// <summary>Values of <see cref="ILaysenseInfo.LaysenseStatus"/>.</summary>
	public static class LaysenseStatus
	{
		/// <summary>No trial state found.</summary>
		public const int NotDetected = 0;
	}
}
