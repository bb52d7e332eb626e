/*
 * The state shared by both blocks of a compared pair, with a conflict flag that can be set after
 * the result is created.
 */
namespace Devart.Shell.TextCompare
{
	public class ComparedBlockResult : IComparedBlockResult
	{
		private readonly ComparisonState state;
		private bool isConflict;

		public ComparedBlockResult(ComparisonState state)
		{
			this.state = state;
		}

		public ComparisonState State
		{
			get { return this.state; }
		}

		public bool IsConflict
		{
			get { return this.isConflict; }
			set { this.isConflict = value; }
		}
	}
}
