// Stands in for the ANTLR 2 C# runtime: only the members the generated parsers call.
using System;
using antlr.collections;

namespace antlr
{
	public class ASTFactory
	{
		private Type _nodeType = typeof(CommonAST);

		public virtual AST create(IToken tok)
		{
			if (tok == null)
				return null;
			AST t = (AST)Activator.CreateInstance(_nodeType);
			t.initialize(tok);
			return t;
		}

		public virtual void addASTChild(ref ASTPair currentAST, AST child)
		{
			if (child == null)
				return;
			if (currentAST.root == null)
				currentAST.root = child;
			else if (currentAST.child == null)
				currentAST.root.setFirstChild(child);
			else
				currentAST.child.setNextSibling(child);
			currentAST.child = child;
			currentAST.advanceChildToEnd();
		}

		public virtual void makeASTRoot(ref ASTPair currentAST, AST root)
		{
			if (root == null)
				return;
			root.addChild(currentAST.root);
			currentAST.child = currentAST.root;
			currentAST.advanceChildToEnd();
			currentAST.root = root;
		}

		/// <summary>
		/// Empty in this stub, so every node is created as the single type set by setASTNodeType;
		/// the ANTLR runtime sizes its table of per-token-type node classes here.
		/// </summary>
		public virtual void setMaxNodeType(int n)
		{
		}

		/// <summary>Nodes are created of the named type, looked up in every loaded assembly.</summary>
		public virtual void setASTNodeType(string typeName)
		{
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(typeName);
				if (type != null)
				{
					_nodeType = type;
					return;
				}
			}
			throw new ArgumentException("Unknown AST node type: " + typeName);
		}
	}
}
