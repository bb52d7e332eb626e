using System;

namespace Devart.Shell.Compare
{
	/// <summary>The status text of a comparison and whether work is in progress.</summary>
	public interface IStatusProvider
	{
		event EventHandler StatusChanged;

		string Status { get; }

		bool InProgress { get; }
	}
}
