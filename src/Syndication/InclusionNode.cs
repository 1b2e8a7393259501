/*
 * A tree of element names that selects which members the writers include.
 */
using System;
using System.Collections.Generic;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// A tree of element names that selects which members are written. A member whose name has a child
    /// node is written (and the child node governs its own members); any other member is written when it
    /// is included by default and its precedence is within the node's threshold.
    /// </summary>
    public class InclusionNode
    {
        private readonly string _strName;
        private readonly Dictionary<string, InclusionNode> _oChildren = new Dictionary<string, InclusionNode>();
        private int _iPrecedence = int.MaxValue;

        /// <summary>Creates a root node.</summary>
        public InclusionNode() : this(null)
        {
        }

        /// <summary>Creates a node for the named element.</summary>
        public InclusionNode(string name)
        {
            _strName = name;
        }

        /// <summary>Gets the element name.</summary>
        public string Name
        {
            get { return _strName; }
        }

        /// <summary>
        /// Members with a higher precedence are left out unless selected by a child node.
        /// </summary>
        public int Precedence
        {
            get { return _iPrecedence; }
            set { _iPrecedence = value; }
        }

        /// <summary>
        /// Returns the child node of that name, creating it when absent.
        /// </summary>
        public InclusionNode Add(string name)
        {
            InclusionNode child;
            if (!_oChildren.TryGetValue(name, out child))
            {
                child = new InclusionNode(name);
                _oChildren[name] = child;
            }
            return child;
        }

        /// <summary>Returns the child node of that name, or null.</summary>
        public InclusionNode GetChild(string name)
        {
            InclusionNode child;
            return _oChildren.TryGetValue(name, out child) ? child : null;
        }
    }
}
