/*
 * Declares how actions are registered, queried, fetched and run, each operation offered in a
 * generic form keyed by the type argument and in a form taking a Type.
 */
using System;

namespace Devart.Common.IoC
{
	/// <summary>Registry of actions keyed by type; actions are built on first use.</summary>
	public interface IActionService
	{
		void RegisterAction<T>() where T : IAction;

		void RegisterAction(Type actionType, Type implementationType);

		/// <summary>
		/// Registers a ready-made object under the key instead of a type to build.
		/// </summary>
		void RegisterAction(Type actionType, object action);

		void UnregisterAction(Type actionType);

		bool HasAction<T>() where T : IAction;

		bool HasAction(Type actionType);

		T GetAction<T>() where T : IAction;

		IAction GetAction(Type actionType);

		bool ExecuteAction<T>(params object[] args) where T : IAction;

		bool ExecuteAction(Type actionType, params object[] args);
	}
}
