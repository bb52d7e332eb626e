using System.Collections.Generic;
using Devart.Common;

namespace Devart.Shell.Studio
{
	/// <summary>
	/// An option group held in memory: each option has a default, and a value once set. An option
	/// never added reads as null. The values set can be kept in an options file and read back as
	/// the types of their defaults.
	/// </summary>
	public class StudioShellOptionGroup : IOptionGroup
	{
		private readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		/// <summary>Starts with the shell's comparison options: the memory check is on.</summary>
		public StudioShellOptionGroup()
		{
			this.AddOption(Compare.ComparisonOptions.IgnoreMemorySafetyCheckName, false);
			this.AddOption(Compare.ComparisonOptions.MinimumFileSizeToOptimalOptionsName, 524288);
		}

		public object GetValue(string name)
		{
			object value;
			if (this.values.TryGetValue(name, out value))
				return value;
			return this.GetDefaultValue(name);
		}

		public object GetDefaultValue(string name)
		{
			object value;
			this.defaults.TryGetValue(name, out value);
			return value;
		}

		public void SetValue(string name, object value)
		{
			this.values[name] = value;
		}

		protected void AddOption(string name, object defaultValue)
		{
			this.defaults[name] = defaultValue;
		}

		protected void ChangeDefaultValue(string name, object defaultValue)
		{
			this.defaults[name] = defaultValue;
		}

		internal void Read(OptionsFile file, string section)
		{
			foreach (KeyValuePair<string, object> pair in this.defaults)
			{
				object value;
				if (pair.Value != null && file.TryGetValue(section, pair.Key, pair.Value.GetType(), out value))
					this.values[pair.Key] = value;
			}
		}

		internal void Write(OptionsFile file, string section)
		{
			foreach (KeyValuePair<string, object> pair in this.values)
				file.SetValue(section, pair.Key, pair.Value);
		}

		/// <summary>Copies the values (not the defaults) of another group into this one.</summary>
		internal void CopyValuesFrom(StudioShellOptionGroup other)
		{
			this.values.Clear();
			foreach (KeyValuePair<string, object> pair in other.values)
				this.values[pair.Key] = pair.Value;
		}
	}
}
