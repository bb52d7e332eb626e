namespace Devart.FolderCompare
{
	using System;

	using Devart.Shell.Compare;
	using Devart.Common.IoC;

	/// <summary>
	/// Holds the folder pair of one comparison and an optional close callback; equality and hashing
	/// use only the two folders, never the handler.
	/// </summary>
	public class ComparedArgs : IEquatable<ComparedArgs>
	{
		private readonly CodeCompareCloseHandler _closeHandler;

		private ComparedFolder _sourceComparedFolder;
		private ComparedFolder _targetComparedFolder;

		/// <summary>
		/// Initializes a new instance of the <see cref="ComparedArgs"/> class.
		/// </summary>
		public ComparedArgs()
			: this(null, ComparedFolder.Empty, ComparedFolder.Empty)
		{
		}

		public ComparedArgs(CodeCompareCloseHandler closeHandler, ComparedFolder sourceComparedFolder, ComparedFolder targetComparedFolder)
		{
			this._sourceComparedFolder = sourceComparedFolder;
			this._targetComparedFolder = targetComparedFolder;
			this._closeHandler = closeHandler;
		}

		/// <summary>
		/// Gets an empty ComparedArgs instance.
		/// </summary>
		/// <value>The empty ComparedArgs instance.</value>
		public static ComparedArgs Empty
		{
			get 
			{
				return new ComparedArgs();
			}
		}

		/// <summary>
		/// Gets or sets the source compared folder.
		/// </summary>
		/// <value>The source compared folder.</value>
		public ComparedFolder SourceComparedFolder
		{
			get
			{
				return _sourceComparedFolder;
			}
			set
			{
				this._sourceComparedFolder = value;
			}
		}

		/// <summary>
		/// Gets or sets the target compared folder.
		/// </summary>
		/// <value>The target compared folder.</value>
		public ComparedFolder TargetComparedFolder
		{
			get
			{
				return _targetComparedFolder;
			}
			set
			{
				this._targetComparedFolder = value;
			}
		}

		#region == and != operators

		/// <summary>
		/// Implements the operator ==.
		/// </summary>
		/// <param name="first">The first operand.</param>
		/// <param name="second">The second operand.</param>
		/// <returns>The result of the operator.</returns>
		public static bool operator ==(ComparedArgs first, ComparedArgs second)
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
		public static bool operator !=(ComparedArgs first, ComparedArgs second)
		{
			return !(first == second);
		}

		/// <summary>
		/// Calls close compare event.
		/// </summary>
		public void OnCloseCompare()
		{
			if (this._closeHandler != null)
			{
				this._closeHandler(this, new CodeCompareCloseEventArgs());
			}
		}

		#endregion
		
		#region IEquatable<ComparedArgs> Members

		/// <summary>
		/// Determines whether the specified <see cref="Object"/> is equal to the current <see cref="Object"/>.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>
		/// <b>true</b> if the specified object is equal to the current object; otherwise, <b>false</b>.
		/// </returns>
		public override bool Equals(object obj)
		{
			return this.Equals(obj as ComparedArgs);
		}

		/// <summary>
		/// Serves as a hash function for a particular type.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Both folders are non-null for instances built through Empty or the default
			// constructor; a null folder passed in throws here.
			return this._sourceComparedFolder.GetHashCode() ^ this._targetComparedFolder.GetHashCode();
		}

		public bool Equals(ComparedArgs other)
		{
			// other != null goes through the overloaded operator, which casts to object first, so
			// it does not recurse.
			return other != null && (this._sourceComparedFolder == other.SourceComparedFolder && this._targetComparedFolder == other.TargetComparedFolder);
		}
		#endregion
	}
}
