namespace Devart.FolderCompare
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Xml.Serialization;

	using Devart.Common;

	/// <summary>
	/// Represents base node in the comparison.
	/// </summary>
	public abstract class CompareNode
	{
		private string _name;
		private CompareNode _parentNode;
		private DateTime _modifiedDate;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompareNode"/> class.
		/// </summary>
		/// <param name="name">Node name.</param>
		public CompareNode(string name)
		{
			this._name = name;
			this._modifiedDate = DateTime.MinValue;
		}

		/// <summary>
		/// Gets the parent node.
		/// </summary>
		/// <value>The parent node.</value>
		public CompareNode ParentNode
		{
			get { return this._parentNode; }
		}
		internal void SetParent(CompareNode node)
		{
			this._parentNode = node;
		}

		/// <summary>
		/// Gets the node name.
		/// </summary>
		/// <value>The node name.</value>
		public string Name
		{
			get { return this._name; }
		}
		internal void Rename(string name)
		{
			this._name = name;
		}

		/// <summary>
		/// Gets or sets the date and time node data was modified.
		/// </summary>
		/// <value>The date and time node data was modified.</value>
		public DateTime ModifiedDate
		{
			get { return this._modifiedDate; }
			set { this._modifiedDate = value; }
		}

		#region IEquatable<IFileNode> Members

		/// <summary>
		/// Implements the operator ==.
		/// </summary>
		/// <param name="first">The first operand.</param>
		/// <param name="second">The second operand.</param>
		/// <returns>The result of the operator.</returns>
		public static bool operator ==(CompareNode first, CompareNode second)
		{
			// fastest way to check reference equality
			if (ReferenceEquals(first, second))
			{
				return true;
			}

			// Ensure that "first" isn't null
			if (((object)first) == null)
			{
				return false;
			}

			if (((object)second) == null)
			{
				return false;
			}

			return first.Equals(second);
		}

		/// <summary>
		/// Implements the operator !=.
		/// </summary>
		/// <param name="first">The first operand.</param>
		/// <param name="second">The second operand.</param>
		/// <returns>The result of the operator.</returns>
		public static bool operator !=(CompareNode first, CompareNode second)
		{
			return !(first == second);
		}
		#endregion

		/// <summary>
		/// Creates comparison node.
		/// </summary>
		/// <param name="isFolder">Indicates whether created node is folder.</param>
		/// <param name="name">Node name.</param>
		/// <param name="containerNode">Container node. Used to add created node to it.</param>
		/// <param name="infoProvider">Node info provider.</param>
		/// <returns>Created comparison node.</returns>
		public static CompareNode Create(bool isFolder, string name, CompareNode containerNode, INodeInfoProvider infoProvider)
		{
			CompareNode result = null;
			if (isFolder)
			{
				result = new FolderNode(name);
			}
			else
			{
				result = new FileNode(name);
			}

			// Only folder containers receive children; the parent is set before the node is added
			// to the list.
			if (containerNode is IFolderNode)
			{
				result.SetParent(containerNode);
				((IFolderNode)containerNode).Children.Add(result);
			}

			// Without an info provider the node keeps MinValue as its modified date.
			if (infoProvider != null)
			{
				infoProvider.CheckNodeModifiedDate(result);

				if (result is IFileNode)
				{
					infoProvider.CheckFileNodeLength(result as IFileNode);
				}
			}
			return result;
		}

		/// <summary>
		/// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>.
		/// </summary>
		/// <param name="obj">The object to compare with the current object.</param>
		/// <returns>
		/// <c>true</c> if the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			CompareNode otherFile = obj as CompareNode;
			if (otherFile != null)
			{
				// Nodes are equal when both are folders or both are not and their names match by
				// path rules, so equal nodes can sit in different parents.
				return otherFile is IFolderNode == this is IFolderNode &&
					PathHelper.PathsAreEqual(otherFile.Name, this.Name);
			}

			return base.Equals(obj);
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			// The hash ignores name case so names that PathsAreEqual treats as equal share a hash.
			return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Name) ^ (this is IFolderNode).GetHashCode();
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return this.Name;
		}
	}
}
