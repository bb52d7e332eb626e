using System;
using System.Collections.Generic;

namespace Devart.Common
{
	/// <summary>
	/// One shared options object per options type, created on first request; once an options file
	/// is loaded, each takes its saved values.
	/// </summary>
	public sealed class OptionsStorage
	{
		private readonly Dictionary<Type, object> options = new Dictionary<Type, object>();
		private OptionsFile file;

		public T GetOptions<T>() where T : class, new()
		{
			lock (this.options)
			{
				object value;
				if (!this.options.TryGetValue(typeof(T), out value))
				{
					value = new T();
					if (this.file != null)
						this.file.Read(typeof(T).FullName, value);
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

		/// <summary>The options made so far, and those made later, take their values saved in the file.</summary>
		public void Load(OptionsFile file)
		{
			lock (this.options)
			{
				this.file = file;
				foreach (KeyValuePair<Type, object> pair in this.options)
					file.Read(pair.Key.FullName, pair.Value);
			}
		}

		public void Save(OptionsFile file)
		{
			lock (this.options)
			{
				foreach (KeyValuePair<Type, object> pair in this.options)
					file.Write(pair.Key.FullName, pair.Value);
			}
		}
	}
}
