using System;
using System.Collections.Generic;

namespace Devart.Common
{
	/// <summary>One shared options object per options type, created on first request.</summary>
	public sealed class OptionsStorage
	{
		private readonly Dictionary<Type, object> options = new Dictionary<Type, object>();

		public T GetOptions<T>() where T : class, new()
		{
			lock (this.options)
			{
				object value;
				if (!this.options.TryGetValue(typeof(T), out value))
				{
					value = new T();
					this.options.Add(typeof(T), value);
				}
				return (T)value;
			}
		}

		/// <summary>With copy set, a copy of the shared object that can be changed on its own.</summary>
		public T GetOptions<T>(bool copy) where T : class, new()
		{
			T shared = GetOptions<T>();
			ICloneable cloneable = shared as ICloneable;
			return copy && cloneable != null ? (T)cloneable.Clone() : shared;
		}
	}
}
