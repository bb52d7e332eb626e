using System;
using Devart.CodeCompare;

namespace Devart.Shell.Compare
{
	/// <summary>A document view that has a structure navigator for the navigator tool window.</summary>
	public interface IStructureNavigateProvider
	{
		event EventHandler StructureNavigatorCreated;

		event EventHandler StructureNavigatorClosed;

		IStructureNavigator GetStructureNavigator();
	}
}
