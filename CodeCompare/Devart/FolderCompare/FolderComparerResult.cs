/*
 * Forms a tree of comparison results: each node pairs a source and a target CompareNode, either of
 * which may be absent, with a ComparisonState, and acts as the list of its own children. Add and
 * Insert set the child's Parent to this node, while Remove, RemoveAt and Clear reset it to null,
 * so Parent tracks membership when children are changed through those calls. Equality is by value,
 * and the list lookups Contains, IndexOf and Remove rely on it.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

#endregion

namespace Devart.FolderCompare
{
  public class FolderComparerResult : IEnumerable<FolderComparerResult>, IList<FolderComparerResult>
  {
    #region Fields

    private readonly List<FolderComparerResult> nodes;
    private ComparisonState state;
    private CompareNode sourceNode;
    private CompareNode targetNode;
    private FolderComparerResult parent;
    #endregion

    #region Constructors

    public FolderComparerResult(CompareNode sourceNode, CompareNode targetNode, ComparisonState state)
    {
      // At least one side must exist; a result with neither side has nothing to name or compare.
      if (sourceNode == null && targetNode == null)
        throw new ArgumentNullException("sourceNode, targetNode");

      // When both sides exist they must both be folders or both be non-folders; pairing a folder
      // node with a non-folder node throws ArgumentException.
      if (sourceNode != null && targetNode != null && (sourceNode is IFolderNode) != (targetNode is IFolderNode))
        throw new ArgumentException("Non-homogeneous nodes passed to FolderComparerResult constructor");

      nodes = new List<FolderComparerResult>();
      Parent = null;
      SourceNode = sourceNode;
      TargetNode = targetNode;
      State = state;
    }
    #endregion
        
    #region Public properties

    public bool HasChildren { get { return Count > 0; } }

    public bool IsFolder { get { return (this.sourceNode is IFolderNode || this.targetNode is IFolderNode); } }

    public ComparisonState State
    {
      get { return state; }
      set { state = value; }
    }

    public CompareNode SourceNode
    {
      get { return sourceNode; }
      set { sourceNode = value; }
    }

    public CompareNode TargetNode
    {
      get { return targetNode; }
      set { targetNode = value; }
    }

    public FolderComparerResult Parent
    {
      get { return parent; }
      set { parent = value; }
    }

    /// <summary>
    /// True when either side is a WaitNode.
    /// </summary>
    public bool IsWaitResult { get { return this.sourceNode is WaitNode || this.targetNode is WaitNode; } }
    #endregion

    #region Private members

    private List<FolderComparerResult> GetList()
    {
      return nodes;
    }
    #endregion
                
    #region Public methods

    /// <summary>
    /// Depth-first search: it checks the direct children first, then recurses into each child's
    /// subtree in order. Matching uses Equals, so a different instance with the same nodes and
    /// state counts as found.
    /// </summary>
    public bool ContainsInDepth(FolderComparerResult result)
    {
      if (Contains(result))
        return true;

      foreach (FolderComparerResult fcr in this)
        if (fcr.ContainsInDepth(result))
          return true;

      return false;
    }

    public CompareNode GetNode(bool isSource)
    {
      return isSource ? SourceNode : TargetNode;
    }

    public void SetNode(bool isSource, CompareNode node)
    {
      if (isSource)
        SourceNode = node;
      else
        TargetNode = node;
    }
    #endregion

    #region Overrides

    public static bool operator ==(FolderComparerResult first, FolderComparerResult second)
    {
      // Casting to object makes these reference comparisons; comparing the typed operands with ==
      // would call this operator again and recurse without end.
      if ((object)first == (object)second)
        return true;

      if ((object)first == null)
        return false;

      if ((object)second == null)
        return false;

      return first.Equals(second);
    }

    public static bool operator !=(FolderComparerResult first, FolderComparerResult second)
    {
      return !(first == second);
    }

    public override bool Equals(object obj)
    {
      FolderComparerResult result = obj as FolderComparerResult;
      // Two results are equal when their source nodes, target nodes and states all match, with the
      // nodes compared by CompareNode's == operator; other objects fall back to base.Equals.
      if (result != null)
        return (SourceNode == result.SourceNode && TargetNode == result.TargetNode && State == result.State);

      return base.Equals(obj);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    public override string ToString()
    {
      if (SourceNode != null && TargetNode != null)
        return string.Format("{0} - {1} ({2})", SourceNode.Name, TargetNode.Name, State);
      else if (SourceNode != null)
        return string.Format("{0} ({1})", SourceNode.Name, State);
      else if (TargetNode != null)
        return string.Format("{0} ({1})", TargetNode.Name, State);
      else
        return base.ToString();
    }
    #endregion

    #region IEnumerable<FolderComparerResult> Members

    public IEnumerator<FolderComparerResult> GetEnumerator()
    {
      return GetList().GetEnumerator();
    }
    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      // The non-generic enumerator walks an array copy, so the list may change during that
      // enumeration; the generic GetEnumerator above walks the live List, which throws if the list
      // changes mid-enumeration.
      return GetList().ToArray().GetEnumerator();
    }
    #endregion

    #region IList<FolderComparerResult> Members

    public FolderComparerResult this[int index]
    {
      get { return GetList()[index]; }
      // The setter replaces the entry without changing the Parent of either the old or the new
      // item.
      set { GetList()[index] = value; }
    }

    public int IndexOf(FolderComparerResult item)
    {
      return GetList().IndexOf(item);
    }

    public void Insert(int index, FolderComparerResult item)
    {
      // Parent is set before the item enters the list; an item already under another parent is not
      // removed from that parent's list.
      item.Parent = this;
      GetList().Insert(index, item);
    }

    public void RemoveAt(int index)
    {
      // Parent is cleared while the item can still be reached by index, before it is removed.
      GetList()[index].Parent = null;
      GetList().RemoveAt(index);
    }

    public int Count
    {
      get { return GetList().Count; }
    }

    public bool IsReadOnly
    {
      get { return true; }
    }

    public void Add(FolderComparerResult item)
    {
      item.Parent = this;
      GetList().Add(item);
    }

    public void Clear()
    {
      foreach (FolderComparerResult fcr in GetList())
        fcr.Parent = null;

      GetList().Clear();
    }

    /// <summary>
    /// List.Contains uses EqualityComparer&lt;T&gt;.Default, which here calls the overridden
    /// Equals(object).
    /// </summary>
    public bool Contains(FolderComparerResult item)
    {
      return GetList().Contains(item);
    }

    public void CopyTo(FolderComparerResult[] array, int arrayIndex)
    {
      GetList().CopyTo(array, arrayIndex);
    }

    public bool Remove(FolderComparerResult item)
    {
      item.Parent = null;
      return GetList().Remove(item);
    }
    #endregion
  }
}
