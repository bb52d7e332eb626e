/*
 * Actions are kept either as types or as given instances. A type is built on first request through
 * the container's CreateInstance and then cached. Registering one form for an action type drops
 * the other, so the latest registration wins.
 */
using System;
using System.Collections.Generic;

namespace Devart.Common.IoC
{
	/// <summary>
	/// Action registry over a service container: an action type registered here is built once,
	/// with constructor arguments taken from the container. An action not registered here is
	/// looked up in the action service of the parent container.
	/// </summary>
	public class ActionService : IActionService
	{
		private readonly IocServiceProvider serviceProvider;
		private readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
		private readonly Dictionary<Type, IAction> actions = new Dictionary<Type, IAction>();

		public ActionService(IocServiceProvider serviceProvider)
		{
			this.serviceProvider = serviceProvider;
		}

		public void RegisterAction<T>() where T : IAction
		{
			this.RegisterAction(typeof(T), typeof(T));
		}

		public void RegisterAction(Type actionType, Type implementationType)
		{
			// Dropping the cached instance makes the next GetAction build the new implementation.
			this.actions.Remove(actionType);
			this.types[actionType] = implementationType;
		}

		public void RegisterAction(Type actionType, object action)
		{
			this.types.Remove(actionType);
			this.actions[actionType] = (IAction)action;
		}

		public void UnregisterAction(Type actionType)
		{
			this.types.Remove(actionType);
			this.actions.Remove(actionType);
		}

		public bool HasAction<T>() where T : IAction
		{
			return this.HasAction(typeof(T));
		}

		public bool HasAction(Type actionType)
		{
			if (this.types.ContainsKey(actionType) || this.actions.ContainsKey(actionType))
				return true;
			IActionService parent = this.GetParentService();
			return parent != null && parent.HasAction(actionType);
		}

		public T GetAction<T>() where T : IAction
		{
			return (T)this.GetAction(typeof(T));
		}

		public IAction GetAction(Type actionType)
		{
			IAction action;
			if (this.actions.TryGetValue(actionType, out action))
				return action;
			Type implementationType;
			if (this.types.TryGetValue(actionType, out implementationType))
			{
				// Built only on the first request; later requests return this same instance.
				action = (IAction)this.serviceProvider.CreateInstance(implementationType);
				this.actions[actionType] = action;
				return action;
			}
			IActionService parent = this.GetParentService();
			// Null when no container up the chain has the action; results from the parent are not
			// cached here, so each call asks the parent again.
			return parent != null ? parent.GetAction(actionType) : null;
		}

		public bool ExecuteAction<T>(params object[] args) where T : IAction
		{
			return this.ExecuteAction(typeof(T), args);
		}

		public bool ExecuteAction(Type actionType, params object[] args)
		{
			IAction action = this.GetAction(actionType);
			// False when no action is found, when it is disabled, or when its Execute returns
			// false; a disabled action is never run.
			return action != null && action.Enabled && action.Execute(args);
		}

		private IActionService GetParentService()
		{
			IocContainer parent = this.serviceProvider.Parent;
			if (parent == null)
				return null;
			IActionService service = parent.TryResolve<IActionService>();
			// A parent that resolves to this same service is ignored, so lookups do not loop back
			// into it.
			return service == this ? null : service;
		}
	}
}
