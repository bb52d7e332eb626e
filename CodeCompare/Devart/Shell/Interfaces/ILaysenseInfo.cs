namespace Devart.Shell.Interfaces
{
	/// <summary>
	/// The trial state of the product. The low 16 bits of the status are the days left; zero
	/// means none.
	/// </summary>
	public interface ILaysenseInfo
	{
		int LaysenseStatus { get; }

		/// <summary>Refreshes the status for a trial of the given number of days.</summary>
		void ValidateLaysense(int days);
	}
}
