using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Devart.Common
{
	/// <summary>
	/// Option values kept in one plain text file, a line "section/name=value" each; a value is the
	/// invariant text of its type's converter. Save writes the values read and set so far.
	/// </summary>
	public sealed class OptionsFile
	{
		private readonly string path;
		private readonly SortedDictionary<string, string> lines = new SortedDictionary<string, string>(StringComparer.Ordinal);

		public OptionsFile(string path)
		{
			this.path = path;
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path))
			{
				int separator = line.IndexOf('=');
				if (separator > 0)
					this.lines[line.Substring(0, separator)] = line.Substring(separator + 1);
			}
		}

		/// <summary>The saved value as the type given; false when none is saved or its text does not convert.</summary>
		public bool TryGetValue(string section, string name, Type type, out object value)
		{
			value = null;
			string text;
			if (!this.lines.TryGetValue(section + "/" + name, out text))
				return false;
			try
			{
				value = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>Keeps the value; a null one removes the saved value.</summary>
		public void SetValue(string section, string name, object value)
		{
			if (value == null)
				this.lines.Remove(section + "/" + name);
			else
				this.lines[section + "/" + name] = TypeDescriptor.GetConverter(value).ConvertToInvariantString(value);
		}

		/// <summary>Sets the public read/write properties of the options object to their saved values.</summary>
		public void Read(string section, object options)
		{
			foreach (PropertyInfo property in GetProperties(options))
			{
				object value;
				if (this.TryGetValue(section, property.Name, property.PropertyType, out value))
					property.SetValue(options, value, null);
			}
		}

		/// <summary>Keeps the values of the public read/write properties of the options object.</summary>
		public void Write(string section, object options)
		{
			foreach (PropertyInfo property in GetProperties(options))
				this.SetValue(section, property.Name, property.GetValue(options, null));
		}

		public void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(this.path));
			File.WriteAllLines(this.path, this.lines.Select(pair => pair.Key + "=" + pair.Value));
		}

		private static IEnumerable<PropertyInfo> GetProperties(object options)
		{
			return options.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);
		}
	}
}
