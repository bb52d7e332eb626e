using System;

namespace Devart.CodeCompare
{
	/// <summary>A document view that has a structure navigator for the navigator tool window.</summary>
	public interface IStructureNavigateProvider
	{
		event EventHandler StructureNavigatorCreated;

		event EventHandler StructureNavigatorClosed;

		IStructureNavigator GetStructureNavigator();
	}
}
