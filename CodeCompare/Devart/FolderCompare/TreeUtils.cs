/*
 * Generic tree queries over any reference type. Nodes are reached only through an ITreeAdapter, so
 * the same code serves any node model. Nodes are matched by reference through the NodeKey wrapper,
 * which every set and dictionary here uses as its key. Ancestor searches walk GetParent until it
 * returns null and never count the starting node as its own ancestor, while GetAllContainers walks
 * downward through GetChildren.
 */
using System;
using System.Collections.Generic;

namespace Devart.FolderCompare
{
    public static class TreeUtils
    {
        /// <summary>
        /// Returns the topmost ancestor, or null when the node has no parent; for A above B above
        /// C, GetRoot(C) gives A and GetRoot(A) gives null.
        /// </summary>
        public static T GetRoot<T>(T node, ITreeAdapter<T> treeAdapter) where T : class
        {
            T res = null;
            for (T parent = treeAdapter.GetParent(node);
                parent != null;
                parent = treeAdapter.GetParent(parent))
            {
                res = parent;
            }
            return res;
        }

        /// <summary>
        /// Finds the deepest node that is a strict ancestor of every given node. Each ancestor is
        /// counted once for every child whose parent chain passes through it, and ancestors counted
        /// childNodes.Count times become candidates. Example: C1 and C2 under P, which is under R,
        /// give P=2 and R=2; R is then dropped as P's ancestor, so P is returned. Null or empty
        /// input returns null.
        /// </summary>
        public static T FindCommonAncestor<T>(ICollection<T> childNodes, ITreeAdapter<T> treeAdapter) where T : class
        {
            T res = null;
            if ((childNodes != null) &&
                (childNodes.Count > 0))
            {
                var nodeTable = new Dictionary<NodeKey<T>, NodeCounter<T>>();
                foreach (T childItem in childNodes)
                {
                    for (T parent = treeAdapter.GetParent(childItem);
                        parent != null;
                        parent = treeAdapter.GetParent(parent))
                    {
                        // Holds the top ancestor reached by the last walk that found any parent.
                        // It is the result whenever no single candidate survives, and it stays
                        // null if no child has a parent.
                        res = parent;
                        var nodeKey = new NodeKey<T>(parent);
                        NodeCounter<T> nodeInfo;
                        if (!nodeTable.TryGetValue(nodeKey, out nodeInfo))
                        {
                            nodeInfo = new NodeCounter<T>(parent);
                            nodeTable.Add(nodeKey, nodeInfo);
                        }
                        nodeInfo.Count++;
                    }
                }
                if (nodeTable.Count > 0)
                {
                    var candidates = new HashSet<NodeKey<T>>();
                    foreach (NodeCounter<T> nodeInfo in nodeTable.Values)
                    {
                        if (nodeInfo.Count == childNodes.Count)
                        {
                            candidates.Add(new NodeKey<T>(nodeInfo.Node2));
                        }
                    }
                    // Every candidate that is an ancestor of another candidate is removed, leaving
                    // the lowest shared ancestor.
                    var excludeSet = new HashSet<NodeKey<T>>();
                    foreach (NodeKey<T> key in candidates)
                    {
                        for (T parent = treeAdapter.GetParent(key.Node);
                            parent != null;
                            parent = treeAdapter.GetParent(parent))
                        {
                            excludeSet.Add(new NodeKey<T>(parent));
                        }
                    }
                    foreach (NodeKey<T> key in excludeSet)
                    {
                        candidates.Remove(key);
                    }
                    if (candidates.Count == 1)
                    {
                        foreach (NodeKey<T> key in candidates)
                        {
                            T commonAncestor = key.Node;
                            return commonAncestor;
                        }
                    }
                }

            }
            return res;
        }

        public static NodeKey<T> GetNodeKey<T>(T node) where T : class
        {
            return new NodeKey<T>(node);
        }

        /// <summary>
        /// Builds a reference-identity set, as used by FindNearestParent and FindDistantentParent.
        /// </summary>
        public static HashSet<NodeKey<T>> GetSet<T>(ICollection<T> nodes) where T : class
        {
            var res = new HashSet<NodeKey<T>>();
            foreach (T node in nodes)
            {
                res.Add(new NodeKey<T>(node));
            }
            return res;
        }

        /// <summary>
        /// Like GetSet, but keeps only the nodes for which the predicate returns true.
        /// </summary>
        public static HashSet<NodeKey<T>> GetSubSet<T>(ICollection<T> nodes, Predicate<T> predicate) where T : class
        {
            var res = new HashSet<NodeKey<T>>();
            foreach (T node in nodes)
            {
                if (predicate(node))
                {
                    res.Add(new NodeKey<T>(node));
                }
            }
            return res;
        }

        /// <summary>
        /// Walks upward from the node's parent and returns the first ancestor found in parentNodes,
        /// or null when the set is empty or no ancestor matches.
        /// </summary>
        public static T FindNearestParent<T>(T childNode, HashSet<NodeKey<T>> parentNodes, ITreeAdapter<T> treeAdapter) where T : class
        {
            if (parentNodes.Count > 0)
            {
                for (T parent = treeAdapter.GetParent(childNode);
                    parent != null;
                    parent = treeAdapter.GetParent(parent))
                {
                    if (parentNodes.Contains(new NodeKey<T>(parent)))
                    {
                        return parent;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the whole chain to the root and keeps the last match, so it returns the topmost
        /// ancestor in parentNodes; with P under R and both in the set, it returns R.
        /// </summary>
        public static T FindDistantentParent<T>(T childNode, HashSet<NodeKey<T>> parentNodes, ITreeAdapter<T> treeAdapter) where T : class
        {
            T res = null;
            if (parentNodes.Count > 0)
            {
                for (T parent = treeAdapter.GetParent(childNode);
                    parent != null;
                    parent = treeAdapter.GetParent(parent))
                {
                    if (parentNodes.Contains(new NodeKey<T>(parent)))
                    {
                        res = parent;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Collects each given container and every container below it, once each by reference;
        /// non-container nodes are skipped together with their children.
        /// </summary>
        public static List<T> GetAllContainers<T>(ICollection<T> nodes, ITreeAdapter<T> treeAdapter) where T : class
        {
            var set = new HashSet<NodeKey<T>>();
            foreach (T node in nodes)
            {
                FillContainers(set, node, treeAdapter);
            }
            var lst = new List<T>(set.Count);
            foreach (NodeKey<T> key in set)
            {
                lst.Add(key.Node);
            }
            return lst;
        }

        /// <summary>
        /// Recursion stops at a non-container, so GetChildren is only called on containers.
        /// </summary>
        private static void FillContainers<T>(HashSet<NodeKey<T>> set, T node, ITreeAdapter<T> treeAdapter) where T : class
        {
            if (treeAdapter.IsContainer(node))
            {
                set.Add(new NodeKey<T>(node));
                var children = treeAdapter.GetChildren(node);
                for (int i = 0; i < children.Count; i++)
                {
                    FillContainers(set, children[i], treeAdapter);
                }
            }
        }

        /// <summary>
        /// Counts how many of the child chains in FindCommonAncestor pass through one ancestor.
        /// </summary>
        private sealed class NodeCounter<T> where T : class
        {
            public readonly T Node2;
            public int Count;

            public NodeCounter(T node)
            {
                Node2 = node;
            }
        }

        /// <summary>
        /// Wraps a node so that hash-based collections match it by reference identity, not by any
        /// Equals override on T.
        /// </summary>
        public struct NodeKey<T> : IEquatable<NodeKey<T>> where T : class
        {
            public readonly T Node;

            public NodeKey(T node)
            {
                Node = node;
            }

            public bool Equals(NodeKey<T> other)
            {
                return ReferenceEquals(Node, other.Node);
            }

            /// <summary>
            /// Uses the node's own hash code, and 0 for null; equal keys share one reference, so
            /// they always hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return (Node != null) ? Node.GetHashCode() : 0;
            }
        }
    }
}
