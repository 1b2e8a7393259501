/*
 * Tests the expression language. ExpressionLibrary.Parse and ParseMultiple turn text into
 * IExpression trees, CheckTypes resolves names and result types against an IExpressionEnvironment,
 * and Evaluate computes a value; InstanceExpressionEnvironment exposes a customer object's members
 * as fields. Parsing with an environment also type-checks, so unknown names and type errors come
 * out of Parse itself, while parsing without one accepts any name. QuirksProcessing is a static
 * setting that changes division by zero and member access on null, so EvalWithQuirks restores None
 * afterwards. The rest covers ToString round trips, literal helpers, identifier quoting, the
 * visitor and batch operations on an Expressions list.
 */
using System;
using System.Reflection;
using Sage.Common.Expressions;
using Xunit;
using ExpressionList = Sage.Common.Expressions.Expressions;

namespace Sage.Common.Tests.Expressions
{
    public class ExpressionLibraryTests
    {
        /// <summary>
        /// One environment is used both to type-check during Parse and to evaluate.
        /// </summary>
        private static object Eval(string text, object instance)
        {
            IExpressionEnvironment env = new InstanceExpressionEnvironment(instance);
            return ExpressionLibrary.Parse(text, env).Evaluate(env);
        }

        private static object Eval(string text)
        {
            return Eval(text, ExprCustomer.Create());
        }

        /// <summary>
        /// The finally block resets the static setting even when evaluation throws, so a quirk
        /// never leaks into other tests.
        /// </summary>
        private static object EvalWithQuirks(string text, QuirksProcessing quirks)
        {
            ExpressionLibrary.QuirksProcessing = quirks;
            try { return Eval(text); }
            finally { ExpressionLibrary.QuirksProcessing = QuirksProcessing.None; }
        }

        [Fact]
        public void ParseMultiple_SplitsOnSeparatorsWithoutCheckingNames()
        {
            IExpression[] parsed = ExpressionLibrary.ParseMultiple("Nope + 1, 2;\n  x");

            Assert.Equal(3, parsed.Length);
            Assert.Equal("Nope + 1", parsed[0].ToString());
            Assert.Equal(new[] { 2, 3, 2, 3 }, new[] { parsed[2].StartLine, parsed[2].StartCharacter, parsed[2].EndLine, parsed[2].EndCharacter });
        }

        [Fact]
        public void ParseWithEnvironment_ReturnsTheResultType()
        {
            IExpressionEnvironment env = new InstanceExpressionEnvironment(ExprCustomer.Create());

            // Comparisons and LIKE give bool, and Age * Rate gives double.
            Assert.Equal(typeof(bool), ExpressionLibrary.Parse("Age > 40 and Name like 'A%'", env).CheckTypes(env));
            Assert.Equal(typeof(double), ExpressionLibrary.ParseMultiple("Age * Rate", env)[0].CheckTypes(env));
        }

        /// <summary>
        /// The customer gives Age 42, Name "Ann O'Neil" and Address City "Leeds". "!false or 1 / 0
        /// = 1" is true without a division error, so the right side is skipped once the left is
        /// true. "7 / 2" gives int 3, so int division truncates. "2 ^ 3 ^ 2" gives 512.0, so ^
        /// groups to the right: 2 ^ 9. A date minus a date compares with a number.
        /// </summary>
        [Theory]
        // literals
        [InlineData("42", 42)]
        [InlineData("2.5", 2.5)]
        [InlineData(@"'O\'B\\'", @"O'B\")]
        [InlineData("TRUE", true)]
        [InlineData("false", false)]
        [InlineData("null", null)]
        // fields
        [InlineData("Age", 42)]
        [InlineData("[Name]", "Ann O'Neil")]
        // logic
        [InlineData("true and false || true", true)]
        [InlineData("Age > 40 && not (Age = 42)", false)]
        [InlineData("!false or 1 / 0 = 1", true)]
        // equality and ordering
        [InlineData("Age = 42", true)]
        [InlineData("Age eq 42.0", true)]
        [InlineData("Age <> 41", true)]
        [InlineData("Name ne null", true)]
        [InlineData("Tag = 42", true)]
        [InlineData("Tag <> 42", false)]
        [InlineData("Rate < 2", true)]
        [InlineData("Age lt 42", false)]
        [InlineData("Age <= 42", true)]
        [InlineData("Age le 42", true)]
        [InlineData("Age > 42", false)]
        [InlineData("Age gt 41", true)]
        [InlineData("Age >= 43", false)]
        [InlineData("Age gteq 42", true)]
        [InlineData("Born > @1980-05-05@", true)]
        [InlineData("'b' > 'a'", true)]
        // range, membership, pattern
        [InlineData("Age between 42 and 50", true)]
        [InlineData("Age BETWEEN 1 AND 41", false)]
        [InlineData("Age in (1, 42)", true)]
        [InlineData("Age not in (1, 42)", false)]
        [InlineData("Name like 'ann%'", true)]
        [InlineData("Name like '_nn O_Neil'", true)]
        [InlineData("Name like 'Ann'", false)]
        [InlineData("Name not like '%x%'", true)]
        // arithmetic
        [InlineData("1 + 2 * 3", 7)]
        [InlineData("'a' + 'b'", "ab")]
        [InlineData("Age - 2.5", 39.5)]
        [InlineData("7 / 2", 3)]
        [InlineData("7 % 4", 3)]
        [InlineData("2 ^ 3 ^ 2", 512.0)]
        [InlineData("-Age + 2", -40)]
        [InlineData("-2.5", -2.5)]
        [InlineData("Born - @1980-01-01@ > 30", true)]
        // conditional, grouping
        [InlineData("Age > 40 ? 'old' : 'young'", "old")]
        [InlineData("(1 + 2) * 3", 9)]
        // method calls and property access
        [InlineData("Name->Substring(4, 1)", "O")]
        [InlineData("Address->City", "Leeds")]
        [InlineData("Address$[City]->Length", 5)]
        [InlineData("Address$[City]->Substring(1, 2)", "ee")]
        public void Evaluate_OperatorFamilies(string text, object expected)
        {
            // The expected value is boxed, so the result type must match exactly: 42 has to come
            // back as int, not long or double.
            Assert.Equal(expected, Eval(text));
        }

        [Fact]
        public void Evaluate_DateArithmeticAndLiteral()
        {
            // Adding or subtracting a number moves Born by whole days; the two results put Born at
            // 1980-05-06.
            Assert.Equal(new DateTime(1980, 5, 8), Eval("Born + 2"));
            Assert.Equal(new DateTime(1980, 5, 5), Eval("Born - 1"));
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), Eval("@2020-01-02T03:04:05@"));
        }

        [Fact]
        public void Evaluate_OperatorInheritedFromBaseType()
        {
            // Price is a Money whose + operator is found on a base type; the result's Value is
            // expected to be 5.
            Assert.Equal(5m, ((Money)Eval("Price + Price")).Value);
        }

        [Fact]
        public void Evaluate_AssignmentStoresConvertedValue()
        {
            ExprCustomer customer = ExprCustomer.Create();

            // 50.4 is converted to int when stored, and the assignment yields the stored 50.
            Assert.Equal(50, Eval("Age := 50.4", customer));
            Assert.Equal("York", Eval("Address->City := 'York'", customer));
            Assert.Equal(50, customer.Age);
            Assert.Equal("York", customer.Address.City);

            ExprCustomer other = ExprCustomer.Create();
            // Parsed against one customer and evaluated against another, only the second changes,
            // so the tree does not keep the instance it was parsed with.
            ExpressionLibrary.Parse("Age := 7", new InstanceExpressionEnvironment(customer)).Evaluate(new InstanceExpressionEnvironment(other));
            Assert.Equal(new[] { 50, 7 }, new[] { customer.Age, other.Age });
        }

        /// <summary>
        /// Assigning to a read-only field or property, operators with unsupported operand types,
        /// and BETWEEN with mismatched types must all fail during Parse.
        /// </summary>
        [Theory]
        [InlineData("[Code] := 'x'", "field is read only")]
        [InlineData("Address->City->Length := 1", "property is read only")]
        [InlineData("Age + 'x'", "'+' is not defined")]
        [InlineData("Lib + 1", "'+' is not defined")]
        [InlineData("-Name", "'-' is not defined")]
        [InlineData("Name like 1", "'LIKE' is not defined")]
        [InlineData("Age between 'a' and 'b'", "Type mismatch")]
        public void CheckTypes_RejectsTypeErrors(string text, string message)
        {
            IExpressionEnvironment env = new InstanceExpressionEnvironment(ExprCustomer.Create());

            ExpressionTypeException e = Assert.Throws<ExpressionTypeException>(() => ExpressionLibrary.Parse(text, env));
            Assert.Contains(message, e.Message);
        }

        [Theory]
        [InlineData("Nope + 1", "The field 'Nope' does not exist.")]
        [InlineData("Address->Street", "Cannot access property 'Street' - property does not exist.")]
        [InlineData("Name->Nope()", "Cannot access method 'Nope' - method does not exist.")]
        public void CheckTypes_RejectsUnknownNames(string text, string message)
        {
            IExpressionEnvironment env = new InstanceExpressionEnvironment(ExprCustomer.Create());

            // Unknown fields, properties and methods raise ExpressionUndefinedException with these
            // exact messages.
            Assert.Equal(message, Assert.Throws<ExpressionUndefinedException>(() => ExpressionLibrary.Parse(text, env)).Message);
        }

        /// <summary>
        /// Lines and columns are 1-based and point where parsing stops: "1 +" fails at column 4,
        /// the end of input; "1 &amp; 2" fails at the lone &amp; in column 3; "'abc" fails at
        /// column 5, past the unclosed string.
        /// </summary>
        [Theory]
        [InlineData("1 +", 1, 4)]
        [InlineData("Age\n  + * 2", 2, 5)]
        [InlineData("(1 + 2", 1, 7)]
        [InlineData("1 & 2", 1, 3)]
        [InlineData("'abc", 1, 5)]
        [InlineData("1 2", 1, 3)]
        public void Parse_SyntaxErrorCarriesPosition(string text, int line, int column)
        {
            ExpressionSyntaxException e = Assert.Throws<ExpressionSyntaxException>(() => ExpressionLibrary.Parse(text));

            Assert.Equal(new[] { line, column }, new[] { e.Line, e.Column });
            Assert.Equal(3, ExpressionLibrary.Parse("1 + 2").Evaluate(null)); // the per-thread parser recovers
        }

        [Fact]
        public void Parse_RejectsMoreThanOneExpression()
        {
            ExpressionSyntaxException e = Assert.Throws<ExpressionSyntaxException>(() => ExpressionLibrary.Parse("1, 2"));

            // The message counts the expressions found.
            Assert.Equal("String contained 2 expressions.", e.Message);
        }

        [Theory]
        [InlineData("7 / 0")]
        [InlineData("7 % 0")]
        public void Evaluate_DivideByZero(string text)
        {
            Assert.Throws<DivideByZeroException>(() => Eval(text));
            // With DivByZeroIsZero, both / and % by zero yield int 0.
            Assert.Equal(0, EvalWithQuirks(text, QuirksProcessing.DivByZeroIsZero));
        }

        [Theory]
        [InlineData("Boss->Name")]
        [InlineData("Boss->GetHashCode()")]
        public void Evaluate_MemberAccessOnNull(string text)
        {
            // Boss is null, so reading a property or calling a method through it throws
            // TargetException unless the quirk turns the result into null.
            Assert.Throws<TargetException>(() => Eval(text));
            Assert.Null(EvalWithQuirks(text, QuirksProcessing.MemberAccessOnNullObjectsIsNull));
        }

        [Fact]
        public void Evaluate_FunctionFromCallersEnvironment()
        {
            // FunctionEnvironment supplies Twice; its argument type is checked during Parse, and
            // an unknown function is undefined.
            FunctionEnvironment env = new FunctionEnvironment(ExprCustomer.Create());

            Assert.Equal(84, ExpressionLibrary.Parse("Twice(Age)", env).Evaluate(env));
            Assert.Throws<ExpressionTypeException>(() => ExpressionLibrary.Parse("Twice('a')", env));
            Assert.Throws<ExpressionUndefinedException>(() => ExpressionLibrary.Parse("Thrice(1)", env));
        }

        /// <summary>
        /// ToString writes keywords in upper case and word operators as symbols: != becomes
        /// &lt;&gt;, mul/div/mod become * / %, lteq and ge become &lt;= and &gt;=, &amp;&amp;
        /// becomes AND, $ becomes -&gt;, dates gain a time and true becomes True. Parsing the
        /// written text must give the same text.
        /// </summary>
        [Theory]
        [InlineData("a and not b or c", "a AND NOT b OR c")]
        [InlineData("-[x] + 2 != 3 - y", "-[x] + 2 <> 3 - y")]
        [InlineData("a mul (b div c) mod d ^ 2", "a * (b / c) % d ^ 2")]
        [InlineData("x not like 'a%' && y like 'b'", "x NOT LIKE 'a%' AND y LIKE 'b'")]
        [InlineData("x lteq 1 or x ge 2", "x <= 1 OR x >= 2")]
        [InlineData("x between 1 and 2.5 ? x in (1, 2) : x not in (3)", "x BETWEEN 1 AND 2.5 ? x IN (1, 2) : x NOT IN (3)")]
        [InlineData("f(1, 'it\\'s') $ g() -> [h i]", "f(1, 'it\\'s')->g()->[h i]")]
        [InlineData("a := @2020-01-02@ = true", "a := @2020-01-02T00:00:00@ = True")]
        public void ToString_WritesTextThatParsesBack(string text, string expected)
        {
            string written = ExpressionLibrary.Parse(text).ToString();

            Assert.Equal(expected, written);
            Assert.Equal(written, ExpressionLibrary.Parse(written).ToString());
        }

        /// <summary>
        /// 3.0 is written "3.0" so that it reads back as a double, not an int.
        /// </summary>
        [Theory]
        [InlineData(@"O'B\", @"'O\'B\\'")]
        [InlineData(42, "42")]
        [InlineData(3.0, "3.0")]
        [InlineData(true, "True")]
        [InlineData(null, "null")]
        public void LiteralHelpers_RoundTrip(object value, string literal)
        {
            Assert.Equal(literal, ExpressionLibrary.GetLiteralExpression(value));
            Assert.Equal(value, ExpressionLibrary.GetLiteralValue(literal));
        }

        [Fact]
        public void LiteralHelpers_DatesAndNonLiterals()
        {
            DateTime date = new DateTime(2020, 1, 2, 3, 4, 5);

            Assert.Equal(date, ExpressionLibrary.GetLiteralValue(ExpressionLibrary.GetLiteralExpression(date)));
            Assert.Null(ExpressionLibrary.GetLiteralValue("Age"));
            // A char has no literal form and is rejected with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => ExpressionLibrary.GetLiteralExpression((object)'c'));
        }

        /// <summary>
        /// Names are split at dots, and only segments that would not lex as identifiers, such as
        /// those with a space or a hyphen, are bracketed; parsing the result gives back the
        /// original field name.
        /// </summary>
        [Theory]
        [InlineData("Name", "Name")]
        [InlineData("Customer.First Name", "Customer.[First Name]")]
        [InlineData("a-b", "[a-b]")]
        public void QuoteIdentifier_BracketsSegmentsThatWouldNotLex(string name, string quoted)
        {
            Assert.Equal(quoted, ExpressionLibrary.QuoteIdentifier(name));
            Assert.Equal(name, ((IFieldExpression)ExpressionLibrary.Parse(quoted)).FieldName);
        }

        /// <summary>
        /// OnPreVisiting counts nodes; returning false for LikeExpression keeps the visit out of
        /// its children.
        /// </summary>
        private class FieldCounter : ExpressionVisitor
        {
            public int Nodes;
            public string Fields = "";
            public override bool OnPreVisiting(Expression e) { Nodes++; return true; }
            public override bool OnVisiting(FieldExpression e) { Fields += e.FieldName + ";"; return true; }
            public override bool OnVisiting(LikeExpression e) { return false; }
        }

        [Fact]
        public void Accept_VisitsTypedNodesAndSkipsRefusedChildren()
        {
            FieldCounter visitor = new FieldCounter();

            ((Expression)ExpressionLibrary.Parse("(-a + b->c) > 1 AND d LIKE 'x'")).Accept(visitor);

            // c is reached through -> rather than as a field, and d sits under the refused LIKE,
            // so only a and b are recorded.
            Assert.Equal("a;b;", visitor.Fields);
            Assert.Equal(10, visitor.Nodes);
        }

        [Fact]
        public void Expressions_BatchOperations()
        {
            IExpressionEnvironment env = new FunctionEnvironment(ExprCustomer.Create());
            ExpressionList list = new ExpressionList();
            list.AddRange(ExpressionLibrary.ParseMultiple("Age, Name = 'x'; Twice(2)"));

            // CheckTypes returns one type per expression in order; Twice(2) gives int.
            Assert.Equal(new[] { typeof(int), typeof(bool), typeof(int) }, list.CheckTypes(env));
            Assert.Equal(new object[] { 42, false, 4 }, ExpressionList.Evaluate(list, env));
            list.Reset();
        }
    }
}
