namespace Devart.FolderCompare
{
	using System;

	/// <summary>
	/// Represents comparison named folder.
	/// </summary>
	public class ComparedFolder : IEquatable<ComparedFolder>
	{
		private string _path;
		private string _title;

		/// <summary>
		/// Initializes a new instance of the <see cref="ComparedFolder"/> class.
		/// </summary>
		public ComparedFolder()
			: this(string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ComparedFolder"/> class.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <param name="title">The title.</param>
		public ComparedFolder(string path, string title)
		{
			this.Path = path;
			this._title = title;
		}

		/// <summary>
		/// Gets an empty ComparedFolder instance.
		/// </summary>
		/// <value>The empty ComparedFolder instance.</value>
		public static ComparedFolder Empty
		{
			get
			{
				return new ComparedFolder();
			}
		}

		/// <summary>
		/// Gets or sets the path with '\' symbol at the end.
		/// </summary>
		/// <value>The path.</value>
		public string Path
		{
			get
			{
				return this._path;
			}
			set
			{
				this._path = value;
				// A trailing backslash is appended to every non-empty path, so "C:\\a" and
				// "C:\\a\\" compare equal; null or empty paths are kept as they are.
				const string divider = "\\";
				if (!String.IsNullOrEmpty(this._path) && !this._path.EndsWith(divider))
					this._path += divider;
			}
		}

		public string Title
		{
			get
			{
				return this._title;
			}
			set
			{
				this._title = value;
			}
		}

		#region == and != operators

		/// <summary>
		/// Implements the operator ==.
		/// </summary>
		/// <param name="first">The first operand.</param>
		/// <param name="second">The second operand.</param>
		/// <returns>The result of the operator.</returns>
		public static bool operator ==(ComparedFolder first, ComparedFolder second)
		{
			if ((object)first == null)
			{
				return (object)second == null;
			}
			else
			{
				return first.Equals(second);
			}
		}

		/// <summary>
		/// Implements the operator !=.
		/// </summary>
		/// <param name="first">The first operand.</param>
		/// <param name="second">The second operand.</param>
		/// <returns>The result of the operator.</returns>
		public static bool operator !=(ComparedFolder first, ComparedFolder second)
		{
			return !(first == second);
		}
		#endregion
		
		#region IEquatable<ComparedFolder> Members
		/// <summary>
		/// Determines whether the specified <see cref="Object"/> is equal to the current <see cref="Object"/>.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>
		/// <b>true</b> if the specified object is equal to the current object; otherwise, <b>false</b>.
		/// </returns>
		public override bool Equals(object obj)
		{
			return this.Equals(obj as ComparedFolder);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Throws if the title is null, since only the path is normalised.
			return this._path.GetHashCode() ^ this._title.GetHashCode();
		}
		/// <summary>
		/// Equalses the specified other.
		/// </summary>
		/// <param name="other">The other.</param>
		/// <returns></returns>
		public bool Equals(ComparedFolder other)
		{
			// Return true if values are equal and false if differnt
			return other != null && this._path == other.Path && this._title == other.Title;
		}
		#endregion
	}
}
