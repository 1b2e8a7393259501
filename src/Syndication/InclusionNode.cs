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
        private readonly string _sName;
        private readonly Dictionary<string, InclusionNode> _oChildren = new Dictionary<string, InclusionNode>();
        private int _iPrecedence = int.MaxValue;

        public InclusionNode() : this(null)
        {
        }

        public InclusionNode(string name)
        {
            _sName = name;
        }

        public string Name
        {
            get { return _sName; }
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

        public InclusionNode GetChild(string name)
        {
            InclusionNode child;
            return _oChildren.TryGetValue(name, out child) ? child : null;
        }
    }
}
