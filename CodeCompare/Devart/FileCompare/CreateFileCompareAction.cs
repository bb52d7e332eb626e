using Devart.Common.IoC;
using Devart.Shell.Compare;

namespace Devart.FileCompare
{
	/// <summary>
	/// Opens a file comparison: the arguments given (or the default ones) are checked, and unless
	/// a subclass activates an open comparison of the same files instead, they are put under a new
	/// document's moniker and the document is opened, whose view takes them.
	/// </summary>
	public abstract class CreateFileCompareAction : IAction
	{
		public virtual bool Enabled
		{
			get { return true; }
		}

		public string Description
		{
			get { return GetType().Name; }
		}

		public bool Execute(params object[] args)
		{
			ComparedArgs comparedArgs = args.Length == 1 && args[0] is ComparedArgs ? (ComparedArgs)args[0] : CreateDefaultArgs();
			if (!CheckBeforeExecuting(comparedArgs))
				return false;
			if (TryToActivateOpenedComparison(comparedArgs))
				return true;
			string moniker = GenerateMoniker();
			ComparedArgsMap.Instance[moniker] = comparedArgs;
			InstantiateDiffDoc(moniker, comparedArgs);
			return IsOpened(moniker);
		}

		/// <summary>Two empty panes; the files are chosen in their path boxes.</summary>
		protected virtual ComparedArgs CreateDefaultArgs()
		{
			return new ComparedArgs(null, string.Empty, ComparisonLayout.Auto, new ComparedFile(), new ComparedFile());
		}

		protected abstract string GenerateMoniker();

		protected virtual bool CheckBeforeExecuting(ComparedArgs args)
		{
			return true;
		}

		protected virtual bool TryToActivateOpenedComparison(ComparedArgs args)
		{
			return false;
		}

		protected abstract void InstantiateDiffDoc(string docMoniker, ComparedArgs args);

		/// <summary>Whether the document of the moniker opened; true where that is not known.</summary>
		protected virtual bool IsOpened(string docMoniker)
		{
			return true;
		}
	}
}
