using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
	/// <summary>The blocks of one side of a comparison.</summary>
	public interface IComparedBlocks : IList<ComparedBlock>
	{
		/// <summary>Orders the blocks by their scopes.</summary>
		void Sort();
	}
}
