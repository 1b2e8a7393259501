/*
 * Parses expression text into IExpression trees, optionally type-checks them against an
 * environment, and builds text for literals and identifiers to embed in scripts. Parsing runs
 * lexer, parser and tree parser in sequence, keeping one set of each per thread and resetting it
 * on every call. The single-expression and environment overloads all build on ParseMultiple,
 * adding a count check or a CheckTypes pass over each result. The literal helpers pick a form by
 * runtime type: quoted and escaped strings, integers, doubles with a decimal point, @-delimited
 * sortable dates and True or False.
 */
namespace Sage.Common.Expressions
{
    using System;
    using System.Text;
    using System.IO;
    using System.Globalization;

    using antlr;

    /// <summary>
    /// Contains factory methods for parsing syntax and evaluating expressions from text.
    /// </summary>
    public static class ExpressionLibrary
    {
        #region Per-thread parser state

        /// <summary>
        /// Thread-static, so each thread builds and reuses its own lexer; the field starts null on
        /// every new thread, which is why ParseMultiple creates it lazily.
        /// </summary>
        [ThreadStatic]
        private static ExpressionsLexer _oLexer;

        /// <summary>
        /// Also per thread; it is bound to the same thread's lexer when first created.
        /// </summary>
        [ThreadStatic]
        private static ExpressionsParser _oParser;

        /// <summary>
        /// Per-thread tree parser, created on the first successful parse on a thread.
        /// </summary>
        [ThreadStatic]
        private static ExpressionsTreeParser _oTreeParser;

        /// <summary>
        /// Per-thread as well, so a setting made on one thread does not reach others, and each new
        /// thread starts with the default enum value.
        /// </summary>
        [ThreadStatic]
        private static QuirksProcessing _eQuirks;

        #endregion

        #region List of special characters in literal strings

        /// <summary>
        /// Any of these characters in an identifier forces QuoteIdentifier to wrap the containing
        /// segment in brackets.
        /// </summary>
        private static readonly char[] QUOTE_CHARS = {' ', '\t', '\r', '\n', '/',
                            '-', '['};
        #endregion

        /// <summary>
        /// Gets or sets the quirks processing flags for the current thread.
        /// </summary>
        public static QuirksProcessing QuirksProcessing
        {
            // Reads and writes only the calling thread's value.
            get { return _eQuirks; }
            set { _eQuirks = value; }
        }

        /// <summary>
        /// Returns an IExpression object by parsing the string passed in. No semantic analysis is performed.
        /// </summary>
        /// <param name="exp">String to parse.</param>
        /// <returns>IExpression referring to parsed expression.</returns>
        /// <exception cref="ExpressionSyntaxException">If there is a syntax error parsing the expression.</exception>
        public static IExpression[] ParseMultiple(string exp)
        {
            // A null exp makes the StringReader constructor throw ArgumentNullException before any
            // parsing or wrapping happens.
            using (TextReader reader = new StringReader(exp))
            {
                // Existing lexers are reset to the new reader rather than rebuilt, so this
                // thread's lexer, parser and tree parser are shared by every parse on it and one
                // parse must finish before the next starts.
                if (_oLexer == null)
                    _oLexer = new ExpressionsLexer(reader);
                else
                    _oLexer.resetState(reader);

                if (_oParser == null)
                {
                    // The parser is tied to this thread's lexer at creation; later calls only
                    // reset its state.
                    _oParser = new ExpressionsParser(_oLexer);
                    // Makes the parser build LocationAST nodes for its tree.
                    _oParser.setASTNodeClass(typeof(LocationAST).FullName);
                }
                else
                    _oParser.resetState();

                try
                {
                    // Parses the whole input and leaves the result in the parser's AST.
                    _oParser.expr();

                    if (_oTreeParser == null)
                        _oTreeParser = new ExpressionsTreeParser();

                    // The tree parser walks that AST and returns the expression objects, one
                    // element per expression found.
                    return _oTreeParser.expressions(_oParser.getAST());
                }
                catch (RecognitionException e)
                {
                    // Grammar errors keep the line and column reported by the recognizer.
                    throw new ExpressionSyntaxException(e.Message, e.getLine(), e.getColumn());
                }
                catch (Exception e)
                {
                    throw new ExpressionSyntaxException(e.Message, 0, 0);
                }
            }
        }

        /// <summary>
        /// Returns an IExpression object by parsing the string passed in. No semantic analysis is performed.
        /// </summary>
        /// <param name="exp">String to parse.</param>
        /// <returns>IExpression referring to parsed expression.</returns>
        /// <exception cref="ExpressionSyntaxException">If there is a syntax error parsing the expression.</exception>
        public static IExpression Parse(string exp)
        {
            // Exactly one expression is required: a null result or an array of any other length
            // throws, with -1 for both positions.
            IExpression[] oParsed = ParseMultiple(exp);
            if (oParsed == null)
                throw new ExpressionSyntaxException("String did not contain any expressions.", -1, -1);
            if (oParsed.Length != 1)
                throw new ExpressionSyntaxException("String contained " + oParsed.Length + " expressions.", -1, -1);
            return oParsed[0];
        }

        /// <summary>
        /// Returns an IExpression object by parsing the string passed in. If a semantic analysis is performed and any
        /// type errors are detected, an ExpressionSyntaxException is thrown.
        /// </summary>
        /// <param name="exp">String to parse.</param>
        /// <param name="env">Expression Environment object.</param>
        /// <returns>IExpression referring to parsed expression.</returns>
        /// <exception cref="ExpressionTypeException">If there is an Object Reference/Type error parsing the expression.</exception>
        public static IExpression[] ParseMultiple(string exp, IExpressionEnvironment env)
        {
            // Type checking runs only after the whole text parses, and the first CheckTypes
            // failure stops the loop with that exception.
            IExpression[] oExpressions = ParseMultiple(exp);
            if (oExpressions != null)
            {
                foreach (IExpression oExpression in oExpressions)
                {
                    oExpression.CheckTypes(env);
                }
            }
            return oExpressions;
        }

        /// <summary>
        /// Returns an IExpression object by parsing the string passed in. If a semantic analysis is performed and any
        /// type errors are detected, an ExpressionSyntaxException is thrown.
        /// </summary>
        /// <param name="exp">String to parse.</param>
        /// <param name="env">Expression Environment object.</param>
        /// <returns>IExpression referring to parsed expression.</returns>
        /// <exception cref="ExpressionTypeException">If there is an Object Reference/Type error parsing the expression.</exception>
        public static IExpression Parse(string exp, IExpressionEnvironment env)
        {
            // Parse has already rejected anything but a single expression, so CheckTypes runs on
            // that one tree.
            IExpression result = Parse(exp);
            if (result != null)
                result.CheckTypes(env);
            return result;
        }

        /// <summary>
        /// Return a string that can be used within an expression language script to refer
        /// to a literal value of the runtime type of the object passed in.
        /// </summary>
        /// <param name="value">Value to create literal expression for.</param>
        /// <returns>String literal expression.</returns>
        public static string GetLiteralExpression(object value)
        {
            // Null maps to the keyword null, not a quoted string.
            if (value == null)
                return "null";

            // Matching uses the exact runtime type, so byte, sbyte, char and enum values fall
            // through to the exception at the end.
            Type calcType = value.GetType();
            if (calcType == typeof(string))
                return GetLiteralExpression((string)value);
            // Integer types pass through Convert.ToInt32; values outside the int range, which an
            // integer literal cannot hold, are written as double literals.
            if ((calcType == typeof(int)) ||
                (calcType == typeof(uint)) ||
                (calcType == typeof(short)) ||
                (calcType == typeof(ushort)) ||
                (calcType == typeof(long)) ||
                (calcType == typeof(ulong)))
            {
                double number = Convert.ToDouble(value);
                return (number < int.MinValue || number > int.MaxValue) ? GetLiteralExpression(number) : GetLiteralExpression(Convert.ToInt32(value));
            }
            // Float and decimal are widened to double and printed with the double format.
            if ((calcType == typeof(double)) ||
                (calcType == typeof(float)) ||
                (calcType == typeof(decimal)))
                return GetLiteralExpression(Convert.ToDouble(value));
            if (calcType == typeof(DateTime))
                return GetLiteralExpression((DateTime)value);
            if (calcType == typeof(bool))
                return GetLiteralExpression((bool)value);
            // A Guid becomes a quoted string literal of its standard text.
            if (calcType == typeof(Guid))
                return GetLiteralExpression(((Guid)value).ToString());

            throw new ArgumentOutOfRangeException("value", "Value was not an allowed literal type");
        }

        /// <summary>
        /// Return a string that can be used within an expression language script to refer
        /// to a literal string value.
        /// </summary>
        /// <param name="value">Value to create literal expression for.</param>
        /// <returns>String literal expression.</returns>
        public static string GetLiteralExpression(string value)
        {
            // Backslashes are doubled before quotes are escaped, so O'Brien becomes 'O\'Brien' and
            // the backslash added for the quote is not itself doubled.
            return "'" + value.Replace("\\", "\\\\").Replace("'", "\\'") + "'";
        }

        /// <summary>
        /// Return a string that can be used within an expression language script to refer
        /// to a literal integer value.
        /// </summary>
        /// <param name="value">Value to create literal expression for.</param>
        /// <returns>String literal expression.</returns>
        public static string GetLiteralExpression(int value)
        {
            // Uses the current culture's integer formatting.
            return value.ToString();
        }

        /// <summary>
        /// Return a string that can be used within an expression language script to refer
        /// to a literal double value.
        /// </summary>
        /// <param name="value">Value to create literal expression for.</param>
        /// <returns>String literal expression.</returns>
        public static string GetLiteralExpression(double value)
        {
            // The pattern always keeps one digit after the point, so 3 gives "3.0" and 2.5 gives
            // "2.5", with up to 17 more digits and an invariant-culture point.
            return value.ToString("0.0################", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Return a string that can be used within an expression language script to refer
        /// to a literal DateTime value.
        /// </summary>
        /// <param name="value">Value to create literal expression for.</param>
        /// <returns>String literal expression.</returns>
        public static string GetLiteralExpression(DateTime value)
        {
            // The "s" pattern writes year-month-day, a T and hours:minutes:seconds with no
            // fraction or offset, between @ delimiters.
            return @"@" + value.ToString("s", CultureInfo.InvariantCulture) + @"@";
        }

        /// <summary>
        /// Return a string that can be used within an expression language script to refer
        /// to a literal boolean value.
        /// </summary>
        /// <param name="value">Value to create literal expression for.</param>
        /// <returns>String literal expression.</returns>
        public static string GetLiteralExpression(bool value)
        {
            // Writes "True" or "False".
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Return a runtime representation of a constant literal expression from a
        /// script string.
        /// </summary>
        /// <param name="expression">Expression string to parse to a literal value.</param>
        /// <returns>Literal value.</returns>
        public static Object GetLiteralValue(string expression)
        {
            // Parse has already demanded exactly one expression; anything that is not a literal,
            // such as a field reference, gives null here.
            ILiteralExpression result = Parse(expression) as ILiteralExpression;
            if (result == null)
                return null;

            return result.Value;
        }

        /// <summary>
        /// Return an identifier quoted in a format that can be used within an expression language
        /// script to refer to an field, constant or function name.
        /// </summary>
        /// <param name="name">Simple identifier or qualified identifier string.</param>
        /// <returns>Quoted identifier which accounts for embedded qualifiers, whitespace, or reserved words.</returns>
        public static string QuoteIdentifier(string name)
        {
            // Names without any special character come back unchanged, dots included.
            if (name.IndexOfAny(QUOTE_CHARS) == -1)
                return name;

            StringBuilder builder = new StringBuilder();
            bool periodFound = false;

            // Each dotted segment is judged on its own: "Customer.First Name" gives
            // "Customer.[First Name]", while "a-b" gives "[a-b]".
            foreach (string item in name.Split('.'))
            {
                // Writes a period before every segment except the first, rebuilding the dots
                // consumed by Split.
                if (periodFound)
                    builder.Append('.');
                else
                    periodFound = true;

                if (item.IndexOfAny(QUOTE_CHARS) == -1)
                    builder.Append(item);
                else
                    builder.AppendFormat("[{0}]", item);
            }

            return builder.ToString();
        }
    }
}
