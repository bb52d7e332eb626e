using System;
using System.ComponentModel.Design;

namespace Devart.Common.IoC
{
	/// <summary>
	/// A container that is also an <see cref="IServiceProvider"/>. Asked for a container type it
	/// returns itself; otherwise it resolves the key here, then in its parents, then in an outer
	/// (non-IoC) provider given at construction.
	/// </summary>
	public class IocServiceProvider : IocContainer, IServiceProvider
	{
		private IServiceProvider outerProvider;

		public IocServiceProvider()
			: base(null)
		{
		}

		public IocServiceProvider(IServiceProvider parent)
			: base(parent as IocContainer)
		{
			if (!(parent is IocContainer))
				this.outerProvider = parent;
		}

		/// <summary>Makes an outer (non-IoC) provider the one asked for what the container lacks.</summary>
		public void SetParent(IServiceProvider parent)
		{
			this.outerProvider = parent;
		}

		public object GetService(Type serviceType)
		{
			if (serviceType.IsInstanceOfType(this))
				return this;
			object service = this.TryResolve(serviceType);
			if (service != null)
				return service;
			for (IocContainer c = this; c != null; c = c.Parent)
			{
				IocServiceProvider provider = c as IocServiceProvider;
				if (provider != null && provider.outerProvider != null)
					return provider.outerProvider.GetService(serviceType);
			}
			return null;
		}

		public T GetService<T>() where T : class
		{
			return this.GetService(typeof(T)) as T;
		}

		public void AddService(Type serviceType, object instance)
		{
			this.Add(serviceType, instance);
		}

		/// <summary>
		/// With promote set, the service goes to the topmost container, and to its outer provider when
		/// that is a service container (the Visual Studio package, which answers for the services it proffers).
		/// </summary>
		public void AddService(Type serviceType, object instance, bool promote)
		{
			IocContainer target = this;
			while (promote && target.Parent != null)
				target = target.Parent;
			target.Add(serviceType, instance);
			IocServiceProvider top = target as IocServiceProvider;
			if (promote && top != null && top.outerProvider is IServiceContainer)
				((IServiceContainer)top.outerProvider).AddService(serviceType, instance);
		}

		public void RemoveService(Type serviceType)
		{
			this.Remove(serviceType);
		}
	}
}
