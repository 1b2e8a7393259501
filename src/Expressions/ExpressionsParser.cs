/*
 * Turns a token stream into an ANTLR syntax tree for a small expression language. It reads one
 * token of lookahead at each decision, through a chain of recursive-descent rules from loosest to
 * tightest binding: separators, ternary, or, and, like/in, equality, ordering and between, sums,
 * products, power, unary minus, not, assignment, member access, then atoms. Each rule clears
 * returnAST, builds its subtree in a local ASTPair and leaves the result in returnAST, and the
 * calling rule adds that tree as a child right after the call returns. Binary operators become
 * roots through makeASTRoot, which pushes earlier operands beneath them. Some nodes are later
 * given types that are never matched from input, and several rules copy source spans between nodes
 * through LocationAST casts.
 */
namespace  Sage.Common.Expressions {
	using System;
	using Token				 = antlr.Token;
	using TokenBuffer		 = antlr.TokenBuffer;
	using TokenStreamException = antlr.TokenStreamException;
	using TokenStreamIOException = antlr.TokenStreamIOException;
	using ANTLRException	 = antlr.ANTLRException;
	using LLkParser	 = antlr.LLkParser;
	using TokenStream		 = antlr.TokenStream;
	using IToken				 = antlr.IToken;
	using BitSet			 = antlr.collections.impl.BitSet;
	using AST				 = antlr.collections.AST;
	using NoViableAltException = antlr.NoViableAltException;
	using MismatchedTokenException = antlr.MismatchedTokenException;
	using SemanticException  = antlr.SemanticException;
	using ParserSharedInputState = antlr.ParserSharedInputState;
	using ASTPair			 = antlr.ASTPair;
	using ASTFactory		 = antlr.ASTFactory;
	using ASTArray			 = antlr.collections.impl.ASTArray;
	/// <summary>
	/// Parser for Expressions
	/// </summary>
	public
	class ExpressionsParser : LLkParser {
		/// <summary>
		/// Token type numbers, which must agree with those the lexer produces. eqExpression tests
		/// the range EQ1 to NE3 and mulExpression tests MUL to REM2, so those runs must stay
		/// contiguous and in this order.
		/// </summary>
		public const int EOF = 1;
		public const int NULL_TREE_LOOKAHEAD = 3;
		public const int COMMA = 4;
		public const int SEMICOLON = 5;
		public const int QUESTION = 6;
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
		/// <summary>
		/// UNARYMINUS, NOTLIKE, NOTIN, METHODACCESS and FUNCTIONACCESS are never passed to match in
		/// this parser; rules assign them to nodes with setType or Type after reading other tokens.
		/// </summary>
		public const int UNARYMINUS = 40;
		public const int NOT1 = 41;
		public const int NOT2 = 42;
		public const int LPAREN = 43;
		public const int ARROW = 44;
		public const int IDENTIFIER = 45;
		public const int DOLLAR = 46;
		public const int ASSIGN = 47;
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
		public const int WHITESPACE = 60;
		public const int ESCAPE = 61;
		public const int LETTER = 62;
		public const int DIGIT = 63;
		public const int CHAR = 64;
		public const int ID_WORD = 65;
		public const int QUOTED_WORD = 66;

		/// <summary>
		/// Display names indexed by token type, so tokenNames_[OR2] is entry 8. Keyword tokens hold
		/// their quoted keyword text and the rest hold the constant's name. The array needs one
		/// entry for each type from 0 up to 66.
		/// </summary>
		public static readonly string[] tokenNames_ = new string[] {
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
		

		/// <summary>
		/// Runs from each constructor after the base constructor has stored the input. It publishes
		/// the name table to the base parser and prepares the tree factory, which must exist before
		/// any rule can create nodes.
		/// </summary>
		protected void initialize()
		{
			tokenNames = tokenNames_;
			initializeFactory();
		}
		
		/// <summary>
		/// The protected forms let a subclass pick the lookahead depth k. The rules below only ever
		/// test LA(1).
		/// </summary>
		protected ExpressionsParser(TokenBuffer tokenBuf, int k) : base(tokenBuf, k)
		{
			initialize();
		}
		
		/// <summary>
		/// The public forms fix the lookahead depth at two tokens.
		/// </summary>
		public ExpressionsParser(TokenBuffer tokenBuf) : this(tokenBuf, 2)
		{
		}
		
		protected ExpressionsParser(TokenStream lexer, int k) : base(lexer,k)
		{
			initialize();
		}
		
		public ExpressionsParser(TokenStream lexer) : this(lexer,2)
		{
		}
		
		/// <summary>
		/// Builds a parser over an existing shared input state, with lookahead two.
		/// </summary>
		public ExpressionsParser(ParserSharedInputState state) : base(state,2)
		{
			initialize();
		}
		
	/// <summary>
	/// Entry point for a whole input. It parses the separated expression list and then requires end
	/// of input, so leftover tokens such as a stray closing parenthesis make match throw a
	/// mismatched-token error. Empty input fails inside atom with NoViableAltException. On success,
	/// returnAST holds the finished tree.
	/// </summary>
	public void expr() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST expr_AST = null;
		
		subexprs();
		astFactory.addASTChild(ref currentAST, returnAST);
		match(Token.EOF_TYPE);
		expr_AST = (AST)currentAST.root;
		returnAST = expr_AST;
	}
	
	/// <summary>
	/// Parses expressions joined by COMMA or SEMICOLON. Each separator becomes the new root over
	/// everything parsed so far, so the tree nests to the left: for a, b; c the steps give (COMMA
	/// a), (COMMA a b), (SEMICOLON (COMMA a b)) and finally (SEMICOLON (COMMA a b) c).
	/// </summary>
	public void subexprs() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST subexprs_AST = null;
		
		subexpr();
		astFactory.addASTChild(ref currentAST, returnAST);
		{    // ( ... )*
			for (;;) {
				if ((LA(1)==COMMA||LA(1)==SEMICOLON)) {
					{
						switch ( LA(1) ) {
						case COMMA:
						 {
							AST tmp42_AST = null;
							tmp42_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp42_AST);
							match(COMMA);
							break;
						}
						case SEMICOLON:
						 {
							AST tmp43_AST = null;
							tmp43_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp43_AST);
							match(SEMICOLON);
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
					{
						// The expression after a separator is optional. If the next token is end
						// of input, another separator or a closing parenthesis, the separator node
						// keeps only its left side. So "a," parses, and a;;b gives (SEMICOLON
						// (SEMICOLON a) b).
						switch ( LA(1) ) {
						case MINUS:
						case NOT1:
						case NOT2:
						case LPAREN:
						case IDENTIFIER:
						case NUMBER:
						case STRING:
						case DATETIME:
						case TRUE:
						case FALSE:
						case NULL:
						 {
							subexpr();
							astFactory.addASTChild(ref currentAST, returnAST);
							break;
						}
						case EOF:
						case COMMA:
						case SEMICOLON:
						case RPAREN:
						 {
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
				}
				else {
					break;
				}
				
			}
		}    // ( ... )*
		subexprs_AST = (AST)currentAST.root;
		returnAST = subexprs_AST;
	}
	
	/// <summary>
	/// Parses one expression without the separator loop and without demanding end of input. A
	/// following separator, closing parenthesis, colon or end of input is left unread.
	/// </summary>
	public void compoundExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST compoundExpression_AST = null;
		
		subexpr();
		astFactory.addASTChild(ref currentAST, returnAST);
		compoundExpression_AST = (AST)currentAST.root;
		returnAST = compoundExpression_AST;
	}
	
	/// <summary>
	/// One-value level used wherever a single expression is expected. It forwards to the ternary
	/// rule and passes that tree up unchanged.
	/// </summary>
	public void subexpr() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST subexpr_AST = null;
		
		trinaryExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		subexpr_AST = (AST)currentAST.root;
		returnAST = subexpr_AST;
	}
	
	/// <summary>
	/// Parses a parenthesised, possibly empty, argument list. The LPAREN and RPAREN nodes are
	/// created only to read their positions and are never added to the tree. The result is
	/// therefore the contents' own tree: one node for (x), a COMMA tree for (x, y), and null for
	/// ().
	/// </summary>
	public void subexprlist() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST subexprlist_AST = null;
		IToken  lp1 = null;
		AST lp1_AST = null;
		IToken  rp1 = null;
		AST rp1_AST = null;
		
		// The opening token is kept before match consumes it, so its position is still available
		// once the list has been read.
		lp1 = LT(1);
		lp1_AST = astFactory.create(lp1);
		match(LPAREN);
		{
			switch ( LA(1) ) {
			case MINUS:
			case NOT1:
			case NOT2:
			case LPAREN:
			case IDENTIFIER:
			case NUMBER:
			case STRING:
			case DATETIME:
			case TRUE:
			case FALSE:
			case NULL:
			 {
				subexprs();
				astFactory.addASTChild(ref currentAST, returnAST);
				break;
			}
			case RPAREN:
			 {
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
		}
		rp1 = LT(1);
		rp1_AST = astFactory.create(rp1);
		match(RPAREN);
		subexprlist_AST = (AST)currentAST.root;
		// Widens the contents' root span to run from the opening to the closing parenthesis,
		// overwriting that node's own start position. For () nothing is stored because there is no
		// node. The casts need astFactory to create LocationAST nodes; any other node class makes
		// them throw InvalidCastException.
		if (subexprlist_AST != null) {
			((LocationAST) subexprlist_AST).Line = ((LocationAST) lp1_AST).Line;
			((LocationAST) subexprlist_AST).Column = ((LocationAST) lp1_AST).Column;
			((LocationAST) subexprlist_AST).EndLine = ((LocationAST) rp1_AST).Line;
			((LocationAST) subexprlist_AST).EndColumn = ((LocationAST) rp1_AST).Column;
		}
		
		subexprlist_AST = (AST)currentAST.root;
		returnAST = subexprlist_AST;
	}
	
	/// <summary>
	/// Parses cond QUESTION a COLON b into a QUESTION node with three children. Both branches
	/// recurse into this rule, so a ? b : c ? d : e nests to the right as (QUESTION a b (QUESTION c
	/// d e)). Without QUESTION, only a token that can close an expression may come next; anything
	/// else raises NoViableAltException.
	/// </summary>
	public void trinaryExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST trinaryExpression_AST = null;
		
		orExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{
			switch ( LA(1) ) {
			case QUESTION:
			 {
				AST tmp50_AST = null;
				tmp50_AST = astFactory.create(LT(1));
				astFactory.makeASTRoot(ref currentAST, tmp50_AST);
				match(QUESTION);
				trinaryExpression();
				astFactory.addASTChild(ref currentAST, returnAST);
				// The COLON is matched directly, so a missing colon makes match throw a
				// mismatched-token error rather than NoViableAltException.
				match(COLON);
				trinaryExpression();
				astFactory.addASTChild(ref currentAST, returnAST);
				break;
			}
			case EOF:
			case COMMA:
			case SEMICOLON:
			case RPAREN:
			// COLON is accepted here so that a nested ternary inside the middle branch can end and
			// hand the colon back to the outer rule.
			case COLON:
			 {
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
		}
		trinaryExpression_AST = (AST)currentAST.root;
		returnAST = trinaryExpression_AST;
	}
	
	/// <summary>
	/// Left-nested chain of OR1 or OR2 over and-expressions: a or b or c becomes (or (or a b) c).
	/// Each node keeps whichever of the two token types was read, so a tree walker has to handle
	/// both.
	/// </summary>
	public void orExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST orExpression_AST = null;
		
		andExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{    // ( ... )*
			for (;;) {
				if ((LA(1)==OR1||LA(1)==OR2)) {
					{
						switch ( LA(1) ) {
						case OR1:
						 {
							AST tmp51_AST = null;
							tmp51_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp51_AST);
							match(OR1);
							break;
						}
						case OR2:
						 {
							AST tmp52_AST = null;
							tmp52_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp52_AST);
							match(OR2);
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
					andExpression();
					astFactory.addASTChild(ref currentAST, returnAST);
				}
				else {
					break;
				}
				
			}
		}    // ( ... )*
		orExpression_AST = (AST)currentAST.root;
		returnAST = orExpression_AST;
	}
	
	/// <summary>
	/// Same left-nested shape for AND1 and AND2 over sqlCompareExpression. Because the and level
	/// sits below the or level, and binds tighter: a or b and c yields (or a (and b c)).
	/// </summary>
	public void andExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST andExpression_AST = null;
		
		sqlCompareExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{    // ( ... )*
			for (;;) {
				if ((LA(1)==AND1||LA(1)==AND2)) {
					{
						switch ( LA(1) ) {
						case AND1:
						 {
							AST tmp53_AST = null;
							tmp53_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp53_AST);
							match(AND1);
							break;
						}
						case AND2:
						 {
							AST tmp54_AST = null;
							tmp54_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp54_AST);
							match(AND2);
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
					sqlCompareExpression();
					astFactory.addASTChild(ref currentAST, returnAST);
				}
				else {
					break;
				}
				
			}
		}    // ( ... )*
		andExpression_AST = (AST)currentAST.root;
		returnAST = andExpression_AST;
	}
	
	/// <summary>
	/// Handles like and in, each optionally preceded by NOT2. When NOT2 is present, its node is
	/// built only to borrow its text. The operator node is retyped to NOTLIKE or NOTIN and its text
	/// becomes both words joined by a space, so the tree holds one node, for example "not in",
	/// instead of a separate not wrapper.
	/// </summary>
	public void sqlCompareExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST sqlCompareExpression_AST = null;
		IToken  not = null;
		AST not_AST = null;
		
		eqExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{    // ( ... )*
			for (;;) {
				// NOT2 starts a pass of this loop, so a NOT2 after an operand must be followed by
				// LIKE or IN; otherwise the second switch throws NoViableAltException. Clearing
				// not at the start of each pass keeps one negation from carrying over to the next
				// operator.
				if ((LA(1)==LIKE || LA(1)==IN || LA(1)==NOT2)) {
					not = null;
					{
						switch ( LA(1) ) {
						case NOT2:
						 {
							not = LT(1);
							not_AST = astFactory.create(not);
							match(NOT2);
							break;
						}
						case LIKE:
						case IN:
						 {
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
					{
						switch ( LA(1) ) {
						case LIKE:
						 {
							AST tmp55_AST = null;
							tmp55_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp55_AST);
							match(LIKE);
							tmp55_AST.setType((not == null) ? LIKE : NOTLIKE);
							tmp55_AST.setText((not == null) ? tmp55_AST.getText() : not.getText() + " " + tmp55_AST.getText());
							// The right side of like is a compareExpression, which stops before
							// equality operators. In x like y EQ1 z, the trailing EQ1 then reaches
							// the ternary rule, which rejects it with NoViableAltException. Such a
							// right side needs parentheses.
							compareExpression();
							astFactory.addASTChild(ref currentAST, returnAST);
							break;
						}
						case IN:
						 {
							AST tmp56_AST = null;
							tmp56_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp56_AST);
							match(IN);
							tmp56_AST.setType((not == null) ? IN : NOTIN);
							tmp56_AST.setText((not == null) ? tmp56_AST.getText() : not.getText() + " " + tmp56_AST.getText());
							// in takes a parenthesised list, so x in (1, 2) becomes (in x (COMMA 1
							// 2)). With NOT2 before it, the same tree is built with type NOTIN.
							subexprlist();
							astFactory.addASTChild(ref currentAST, returnAST);
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
				}
				else {
					break;
				}
				
			}
		}    // ( ... )*
		sqlCompareExpression_AST = (AST)currentAST.root;
		returnAST = sqlCompareExpression_AST;
	}
	
	/// <summary>
	/// Left-nested equality and inequality over compareExpression. The loop test uses the numeric
	/// range EQ1 through NE3, 11 to 15, which covers exactly the five types the inner switch
	/// handles.
	/// </summary>
	public void eqExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST eqExpression_AST = null;
		
		compareExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{    // ( ... )*
			for (;;) {
				if (((LA(1) >= EQ1 && LA(1) <= NE3))) {
					{
						switch ( LA(1) ) {
						case EQ1:
						 {
							AST tmp59_AST = null;
							tmp59_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp59_AST);
							match(EQ1);
							break;
						}
						case EQ2:
						 {
							AST tmp60_AST = null;
							tmp60_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp60_AST);
							match(EQ2);
							break;
						}
						case NE1:
						 {
							AST tmp61_AST = null;
							tmp61_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp61_AST);
							match(NE1);
							break;
						}
						case NE2:
						 {
							AST tmp62_AST = null;
							tmp62_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp62_AST);
							match(NE2);
							break;
						}
						case NE3:
						 {
							AST tmp63_AST = null;
							tmp63_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp63_AST);
							match(NE3);
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
					compareExpression();
					astFactory.addASTChild(ref currentAST, returnAST);
				}
				else {
					break;
				}
				
			}
		}    // ( ... )*
		eqExpression_AST = (AST)currentAST.root;
		returnAST = eqExpression_AST;
	}
	
	/// <summary>
	/// Ordering operators and between over sums, nested to the left: a LESS1 b GE1 c gives (GE1
	/// (LESS1 a b) c). Each alternative ends with continue so more operators can follow, and the
	/// break after the switch is reached only when the next token is none of them.
	/// </summary>
	public void compareExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST compareExpression_AST = null;
		
		sumExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{    // ( ... )*
			for (;;) {
				switch ( LA(1) ) {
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
				 {
					{
						switch ( LA(1) ) {
						case LESS1:
						 {
							AST tmp64_AST = null;
							tmp64_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp64_AST);
							match(LESS1);
							break;
						}
						case LESS2:
						 {
							AST tmp65_AST = null;
							tmp65_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp65_AST);
							match(LESS2);
							break;
						}
						case LE1:
						 {
							AST tmp66_AST = null;
							tmp66_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp66_AST);
							match(LE1);
							break;
						}
						case LE2:
						 {
							AST tmp67_AST = null;
							tmp67_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp67_AST);
							match(LE2);
							break;
						}
						case LE3:
						 {
							AST tmp68_AST = null;
							tmp68_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp68_AST);
							match(LE3);
							break;
						}
						case GT1:
						 {
							AST tmp69_AST = null;
							tmp69_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp69_AST);
							match(GT1);
							break;
						}
						case GT2:
						 {
							AST tmp70_AST = null;
							tmp70_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp70_AST);
							match(GT2);
							break;
						}
						case GE1:
						 {
							AST tmp71_AST = null;
							tmp71_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp71_AST);
							match(GE1);
							break;
						}
						case GE2:
						 {
							AST tmp72_AST = null;
							tmp72_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp72_AST);
							match(GE2);
							break;
						}
						case GE3:
						 {
							AST tmp73_AST = null;
							tmp73_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp73_AST);
							match(GE3);
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
					sumExpression();
					astFactory.addASTChild(ref currentAST, returnAST);
					continue;
				}
				// between reads both bounds as sums and requires the AND2 token between them,
				// producing a node with three children: x between 1 AND2 5 gives (between x 1 5).
				// The bounds stop at sums, so this AND2 is consumed here and never seen by
				// andExpression. AND1 in that position makes match throw.
				case BETWEEN:
				 {
					AST tmp74_AST = null;
					tmp74_AST = astFactory.create(LT(1));
					astFactory.makeASTRoot(ref currentAST, tmp74_AST);
					match(BETWEEN);
					sumExpression();
					astFactory.addASTChild(ref currentAST, returnAST);
					match(AND2);
					sumExpression();
					astFactory.addASTChild(ref currentAST, returnAST);
					continue;
				}
				}
				break;
			}
		}    // ( ... )*
		compareExpression_AST = (AST)currentAST.root;
		returnAST = compareExpression_AST;
	}
	
	/// <summary>
	/// Left-nested PLUS and MINUS over products. For a MINUS b MINUS c the steps give (MINUS a),
	/// (MINUS a b), (MINUS (MINUS a b)) and (MINUS (MINUS a b) c), which is (a - b) - c.
	/// </summary>
	public void sumExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST sumExpression_AST = null;
		
		mulExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{    // ( ... )*
			for (;;) {
				if ((LA(1)==PLUS||LA(1)==MINUS)) {
					{
						switch ( LA(1) ) {
						case PLUS:
						 {
							AST tmp75_AST = null;
							tmp75_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp75_AST);
							match(PLUS);
							break;
						}
						case MINUS:
						 {
							AST tmp76_AST = null;
							tmp76_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp76_AST);
							match(MINUS);
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
					mulExpression();
					astFactory.addASTChild(ref currentAST, returnAST);
				}
				else {
					break;
				}
				
			}
		}    // ( ... )*
		sumExpression_AST = (AST)currentAST.root;
		returnAST = sumExpression_AST;
	}
	
	/// <summary>
	/// Same left-nested pattern for the six multiplicative types, tested as the range MUL through
	/// REM2, 33 to 38.
	/// </summary>
	public void mulExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST mulExpression_AST = null;
		
		powExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{    // ( ... )*
			for (;;) {
				if (((LA(1) >= MUL && LA(1) <= REM2))) {
					{
						switch ( LA(1) ) {
						case MUL:
						 {
							AST tmp77_AST = null;
							tmp77_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp77_AST);
							match(MUL);
							break;
						}
						case MUL2:
						 {
							AST tmp78_AST = null;
							tmp78_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp78_AST);
							match(MUL2);
							break;
						}
						case DIV:
						 {
							AST tmp79_AST = null;
							tmp79_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp79_AST);
							match(DIV);
							break;
						}
						case DIV2:
						 {
							AST tmp80_AST = null;
							tmp80_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp80_AST);
							match(DIV2);
							break;
						}
						case REM:
						 {
							AST tmp81_AST = null;
							tmp81_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp81_AST);
							match(REM);
							break;
						}
						case REM2:
						 {
							AST tmp82_AST = null;
							tmp82_AST = astFactory.create(LT(1));
							astFactory.makeASTRoot(ref currentAST, tmp82_AST);
							match(REM2);
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
					powExpression();
					astFactory.addASTChild(ref currentAST, returnAST);
				}
				else {
					break;
				}
				
			}
		}    // ( ... )*
		mulExpression_AST = (AST)currentAST.root;
		returnAST = mulExpression_AST;
	}
	
	/// <summary>
	/// POW recurses into this rule for its right side, so it nests to the right: 2 POW 3 POW 2
	/// gives (POW 2 (POW 3 2)). The left operand is a negExpression, so a unary minus binds before
	/// the power: MINUS 2 POW 2 gives (POW (UNARYMINUS 2) 2). Since the right side also starts at
	/// negExpression, 2 POW MINUS 1 is accepted.
	/// </summary>
	public void powExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST powExpression_AST = null;
		
		negExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{
			switch ( LA(1) ) {
			case POW:
			 {
				AST tmp83_AST = null;
				tmp83_AST = astFactory.create(LT(1));
				astFactory.makeASTRoot(ref currentAST, tmp83_AST);
				match(POW);
				powExpression();
				astFactory.addASTChild(ref currentAST, returnAST);
				break;
			}
			// Tokens that may follow a power operand. NOT2 is among them so that "not like" and
			// "not in" can follow an operand.
			case EOF:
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
			case IN:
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
			case NOT2:
			case RPAREN:
			case COLON:
			 {
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
		}
		powExpression_AST = (AST)currentAST.root;
		returnAST = powExpression_AST;
	}
	
	/// <summary>
	/// Accepts at most one leading MINUS, and its node is retyped to UNARYMINUS so it can be told
	/// apart from subtraction. A second MINUS reaches notExpression, which does not accept it, so
	/// MINUS MINUS a raises NoViableAltException. A not may follow the minus, but a minus may not
	/// follow a not.
	/// </summary>
	public void negExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST negExpression_AST = null;
		
		switch ( LA(1) ) {
		case MINUS:
		 {
			AST tmp84_AST = null;
			tmp84_AST = astFactory.create(LT(1));
			astFactory.makeASTRoot(ref currentAST, tmp84_AST);
			match(MINUS);
			tmp84_AST.Type = UNARYMINUS;
			break;
		}
		case NOT1:
		case NOT2:
		case LPAREN:
		case IDENTIFIER:
		case NUMBER:
		case STRING:
		case DATETIME:
		case TRUE:
		case FALSE:
		case NULL:
		 {
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		notExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		negExpression_AST = (AST)currentAST.root;
		returnAST = negExpression_AST;
	}
	
	/// <summary>
	/// Optional single NOT1 or NOT2 prefix over an assignExpression, so not not a is rejected by
	/// atom. It binds tighter than every binary operator except assignment and member access: NOT2
	/// a AND2 b gives (AND2 (NOT2 a) b), while NOT2 a ASSIGN b gives (NOT2 (ASSIGN a b)).
	/// </summary>
	public void notExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST notExpression_AST = null;
		
		switch ( LA(1) ) {
		case NOT1:
		 {
			AST tmp85_AST = null;
			tmp85_AST = astFactory.create(LT(1));
			astFactory.makeASTRoot(ref currentAST, tmp85_AST);
			match(NOT1);
			break;
		}
		case NOT2:
		 {
			AST tmp86_AST = null;
			tmp86_AST = astFactory.create(LT(1));
			astFactory.makeASTRoot(ref currentAST, tmp86_AST);
			match(NOT2);
			break;
		}
		case LPAREN:
		case IDENTIFIER:
		case NUMBER:
		case STRING:
		case DATETIME:
		case TRUE:
		case FALSE:
		case NULL:
		 {
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		assignExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		notExpression_AST = (AST)currentAST.root;
		returnAST = notExpression_AST;
	}
	
	/// <summary>
	/// ASSIGN recurses on its right side, so a ASSIGN b ASSIGN c gives (ASSIGN a (ASSIGN b c)).
	/// Both sides stop at looser operators unless those are in parentheses: a ASSIGN b PLUS c
	/// groups as (PLUS (ASSIGN a b) c).
	/// </summary>
	public void assignExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST assignExpression_AST = null;
		
		propAccessExpression();
		astFactory.addASTChild(ref currentAST, returnAST);
		{
			switch ( LA(1) ) {
			case ASSIGN:
			 {
				AST tmp87_AST = null;
				tmp87_AST = astFactory.create(LT(1));
				astFactory.makeASTRoot(ref currentAST, tmp87_AST);
				match(ASSIGN);
				assignExpression();
				astFactory.addASTChild(ref currentAST, returnAST);
				break;
			}
			case EOF:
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
			case IN:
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
			case NOT2:
			case RPAREN:
			case COLON:
			 {
				break;
			}
			default:
			{
				throw new NoViableAltException(LT(1), getFilename());
			}
			 }
		}
		assignExpression_AST = (AST)currentAST.root;
		returnAST = assignExpression_AST;
	}
	
	/// <summary>
	/// Chains ARROW or DOLLAR member steps after an atom. Each step names an IDENTIFIER and may
	/// take an argument list, and each operator becomes the root over the chain so far, so x ARROW
	/// y DOLLAR z gives (DOLLAR (ARROW x y) z). A step with arguments is retyped to METHODACCESS
	/// and its end extended to the closing parenthesis: x ARROW f(1) gives (METHODACCESS x f 1).
	/// </summary>
	public void propAccessExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST propAccessExpression_AST = null;
		IToken  pa1 = null;
		AST pa1_AST = null;
		IToken  pd1 = null;
		AST pd1_AST = null;
		AST sl1_AST = null;
		
		atom();
		astFactory.addASTChild(ref currentAST, returnAST);
		{    // ( ... )*
			for (;;) {
				if ((LA(1)==ARROW||LA(1)==DOLLAR)) {
					// Cleared on each pass so that only the operator read in this step is retyped
					// when an argument list follows it.
					pa1_AST = null;
					pd1_AST = null;
					{
						switch ( LA(1) ) {
						case ARROW:
						 {
							pa1 = LT(1);
							pa1_AST = astFactory.create(pa1);
							astFactory.makeASTRoot(ref currentAST, pa1_AST);
							match(ARROW);
							break;
						}
						case DOLLAR:
						 {
							pd1 = LT(1);
							pd1_AST = astFactory.create(pd1);
							astFactory.makeASTRoot(ref currentAST, pd1_AST);
							match(DOLLAR);
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
					// The member name must be an IDENTIFIER. It is added as a child under the
					// operator, never as a root, and any other token here makes match throw.
					AST tmp95_AST = null;
					tmp95_AST = astFactory.create(LT(1));
					astFactory.addASTChild(ref currentAST, tmp95_AST);
					match(IDENTIFIER);
					{
						switch ( LA(1) ) {
						case LPAREN:
						 {
							subexprlist();
							sl1_AST = (AST)returnAST;
							astFactory.addASTChild(ref currentAST, returnAST);
							if (pa1_AST != null) {
								pa1_AST.setType(METHODACCESS);
								// An empty argument list comes back as null, so the operator's end
								// position is not extended in that case.
								if (sl1_AST != null) {
									((LocationAST) pa1_AST).EndLine = ((LocationAST) sl1_AST).EndLine;
									((LocationAST) pa1_AST).EndColumn = ((LocationAST) sl1_AST).EndColumn;
								}
							}
							
							if (pd1_AST != null) {
								pd1_AST.setType(METHODACCESS);
								if (sl1_AST != null) {
									((LocationAST) pd1_AST).EndLine = ((LocationAST) sl1_AST).EndLine;
									((LocationAST) pd1_AST).EndColumn = ((LocationAST) sl1_AST).EndColumn;
								}
							}
							
							break;
						}
						case EOF:
						case COMMA:
						case SEMICOLON:
						case RPAREN:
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
						case IN:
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
						case NOT2:
						case ARROW:
						case DOLLAR:
						case ASSIGN:
						case COLON:
						 {
							break;
						}
						default:
						{
							throw new NoViableAltException(LT(1), getFilename());
						}
						 }
					}
				}
				else {
					break;
				}
				
			}
		}    // ( ... )*
		propAccessExpression_AST = (AST)currentAST.root;
		returnAST = propAccessExpression_AST;
	}
	
	/// <summary>
	/// Reads a literal, a bare identifier, a function call, or a parenthesised expression. An
	/// IDENTIFIER followed by LPAREN is retyped to FUNCTIONACCESS, keeping the name as its text
	/// with the argument tree as its child: f(a, b) gives (FUNCTIONACCESS (COMMA a b)). Its end
	/// position is taken from the list.
	/// </summary>
	public void atom() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST atom_AST = null;
		IToken  acc1 = null;
		AST acc1_AST = null;
		AST sl2_AST = null;
		IToken  rp = null;
		AST rp_AST = null;
		
		switch ( LA(1) ) {
		case NUMBER:
		case STRING:
		case DATETIME:
		case TRUE:
		case FALSE:
		case NULL:
		 {
			literalExpression();
			astFactory.addASTChild(ref currentAST, returnAST);
			atom_AST = (AST)currentAST.root;
			break;
		}
		case IDENTIFIER:
		 {
			// The identifier's node is made root before the optional argument list so that the
			// list's tree becomes its child.
			acc1 = LT(1);
			acc1_AST = astFactory.create(acc1);
			astFactory.makeASTRoot(ref currentAST, acc1_AST);
			match(IDENTIFIER);
			{
				switch ( LA(1) ) {
				case LPAREN:
				 {
					subexprlist();
					sl2_AST = (AST)returnAST;
					astFactory.addASTChild(ref currentAST, returnAST);
					acc1_AST.setType(FUNCTIONACCESS);
					if (sl2_AST != null) {
						((LocationAST) acc1_AST).EndLine = ((LocationAST) sl2_AST).EndLine;
						((LocationAST) acc1_AST).EndColumn = ((LocationAST) sl2_AST).EndColumn;
					}
					
					break;
				}
				case EOF:
				case COMMA:
				case SEMICOLON:
				case RPAREN:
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
				case IN:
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
				case NOT2:
				case ARROW:
				case DOLLAR:
				case ASSIGN:
				case COLON:
				 {
					break;
				}
				default:
				{
					throw new NoViableAltException(LT(1), getFilename());
				}
				 }
			}
			atom_AST = (AST)currentAST.root;
			break;
		}
		// Parentheses stay in the tree as an LPAREN node over the inner expression, with its end
		// set directly from the RPAREN token. Only one expression is allowed inside: a separator
		// makes subexpr stop, and then match(RPAREN) throws.
		case LPAREN:
		 {
			{
				AST tmp88_AST = null;
				tmp88_AST = astFactory.create(LT(1));
				astFactory.makeASTRoot(ref currentAST, tmp88_AST);
				match(LPAREN);
				subexpr();
				astFactory.addASTChild(ref currentAST, returnAST);
				rp = LT(1);
				rp_AST = astFactory.create(rp);
				match(RPAREN);
				((LocationAST) tmp88_AST).EndLine = rp.getLine();
				((LocationAST) tmp88_AST).EndColumn = rp.getColumn();
			}
			atom_AST = (AST)currentAST.root;
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		returnAST = atom_AST;
	}
	
	/// <summary>
	/// Wraps one NUMBER, STRING, DATETIME, TRUE, FALSE or NULL token as a leaf node. The token's
	/// text is kept as read, and this rule does not convert it to a value.
	/// </summary>
	public void literalExpression() {
		
		returnAST = null;
		ASTPair currentAST = new ASTPair();
		AST literalExpression_AST = null;
		
		switch ( LA(1) ) {
		case NUMBER:
		 {
			AST tmp89_AST = null;
			tmp89_AST = astFactory.create(LT(1));
			astFactory.addASTChild(ref currentAST, tmp89_AST);
			match(NUMBER);
			literalExpression_AST = (AST)currentAST.root;
			break;
		}
		case STRING:
		 {
			AST tmp90_AST = null;
			tmp90_AST = astFactory.create(LT(1));
			astFactory.addASTChild(ref currentAST, tmp90_AST);
			match(STRING);
			literalExpression_AST = (AST)currentAST.root;
			break;
		}
		case DATETIME:
		 {
			AST tmp91_AST = null;
			tmp91_AST = astFactory.create(LT(1));
			astFactory.addASTChild(ref currentAST, tmp91_AST);
			match(DATETIME);
			literalExpression_AST = (AST)currentAST.root;
			break;
		}
		case TRUE:
		 {
			AST tmp92_AST = null;
			tmp92_AST = astFactory.create(LT(1));
			astFactory.addASTChild(ref currentAST, tmp92_AST);
			match(TRUE);
			literalExpression_AST = (AST)currentAST.root;
			break;
		}
		case FALSE:
		 {
			AST tmp93_AST = null;
			tmp93_AST = astFactory.create(LT(1));
			astFactory.addASTChild(ref currentAST, tmp93_AST);
			match(FALSE);
			literalExpression_AST = (AST)currentAST.root;
			break;
		}
		case NULL:
		 {
			AST tmp94_AST = null;
			tmp94_AST = astFactory.create(LT(1));
			astFactory.addASTChild(ref currentAST, tmp94_AST);
			match(NULL);
			literalExpression_AST = (AST)currentAST.root;
			break;
		}
		default:
		{
			throw new NoViableAltException(LT(1), getFilename());
		}
		 }
		returnAST = literalExpression_AST;
	}
	
	
	/// <summary>
	/// Keeps a factory that is already set, creating a default ASTFactory only when none exists,
	/// and then applies the node-type limit. The method does not choose the node class, so the
	/// LocationAST casts in other rules depend on how the factory in use is configured.
	/// </summary>
	void initializeFactory()
	{
		if (astFactory == null)
		{
			astFactory = new ASTFactory();
		}
		initializeASTFactory( astFactory );
	}
	/// <summary>
	/// 66 equals QUOTED_WORD, the highest token type defined above, so every type, including those
	/// assigned by setType, falls within the factory's range.
	/// </summary>
	static public void initializeASTFactory( ASTFactory factory )
	{
		factory.setMaxNodeType(66);
	}
	}
}
