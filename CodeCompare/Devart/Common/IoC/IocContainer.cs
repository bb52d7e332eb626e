using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Devart.Common.IoC
{
	/// <summary>
	/// Type-keyed service container. A key maps to an instance or to a type that is built on first
	/// use (constructor arguments resolved from the container that holds the key). Keys missing here
	/// are looked up in the parent container.
	/// </summary>
	public class IocContainer : IDisposable
	{
		private readonly IocContainer parent;
		private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
		private readonly Dictionary<Type, Type> types = new Dictionary<Type, Type>();
		private readonly List<object> created = new List<object>();

		public IocContainer()
			: this(null)
		{
		}

		public IocContainer(IocContainer parent)
		{
			this.parent = parent;
		}

		public IocContainer Parent
		{
			get { return this.parent; }
		}

		public void Add(Type serviceType, Type implementationType)
		{
			this.instances.Remove(serviceType);
			this.types[serviceType] = implementationType;
		}

		public void Add(Type serviceType, object instance)
		{
			this.types.Remove(serviceType);
			this.instances[serviceType] = instance;
		}

		public void Remove(Type serviceType)
		{
			this.instances.Remove(serviceType);
			this.types.Remove(serviceType);
		}

		/// <summary>True when the key is registered here or in a parent.</summary>
		public bool CanResolve(Type serviceType)
		{
			return this.FindOwner(serviceType) != null;
		}

		public T Resolve<T>()
		{
			return (T)this.Resolve(typeof(T));
		}

		public object Resolve(Type serviceType)
		{
			IocContainer owner = this.FindOwner(serviceType);
			if (owner == null)
				throw new InvalidOperationException("Service is not registered: " + serviceType.FullName);
			return owner.GetOwn(serviceType);
		}

		public T TryResolve<T>() where T : class
		{
			return this.TryResolve(typeof(T)) as T;
		}

		public object TryResolve(Type serviceType)
		{
			IocContainer owner = this.FindOwner(serviceType);
			return owner == null ? null : owner.GetOwn(serviceType);
		}

		/// <summary>
		/// Builds an instance of the type with the constructor whose parameters this container can
		/// all supply, preferring the longest one. A parameter asking for the container itself gets
		/// this container.
		/// </summary>
		public object CreateInstance(Type type)
		{
			foreach (ConstructorInfo ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderByDescending(c => c.GetParameters().Length))
			{
				ParameterInfo[] parameters = ctor.GetParameters();
				if (parameters.All(p => this.CanSupply(p.ParameterType)))
					return ctor.Invoke(parameters.Select(p => this.Supply(p.ParameterType)).ToArray());
			}
			throw new InvalidOperationException("No constructor of " + type.FullName + " can be satisfied.");
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
				return;
			// Only what this container built is disposed; registered instances belong to their owner.
			foreach (IDisposable disposable in this.created.OfType<IDisposable>().Reverse())
				disposable.Dispose();
			this.created.Clear();
			this.instances.Clear();
			this.types.Clear();
		}

		private bool CanSupply(Type type)
		{
			return type.IsInstanceOfType(this) || this.CanResolve(type);
		}

		private object Supply(Type type)
		{
			return type.IsInstanceOfType(this) ? this : this.Resolve(type);
		}

		private IocContainer FindOwner(Type serviceType)
		{
			for (IocContainer c = this; c != null; c = c.parent)
			{
				if (c.instances.ContainsKey(serviceType) || c.types.ContainsKey(serviceType))
					return c;
			}
			return null;
		}

		private object GetOwn(Type serviceType)
		{
			object instance;
			if (this.instances.TryGetValue(serviceType, out instance))
				return instance;
			instance = this.CreateInstance(this.types[serviceType]);
			this.types.Remove(serviceType);
			this.instances[serviceType] = instance;
			this.created.Add(instance);
			return instance;
		}
	}
}
