/*
 * Walks an ANTLR tree of operator, list and literal nodes and turns it into IExpression objects
 * that carry source spans. expressions is the list rule: it flattens COMMA and SEMICOLON nodes
 * into one array, using Merge to join the arrays from both branches. expression is the single-node
 * rule: it switches on the node's token type, recurses into the children in order and builds the
 * matching expression class. The two rules share the inherited retTree_ field, which each call
 * sets to the node that follows what it consumed, so a caller must read it right after every call
 * before making the next one. A RecognitionException inside a rule is reported and skipped, and
 * that rule then returns null.
 */
namespace Sage.Common.Expressions
{
	using antlr;
	using AST = antlr.collections.AST;
	
	/// <summary>
	/// Tree parser for expression trees. The token numbering below must match the numbering of
	/// whatever built the tree, because every switch compares node types against these constants.
	/// </summary>
	public class ExpressionsTreeParser : antlr.TreeParser
	{
		public new const int EOF = 1;
		public new const int NULL_TREE_LOOKAHEAD = 3;
		public const int COMMA = 4;
		public const int SEMICOLON = 5;
		public const int QUESTION = 6;
		/// <summary>
		/// Where a construct has numbered variants (OR1/OR2, NE1 to NE3, LE1 to LE3 and so on),
		/// each variant is its own token type, but expression maps all of them to the same
		/// expression class.
		/// </summary>
		public const int OR1 = 7;
		public const int OR2 = 8;
		public const int AND1 = 9;
		public const int AND2 = 10;
		public const int EQ1 = 11;
		public const int EQ2 = 12;
		public const int NE1 = 13;
		public const int NE2 = 14;
		public const int NE3 = 15;
		public const int LIKE = 16;
		public const int NOTLIKE = 17;
		/// <summary>
		/// IN and NOTIN nodes hold a tested expression followed by a list subtree, unlike the
		/// binary operators, which hold exactly two expression children.
		/// </summary>
		public const int IN = 18;
		public const int NOTIN = 19;
		public const int LESS1 = 20;
		public const int LESS2 = 21;
		public const int LE1 = 22;
		public const int LE2 = 23;
		public const int LE3 = 24;
		public const int GT1 = 25;
		public const int GT2 = 26;
		public const int GE1 = 27;
		public const int GE2 = 28;
		public const int GE3 = 29;
		public const int BETWEEN = 30;
		public const int PLUS = 31;
		public const int MINUS = 32;
		public const int MUL = 33;
		public const int MUL2 = 34;
		public const int DIV = 35;
		public const int DIV2 = 36;
		public const int REM = 37;
		public const int REM2 = 38;
		public const int POW = 39;
		public const int UNARYMINUS = 40;
		public const int NOT1 = 41;
		public const int NOT2 = 42;
		/// <summary>
		/// LPAREN is used as the node type of a parenthesized expression. RPAREN has no case in
		/// either rule.
		/// </summary>
		public const int LPAREN = 43;
		public const int ARROW = 44;
		public const int IDENTIFIER = 45;
		public const int DOLLAR = 46;
		public const int ASSIGN = 47;
		/// <summary>
		/// METHODACCESS and FUNCTIONACCESS are structural node types whose children hold the
		/// target, name and arguments.
		/// </summary>
		public const int METHODACCESS = 48;
		public const int FUNCTIONACCESS = 49;
		public const int NUMBER = 50;
		public const int STRING = 51;
		public const int DATETIME = 52;
		public const int TRUE = 53;
		public const int FALSE = 54;
		public const int NULL = 55;
		public const int RPAREN = 56;
		public const int COLON = 57;
		public const int LBRACE = 58;
		public const int RBRACE = 59;
		/// <summary>
		/// WHITESPACE through QUOTED_WORD have no case in expressions or expression. A node of any
		/// of these types reaches a default branch, throws NoViableAltException, and is reported
		/// and skipped.
		/// </summary>
		public const int WHITESPACE = 60;
		public const int ESCAPE = 61;
		public const int LETTER = 62;
		public const int DIGIT = 63;
		public const int CHAR = 64;
		public const int ID_WORD = 65;
		public const int QUOTED_WORD = 66;
		
		
		/// <summary>
		/// Converts the head subtree through expressions and then defers to the array overload. A
		/// null head becomes a null array, which that overload treats as empty. The call overwrites
		/// retTree_ as a side effect.
		/// </summary>
		public IExpression[] Merge(AST head, AST tail)
		{
			IExpression[] headArray = null;
			if (head != null)
			{
				headArray = expressions(head);
			}
			return Merge(headArray, tail);
		}
		
		/// <summary>
		/// Mirror of the overload above for the tail side. A null tail is never walked and counts
		/// as empty in the final merge.
		/// </summary>
		public IExpression[] Merge(IExpression[] head, AST tail)
		{
			IExpression[] tailArray = null;
			if (tail != null)
			{
				tailArray = expressions(tail);
			}
			return Merge(head, tailArray);
		}
		
		/// <summary>
		/// Head is a subtree and tail is already an array. Only the head is walked, so retTree_
		/// changes only when head is non-null.
		/// </summary>
		public IExpression[] Merge(AST head, IExpression[] tail)
		{
			IExpression[] headArray = null;
			if (head != null)
			{
				headArray = expressions(head);
			}
			return Merge(headArray, tail);
		}
		
		/// <summary>
		/// Concatenates two arrays, head first, and treats a null argument as length zero. The
		/// result is never null: head [a, b] with tail null gives [a, b], and both null give an
		/// empty array.
		/// </summary>
		public IExpression[] Merge(IExpression[] head, IExpression[] tail)
		{
			int headSize = 0;
			int tailSize = 0;
			if (head != null)
			{
				headSize = head.Length;
			}
			if (tail != null)
			{
				tailSize = tail.Length;
			}
			// Sized for both parts so the tail can be copied in right after the last head element.
			IExpression[] mergedArray = new IExpression[headSize + tailSize];
			if (head != null)
			{
				head.CopyTo(mergedArray, 0);
			}
			if (tail != null)
			{
				// The tail starts at offset headSize, so its elements follow the head with no gap.
				// With head length 2, tail[0] lands at index 2.
				tail.CopyTo(mergedArray, headSize);
			}
			return mergedArray;
		}
		/// <summary>
		/// Installs the token name table so that error reports show readable names rather than bare
		/// type numbers.
		/// </summary>
		public ExpressionsTreeParser()
		{
			tokenNames = tokenNames_;
		}
		
		/// <summary>
		/// Builds the flat argument or item list for a list subtree. A list is binary: a COMMA or
		/// SEMICOLON node has two children, and each child is either one expression or another list
		/// node. The recursion merges them left to right, so COMMA(a, COMMA(b, c)) gives [a] merged
		/// with [b, c], which is [a, b, c]. On a reported error the result is null.
		/// </summary>
		public  IExpression[]  expressions(AST _t) //throws RecognitionException
		{
			 IExpression[] returnArray;
			
			IExpression e = null; IExpression[] list1 = null; IExpression[] list2 = null;
			returnArray = null;
			
			try
			{      // for error handling
				// A null node is replaced with ASTNULL so that the switch can read a Type. Its
				// type, NULL_TREE_LOOKAHEAD, has no case here, so an empty list position throws
				// and is reported.
				if (_t == null) _t = ASTNULL;
				switch ( _t.Type )
				{
					// Every type that can head a single expression. The node is handed to
					// expression and the result is wrapped in a one-element array.
					case QUESTION:
					case OR1:
					case OR2:
					case AND1:
					case AND2:
					case EQ1:
					case EQ2:
					case NE1:
					case NE2:
					case NE3:
					case LIKE:
					case NOTLIKE:
					case IN:
					case NOTIN:
					case LESS1:
					case LESS2:
					case LE1:
					case LE2:
					case LE3:
					case GT1:
					case GT2:
					case GE1:
					case GE2:
					case GE3:
					case BETWEEN:
					case PLUS:
					case MINUS:
					case MUL:
					case MUL2:
					case DIV:
					case DIV2:
					case REM:
					case REM2:
					case POW:
					case UNARYMINUS:
					case NOT1:
					case NOT2:
					case LPAREN:
					case ARROW:
					case IDENTIFIER:
					case DOLLAR:
					case ASSIGN:
					case METHODACCESS:
					case FUNCTIONACCESS:
					case NUMBER:
					case STRING:
					case DATETIME:
					case TRUE:
					case FALSE:
					case NULL:
					{
						e = expression(_t);
						// expression has set retTree_ to the sibling after the node it consumed.
						// Copying it into _t keeps this rule's position in step.
						_t = retTree_;
						// A single expression becomes a list of length one, so callers always get
						// an array whether there was one item or many.
						IExpression[] temp1 = new IExpression[1];temp1[0]=e;returnArray = temp1;
						break;
					}
					case COMMA:
					{
						// The list node is saved so the walk can return to it after descending.
						// Otherwise the rule would resume wherever the children stopped instead of
						// at the list node's next sibling.
						AST __t76 = _t;
						match(_t,COMMA);
						_t = _t.getFirstChild();
						// The first child is walked here. The second walk starts from the retTree_
						// this call leaves behind, which is the first child's next sibling.
						list1=expressions(_t);
						_t = retTree_;
						list2=expressions(_t);
						_t = retTree_;
						_t = __t76;
						_t = _t.getNextSibling();
						// Either half can be null after a reported error. Merge treats a null half
						// as empty, so the other half still comes through.
						returnArray = Merge(list1,list2);
						break;
					}
					// Same shape as the COMMA case. Items joined by semicolons and items joined by
					// commas end up in one array with nothing to tell them apart.
					case SEMICOLON:
					{
						AST __t77 = _t;
						match(_t,SEMICOLON);
						_t = _t.getFirstChild();
						list1=expressions(_t);
						_t = retTree_;
						list2=expressions(_t);
						_t = retTree_;
						_t = __t77;
						_t = _t.getNextSibling();
						returnArray = Merge(list1,list2);
						break;
					}
					default:
					{
						throw new NoViableAltException(_t);
					}
				}
			}
			catch (RecognitionException ex)
			{
				// The error is reported rather than rethrown. Moving to the next sibling lets an
				// enclosing rule carry on past the bad node, and returnArray keeps whatever value
				// it had, usually null.
				reportError(ex);
				if (_t != null) {_t = _t.getNextSibling();}
			}
			// retTree_ is how this rule tells its caller where the walk stopped. Every caller
			// reads it right after the call.
			retTree_ = _t;
			return returnArray;
		}
		
		public  IExpression  expression(AST _t) //throws RecognitionException
		{
			 IExpression expr;
			
			AST inNode = null;
			AST notInNode = null;
			AST neg = null;
			AST not = null;
			AST paren = null;
			AST property = null;
			AST method = null;
			AST methodName = null;
			AST func = null;
			IExpression left = null;IExpression right = null;IExpression diff = null;
			IExpression[] expressionList = null;
			expr = null;
			
			try
			{      // for error handling
				// Same null-to-ASTNULL step as in expressions. A missing node falls to default,
				// throws NoViableAltException, and is reported.
				if (_t == null) _t = ASTNULL;
				switch ( _t.Type )
				{
					// A QUESTION node has three children, which are walked in order and passed in
					// that order. The span runs from the start of the first child to the end of
					// the third.
					case QUESTION:
					{
						// Each case saves its node and restores it after the children. The walk
						// then continues at the operator node's sibling, not at whatever the last
						// child left in retTree_.
						AST __t78 = _t;
						match(_t,QUESTION);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						diff=expression(_t);
						_t = retTree_;
						_t = __t78;
						_t = _t.getNextSibling();
						expr = new TrinaryExpression(left, right, diff, left.StartLine, left.StartCharacter, 
						                                                                     diff.EndLine, diff.EndCharacter);
															                                         
						break;
					}
					// OR1 and OR2 are separate token types but produce the same OrExpression.
					case OR1:
					{
						AST __t79 = _t;
						match(_t,OR1);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t79;
						_t = _t.getNextSibling();
						expr = new OrExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                 right.EndLine, right.EndCharacter);
																                     
						break;
					}
					case OR2:
					{
						AST __t80 = _t;
						match(_t,OR2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t80;
						_t = _t.getNextSibling();
						expr = new OrExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                 right.EndLine, right.EndCharacter);
																                     
						break;
					}
					// AND1 and AND2 both produce AndExpression with the usual left-to-right span.
					case AND1:
					{
						AST __t81 = _t;
						match(_t,AND1);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t81;
						_t = _t.getNextSibling();
						expr = new AndExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                  right.EndLine, right.EndCharacter);
																                      
						break;
					}
					case AND2:
					{
						AST __t82 = _t;
						match(_t,AND2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t82;
						_t = _t.getNextSibling();
						expr = new AndExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                  right.EndLine, right.EndCharacter);
																                      
						break;
					}
					// EQ1 and EQ2 both become EqualsExpression.
					case EQ1:
					{
						AST __t83 = _t;
						match(_t,EQ1);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t83;
						_t = _t.getNextSibling();
						expr = new EqualsExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                        right.EndLine, right.EndCharacter);
																                            
						break;
					}
					case EQ2:
					{
						AST __t84 = _t;
						match(_t,EQ2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t84;
						_t = _t.getNextSibling();
						expr = new EqualsExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                        right.EndLine, right.EndCharacter);
																                            
						break;
					}
					// All three NE variants map to NotEqualExpression. Only the token type differs
					// among these three cases.
					case NE1:
					{
						AST __t85 = _t;
						match(_t,NE1);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t85;
						_t = _t.getNextSibling();
						expr = new NotEqualExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                           right.EndLine, right.EndCharacter);
																                               
						break;
					}
					case NE2:
					{
						AST __t86 = _t;
						match(_t,NE2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t86;
						_t = _t.getNextSibling();
						expr = new NotEqualExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                           right.EndLine, right.EndCharacter);
																                               
						break;
					}
					case NE3:
					{
						AST __t87 = _t;
						match(_t,NE3);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t87;
						_t = _t.getNextSibling();
						expr = new NotEqualExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                           right.EndLine, right.EndCharacter);
																                               
						break;
					}
					// LIKE and NOTLIKE build different classes. The negation is carried by the
					// class, not by a wrapping NotExpression.
					case LIKE:
					{
						AST __t88 = _t;
						match(_t,LIKE);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t88;
						_t = _t.getNextSibling();
						expr = new LikeExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                   right.EndLine, right.EndCharacter);
																                       
						break;
					}
					case NOTLIKE:
					{
						AST __t89 = _t;
						match(_t,NOTLIKE);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t89;
						_t = _t.getNextSibling();
						expr = new NotLikeExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                      right.EndLine, right.EndCharacter);
																                          
						break;
					}
					// The IN node's children are the tested expression and then a list, which
					// expressions may flatten from several COMMA levels. The end of the span comes
					// from the IN node's own EndLine and EndColumn, not from the last list item.
					case IN:
					{
						AST __t90 = _t;
						// The node is captured before match so that its end position can be read
						// afterwards. The cast to LocationAST assumes the tree was built from
						// LocationAST nodes.
						inNode = _t==ASTNULL ? null : (AST)_t;
						match(_t,IN);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						expressionList=expressions(_t);
						_t = retTree_;
						_t = __t90;
						_t = _t.getNextSibling();
						expr = new InExpression(left, expressionList, left.StartLine, left.StartCharacter, 
						                        ((LocationAST)inNode).EndLine, ((LocationAST)inNode).EndColumn);
								     						      
						break;
					}
					// NOTIN has the same layout as IN and builds NotInExpression, with its end
					// position taken from the NOTIN node.
					case NOTIN:
					{
						AST __t91 = _t;
						notInNode = _t==ASTNULL ? null : (AST)_t;
						match(_t,NOTIN);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						expressionList=expressions(_t);
						_t = retTree_;
						_t = __t91;
						_t = _t.getNextSibling();
						expr = new NotInExpression(left, expressionList, left.StartLine, left.StartCharacter, 
						                           ((LocationAST)notInNode).EndLine, ((LocationAST)notInNode).EndColumn);
								     							         
						break;
					}
					// LESS1 and LESS2 both become LessThanExpression.
					case LESS1:
					{
						AST __t92 = _t;
						match(_t,LESS1);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t92;
						_t = _t.getNextSibling();
						expr = new LessThanExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                        right.EndLine, right.EndCharacter);
																                            
						break;
					}
					case LESS2:
					{
						AST __t93 = _t;
						match(_t,LESS2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t93;
						_t = _t.getNextSibling();
						expr = new LessThanExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                        right.EndLine, right.EndCharacter);
																                            
						break;
					}
					// LE1, LE2 and LE3 all become LessThanOrEqualExpression.
					case LE1:
					{
						AST __t94 = _t;
						match(_t,LE1);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t94;
						_t = _t.getNextSibling();
						expr = new LessThanOrEqualExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                               right.EndLine, right.EndCharacter);
																                                   
						break;
					}
					case LE2:
					{
						AST __t95 = _t;
						match(_t,LE2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t95;
						_t = _t.getNextSibling();
						expr = new LessThanOrEqualExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                               right.EndLine, right.EndCharacter);
																                                   
						break;
					}
					case LE3:
					{
						AST __t96 = _t;
						match(_t,LE3);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t96;
						_t = _t.getNextSibling();
						expr = new LessThanOrEqualExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                               right.EndLine, right.EndCharacter);
																                                   
						break;
					}
					// GT1 and GT2 both become GreaterThanExpression.
					case GT1:
					{
						AST __t97 = _t;
						match(_t,GT1);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t97;
						_t = _t.getNextSibling();
						expr = new GreaterThanExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                           right.EndLine, right.EndCharacter);
																                               
						break;
					}
					case GT2:
					{
						AST __t98 = _t;
						match(_t,GT2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t98;
						_t = _t.getNextSibling();
						expr = new GreaterThanExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                           right.EndLine, right.EndCharacter);
																                               
						break;
					}
					// GE1, GE2 and GE3 all become GreaterThanOrEqualExpression.
					case GE1:
					{
						AST __t99 = _t;
						match(_t,GE1);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t99;
						_t = _t.getNextSibling();
						expr = new GreaterThanOrEqualExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                                  right.EndLine, right.EndCharacter);
																                                      
						break;
					}
					case GE2:
					{
						AST __t100 = _t;
						match(_t,GE2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t100;
						_t = _t.getNextSibling();
						expr = new GreaterThanOrEqualExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                                  right.EndLine, right.EndCharacter);
																                                      
						break;
					}
					case GE3:
					{
						AST __t101 = _t;
						match(_t,GE3);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t101;
						_t = _t.getNextSibling();
						expr = new GreaterThanOrEqualExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                                  right.EndLine, right.EndCharacter);
																                                      
						break;
					}
					// BETWEEN takes three children, read in order into left, right and diff and
					// passed to BetweenExpression in that order. The span runs from the first
					// child to the end of the third.
					case BETWEEN:
					{
						AST __t102 = _t;
						match(_t,BETWEEN);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						diff=expression(_t);
						_t = retTree_;
						_t = __t102;
						_t = _t.getNextSibling();
						expr = new BetweenExpression(left, right, diff, left.StartLine, left.StartCharacter, 
						                                                                         diff.EndLine, diff.EndCharacter);
																                     
						break;
					}
					// PLUS and MINUS have one token type each and build PlusExpression and
					// MinusExpression. This binary MINUS is separate from UNARYMINUS below.
					case PLUS:
					{
						AST __t103 = _t;
						match(_t,PLUS);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t103;
						_t = _t.getNextSibling();
						expr = new PlusExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                               right.EndLine, right.EndCharacter);
																               
						break;
					}
					case MINUS:
					{
						AST __t104 = _t;
						match(_t,MINUS);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t104;
						_t = _t.getNextSibling();
						expr = new MinusExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                 right.EndLine, right.EndCharacter);
																                 
						break;
					}
					// MUL and MUL2 both become MultiplyExpression.
					case MUL:
					{
						AST __t105 = _t;
						match(_t,MUL);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t105;
						_t = _t.getNextSibling();
						expr = new MultiplyExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                       right.EndLine, right.EndCharacter);
																                       
						break;
					}
					case MUL2:
					{
						AST __t106 = _t;
						match(_t,MUL2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t106;
						_t = _t.getNextSibling();
						expr = new MultiplyExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                       right.EndLine, right.EndCharacter);
																                       
						break;
					}
					// DIV and DIV2 both become DivideExpression.
					case DIV:
					{
						AST __t107 = _t;
						match(_t,DIV);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t107;
						_t = _t.getNextSibling();
						expr = new DivideExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                     right.EndLine, right.EndCharacter);
																		     
						break;
					}
					case DIV2:
					{
						AST __t108 = _t;
						match(_t,DIV2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t108;
						_t = _t.getNextSibling();
						expr = new DivideExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                     right.EndLine, right.EndCharacter);
																		     
						break;
					}
					// REM and REM2 both become RemainderExpression.
					case REM:
					{
						AST __t109 = _t;
						match(_t,REM);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t109;
						_t = _t.getNextSibling();
						expr = new RemainderExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                        right.EndLine, right.EndCharacter);
																		            
						break;
					}
					case REM2:
					{
						AST __t110 = _t;
						match(_t,REM2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t110;
						_t = _t.getNextSibling();
						expr = new RemainderExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                        right.EndLine, right.EndCharacter);
																		            
						break;
					}
					// POW has a single token type. Its two children are the left and right
					// operands in order.
					case POW:
					{
						AST __t111 = _t;
						match(_t,POW);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t111;
						_t = _t.getNextSibling();
						expr = new PowerExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                     right.EndLine, right.EndCharacter);
																		     
						break;
					}
					// Unary minus has one child. Its span starts at the operator node's Line and
					// Column, so the sign is included, and ends where the operand ends.
					case UNARYMINUS:
					{
						AST __t112 = _t;
						neg = _t==ASTNULL ? null : (AST)_t;
						match(_t,UNARYMINUS);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						_t = __t112;
						_t = _t.getNextSibling();
						expr = new NegationExpression(left, ((LocationAST)neg).Line, ((LocationAST)neg).Column, 
						                                                                            left.EndLine, left.EndCharacter);
																                                
						break;
					}
					// NOT1 and NOT2 both build NotExpression, starting at the operator node in the
					// same way as unary minus.
					case NOT1:
					{
						AST __t113 = _t;
						not = _t==ASTNULL ? null : (AST)_t;
						match(_t,NOT1);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						_t = __t113;
						_t = _t.getNextSibling();
						expr = new NotExpression(left, ((LocationAST)not).Line, ((LocationAST)not).Column, 
						                                                          left.EndLine, left.EndCharacter);
																 
						break;
					}
					case NOT2:
					{
						AST __t114 = _t;
						not = _t==ASTNULL ? null : (AST)_t;
						match(_t,NOT2);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						_t = __t114;
						_t = _t.getNextSibling();
						expr = new NotExpression(left, ((LocationAST)not).Line, ((LocationAST)not).Column, 
						                                                          left.EndLine, left.EndCharacter);
																 
						break;
					}
					// A parenthesized expression has one child, but its whole span comes from the
					// LPAREN node's own start and end. The wrapper can therefore cover more than
					// the inner expression's span.
					case LPAREN:
					{
						AST __t115 = _t;
						paren = _t==ASTNULL ? null : (AST)_t;
						match(_t,LPAREN);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						_t = __t115;
						_t = _t.getNextSibling();
						expr = new ParenthesesExpression(left, ((LocationAST)paren).Line, ((LocationAST)paren).Column, 
						                                                                                 ((LocationAST)paren).EndLine, ((LocationAST)paren).EndColumn);
																				     	
						break;
					}
					// An ARROW node holds a target expression followed by an IDENTIFIER sibling
					// that names the property. The name is kept as text, not walked as a
					// FieldExpression.
					case ARROW:
					{
						AST __t116 = _t;
						match(_t,ARROW);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						// The property node is read from the position retTree_ left after the
						// target. match throws a RecognitionException if that node is not an
						// IDENTIFIER.
						property = (AST)_t;
						match(_t,IDENTIFIER);
						_t = _t.getNextSibling();
						_t = __t116;
						_t = _t.getNextSibling();
						// The end column is the start column plus the name length minus one, so it
						// points at the last character. A name of length 4 at column 10 ends at
						// column 13.
						expr = new PropertyAccessExpression(left, property.getText(), left.StartLine, left.StartCharacter, 
						                                    ((LocationAST)property).Line, ((LocationAST)property).Column + property.getText().Length - 1);
						break;
					}
					// DOLLAR has the same structure as ARROW and produces the same
					// PropertyAccessExpression.
					case DOLLAR:
					{
						AST __t117 = _t;
						match(_t,DOLLAR);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						property = (AST)_t;
						match(_t,IDENTIFIER);
						_t = _t.getNextSibling();
						_t = __t117;
						_t = _t.getNextSibling();
						expr = new PropertyAccessExpression(left, property.getText(), left.StartLine, left.StartCharacter, 
						                                    ((LocationAST)property).Line, ((LocationAST)property).Column + property.getText().Length - 1);
						break;
					}
					// ASSIGN passes its first child as the target and its second as the value. The
					// span runs from the start of the target to the end of the value.
					case ASSIGN:
					{
						AST __t118 = _t;
						match(_t,ASSIGN);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						right=expression(_t);
						_t = retTree_;
						_t = __t118;
						_t = _t.getNextSibling();
						expr = new AssignmentExpression(left, right, left.StartLine, left.StartCharacter, 
						                                                                     right.EndLine, right.EndCharacter);
															                         
						break;
					}
					// A METHODACCESS node holds the target expression, an IDENTIFIER with the
					// method name and, optionally, one argument subtree. The node is captured
					// first because its end position becomes the end of the span.
					case METHODACCESS:
					{
						AST __t119 = _t;
						method = _t==ASTNULL ? null : (AST)_t;
						match(_t,METHODACCESS);
						_t = _t.getFirstChild();
						left=expression(_t);
						_t = retTree_;
						methodName = (AST)_t;
						match(_t,IDENTIFIER);
						_t = _t.getNextSibling();
						{
							// When there are no arguments, _t is null after the name, so it
							// becomes ASTNULL. The NULL_TREE_LOOKAHEAD case then leaves
							// expressionList null instead of failing.
							if (_t == null) _t = ASTNULL;
							switch ( _t.Type )
							{
								// COMMA and SEMICOLON appear here, unlike in expression's own
								// switch, because several arguments arrive as one list node.
								case COMMA:
								case SEMICOLON:
								case QUESTION:
								case OR1:
								case OR2:
								case AND1:
								case AND2:
								case EQ1:
								case EQ2:
								case NE1:
								case NE2:
								case NE3:
								case LIKE:
								case NOTLIKE:
								case IN:
								case NOTIN:
								case LESS1:
								case LESS2:
								case LE1:
								case LE2:
								case LE3:
								case GT1:
								case GT2:
								case GE1:
								case GE2:
								case GE3:
								case BETWEEN:
								case PLUS:
								case MINUS:
								case MUL:
								case MUL2:
								case DIV:
								case DIV2:
								case REM:
								case REM2:
								case POW:
								case UNARYMINUS:
								case NOT1:
								case NOT2:
								case LPAREN:
								case ARROW:
								case IDENTIFIER:
								case DOLLAR:
								case ASSIGN:
								case METHODACCESS:
								case FUNCTIONACCESS:
								case NUMBER:
								case STRING:
								case DATETIME:
								case TRUE:
								case FALSE:
								case NULL:
								{
									expressionList=expressions(_t);
									_t = retTree_;
									break;
								}
								case NULL_TREE_LOOKAHEAD:
								{
									break;
								}
								default:
								{
									throw new NoViableAltException(_t);
								}
							}
						}
						// The walk returns to the METHODACCESS node and moves to its sibling, so
						// the arguments are never read as siblings by the caller.
						_t = __t119;
						_t = _t.getNextSibling();
						// expressionList is null for a call with no arguments, not an empty array.
						// MethodAccessExpression receives it as is.
						expr = new MethodAccessExpression(left, methodName.getText(), expressionList, left.StartLine, left.StartCharacter, 
						                                  ((LocationAST)method).EndLine, ((LocationAST)method).EndColumn);
						break;
					}
					// A function call has no target child. The function name is the FUNCTIONACCESS
					// node's own text, and its children, if any, form the argument list.
					case FUNCTIONACCESS:
					{
						AST __t123 = _t;
						func = _t==ASTNULL ? null : (AST)_t;
						match(_t,FUNCTIONACCESS);
						_t = _t.getFirstChild();
						{
							// As with method calls, a missing first child becomes ASTNULL and is
							// accepted as an empty argument list, so expressionList stays null.
							if (_t == null) _t = ASTNULL;
							switch ( _t.Type )
							{
								case COMMA:
								case SEMICOLON:
								case QUESTION:
								case OR1:
								case OR2:
								case AND1:
								case AND2:
								case EQ1:
								case EQ2:
								case NE1:
								case NE2:
								case NE3:
								case LIKE:
								case NOTLIKE:
								case IN:
								case NOTIN:
								case LESS1:
								case LESS2:
								case LE1:
								case LE2:
								case LE3:
								case GT1:
								case GT2:
								case GE1:
								case GE2:
								case GE3:
								case BETWEEN:
								case PLUS:
								case MINUS:
								case MUL:
								case MUL2:
								case DIV:
								case DIV2:
								case REM:
								case REM2:
								case POW:
								case UNARYMINUS:
								case NOT1:
								case NOT2:
								case LPAREN:
								case ARROW:
								case IDENTIFIER:
								case DOLLAR:
								case ASSIGN:
								case METHODACCESS:
								case FUNCTIONACCESS:
								case NUMBER:
								case STRING:
								case DATETIME:
								case TRUE:
								case FALSE:
								case NULL:
								{
									expressionList=expressions(_t);
									_t = retTree_;
									break;
								}
								case NULL_TREE_LOOKAHEAD:
								{
									break;
								}
								default:
								{
									throw new NoViableAltException(_t);
								}
							}
						}
						_t = __t123;
						_t = _t.getNextSibling();
						// Start and end both come from the FUNCTIONACCESS node, so the span covers
						// whatever range that node records, not just the arguments.
						expr = new FunctionAccessExpression(((LocationAST)func).getText(), expressionList, ((LocationAST)func).Line, ((LocationAST)func).Column, 
						                                                                                                      ((LocationAST)func).EndLine, ((LocationAST)func).EndColumn);
																								      	
						break;
					}
					// Literals and identifiers are leaves, so the walk moves straight to the
					// sibling. The raw text is passed on, and turning it into a value is left to
					// the literal class.
					case NUMBER:
					{
						AST tmp235_AST = _t;
						match(_t,NUMBER);
						_t = _t.getNextSibling();
						// The end column is Column plus the text length minus one. Text "123" at
						// column 4 ends at column 6, and the start and end lines are the same.
						expr = new NumericLiteralExpression(tmp235_AST.getText(), ((LocationAST)tmp235_AST).Line, ((LocationAST)tmp235_AST).Column, 
						                                    ((LocationAST)tmp235_AST).Line, ((LocationAST)tmp235_AST).Column+tmp235_AST.getText().Length-1);
										                                    
						break;
					}
					case STRING:
					{
						AST tmp236_AST = _t;
						match(_t,STRING);
						_t = _t.getNextSibling();
						// The span width comes from the node text exactly as it is stored on the
						// node.
						expr = new StringLiteralExpression(tmp236_AST.getText(), ((LocationAST)tmp236_AST).Line, ((LocationAST)tmp236_AST).Column, 
						                                   ((LocationAST)tmp236_AST).Line, ((LocationAST)tmp236_AST).Column+tmp236_AST.getText().Length-1);
										                                   
						break;
					}
					case DATETIME:
					{
						AST tmp237_AST = _t;
						match(_t,DATETIME);
						_t = _t.getNextSibling();
						expr = new DateTimeLiteralExpression(tmp237_AST.getText(), ((LocationAST)tmp237_AST).Line, ((LocationAST)tmp237_AST).Column, 
						                                     ((LocationAST)tmp237_AST).Line, ((LocationAST)tmp237_AST).Column+tmp237_AST.getText().Length-1);
										                                     
						break;
					}
					// TRUE and FALSE both pass the node text to BooleanLiteralExpression. The two
					// cases differ only in the token they match.
					case TRUE:
					{
						AST tmp238_AST = _t;
						match(_t,TRUE);
						_t = _t.getNextSibling();
						expr = new BooleanLiteralExpression(tmp238_AST.getText(), ((LocationAST)tmp238_AST).Line, ((LocationAST)tmp238_AST).Column, 
						                                    ((LocationAST)tmp238_AST).Line, ((LocationAST)tmp238_AST).Column+tmp238_AST.getText().Length-1);
										                                    
						break;
					}
					case FALSE:
					{
						AST tmp239_AST = _t;
						match(_t,FALSE);
						_t = _t.getNextSibling();
						expr = new BooleanLiteralExpression(tmp239_AST.getText(), ((LocationAST)tmp239_AST).Line, ((LocationAST)tmp239_AST).Column, 
						                                    ((LocationAST)tmp239_AST).Line, ((LocationAST)tmp239_AST).Column+tmp239_AST.getText().Length-1);
										                                    
						break;
					}
					case NULL:
					{
						AST tmp240_AST = _t;
						match(_t,NULL);
						_t = _t.getNextSibling();
						// The null literal is built with a null value. The node text is used only
						// to measure the end column.
						expr = new LiteralExpression(null, ((LocationAST)tmp240_AST).Line, ((LocationAST)tmp240_AST).Column,
						                                   ((LocationAST)tmp240_AST).Line, ((LocationAST)tmp240_AST).Column+tmp240_AST.getText().Length-1);
										                                   
						break;
					}
					// A bare identifier becomes a FieldExpression named by its text. Identifiers
					// after ARROW, DOLLAR or METHODACCESS are consumed by those cases and never
					// reach this one.
					case IDENTIFIER:
					{
						AST tmp241_AST = _t;
						match(_t,IDENTIFIER);
						_t = _t.getNextSibling();
						expr = new FieldExpression(tmp241_AST.getText(), ((LocationAST)tmp241_AST).Line, ((LocationAST)tmp241_AST).Column, 
						                           ((LocationAST)tmp241_AST).Line, ((LocationAST)tmp241_AST).Column+tmp241_AST.getText().Length-1);
										                           
						break;
					}
					default:
					{
						// Any other type, including ASTNULL and the types with no case, throws
						// NoViableAltException, which the catch below handles.
						throw new NoViableAltException(_t);
					}
				}
			}
			catch (RecognitionException ex)
			{
				// The error is reported, the bad node is skipped, and expr stays null. Cases that
				// read left or right positions rely on their child calls having returned an
				// expression.
				reportError(ex);
				if (_t != null) {_t = _t.getNextSibling();}
			}
			// Hands the position after this node back to the caller through retTree_, as every
			// case and the error path do.
			retTree_ = _t;
			return expr;
		}
		
		
		/// <summary>
		/// Name table indexed by token type, so tokenNames_[8] is the entry for OR2. Entries 0 and
		/// 2 fill positions that have no constant above. Some entries give a lowercase word and
		/// others the constant's name, and these are the names shown in error messages.
		/// </summary>
		public new static readonly string[] tokenNames_ = new string[] {
			@"""<0>""",
			@"""EOF""",
			@"""<2>""",
			@"""NULL_TREE_LOOKAHEAD""",
			@"""COMMA""",
			@"""SEMICOLON""",
			@"""QUESTION""",
			@"""OR1""",
			@"""or""",
			@"""AND1""",
			@"""and""",
			@"""EQ1""",
			@"""eq""",
			@"""NE1""",
			@"""NE2""",
			@"""ne""",
			@"""like""",
			@"""NOTLIKE""",
			@"""in""",
			@"""NOTIN""",
			@"""LESS1""",
			@"""lt""",
			@"""LE1""",
			@"""lteq""",
			@"""le""",
			@"""GT1""",
			@"""gt""",
			@"""GE1""",
			@"""gteq""",
			@"""ge""",
			@"""between""",
			@"""PLUS""",
			@"""MINUS""",
			@"""MUL""",
			@"""mul""",
			@"""DIV""",
			@"""div""",
			@"""REM""",
			@"""mod""",
			@"""POW""",
			@"""UNARYMINUS""",
			@"""NOT1""",
			@"""not""",
			@"""LPAREN""",
			@"""ARROW""",
			@"""IDENTIFIER""",
			@"""DOLLAR""",
			@"""ASSIGN""",
			@"""METHODACCESS""",
			@"""FUNCTIONACCESS""",
			@"""NUMBER""",
			@"""STRING""",
			@"""DATETIME""",
			@"""true""",
			@"""false""",
			@"""null""",
			@"""RPAREN""",
			@"""COLON""",
			@"""LBRACE""",
			@"""RBRACE""",
			@"""WHITESPACE""",
			@"""ESCAPE""",
			@"""LETTER""",
			@"""DIGIT""",
			@"""CHAR""",
			@"""ID_WORD""",
			@"""QUOTED_WORD"""
		};
		
	}
}
