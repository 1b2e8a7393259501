// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using antlr.collections;

namespace antlr
{
	/// <summary>Root and last child of the subtree a rule is building.</summary>
	public struct ASTPair
	{
		public AST root;
		public AST child;

		/// <summary>Moves child along its next-sibling links to the last one.</summary>
		internal void advanceChildToEnd()
		{
			if (child != null)
				while (child.getNextSibling() != null)
					child = child.getNextSibling();
		}
	}
}
