/*
 * Exercises the XML-driven action system. ActionLoader turns an actions document into method and
 * assign actions, and ActionProcessor compiles them against a source type and a target object,
 * then runs them to copy or compute values onto the target. The Act* types give the paths in the
 * XML something to read and write, and ActLibrary adds methods once MethodRegistration.Register is
 * called. Registered methods, element names and compiled processors live in process-wide state, so
 * the reader and resource tests that compile different documents use different target subclasses.
 * Bad actions are expected to fail with ArgumentException when compiled, before anything runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Xml;
using Sage.Common.Actions;
using Sage.Common.Actions.Libraries;
using Sage.Utilities.DynamicCode;
using Xunit;
using Action = Sage.Common.Actions.Action;

namespace Sage.Common.Tests.Actions
{
    public class ActPerson { public string FullName { get; set; } }
    /// <summary>
    /// The object that paths such as Number, Person/FullName and Detail/Code are resolved against;
    /// Source() fills only Number and Person, so Detail is set only in the nested-path test.
    /// </summary>
    public class ActSource
    {
        public int Number { get; set; }
        public ActPerson Person { get; set; }
        public Inner Detail { get; set; }
        // Nested, so not IsPublic: its getters are called by reflection.
        public class Inner
        {
            public string Code { get; set; }
            /// <summary>
            /// Reached by the path Detail/Item(1), which names the indexer by its runtime name;
            /// with Code "A" it returns "A" + 1, giving "A1".
            /// </summary>
            public string this[int i] { get { return Code + i; } }
        }
    }
    /// <summary>
    /// The tests never set Contact before processing yet read Contact.Last and Contact.Count
    /// afterwards, so writing through Contact/Last is expected to create this object.
    /// </summary>
    public class ActContact
    {
        public string Last { get; set; }
        public int Count { get; set; }
    }
    public class ActTarget
    {
        public string First { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Nullable so the conversion into int? can be checked: an int source gives 7, and a name
        /// part "12" gives 12.
        /// </summary>
        public int? Maybe { get; set; }
        public ActContact Contact { get; set; }
    }
    // The processor cache is keyed by types only, so each processor gets its own target type.
    public class ActTarget2 : ActTarget { }
    public class ActTarget3 : ActTarget { }
    public class ActTarget4 : ActTarget { }

    /// <summary>
    /// Registered by type in several tests and by assembly in MethodsAreFoundByBareOrFullName,
    /// where Scale is then found through its full name.
    /// </summary>
    [MethodLibrary]
    public static class ActLibrary
    {
        /// <summary>
        /// The short parameter forces the literal "3" to be converted to short while Number stays
        /// int; with Number 7 it returns 21, with Number 3 it returns 9.
        /// </summary>
        public static int Scale(short factor, int value) { return factor * value; }
        public static string Stamp() { return "stamped"; }
        /// <summary>
        /// Returns a decimal into the string Title, so the scale shows: 1.25 * 2 is written as
        /// "2.50".
        /// </summary>
        public static decimal Twice(decimal value) { return value * 2; }
    }

    /// <summary>
    /// Supplies the {$User} variables; Contains answers from the dictionary keys.
    /// </summary>
    public class ActEnvironment : Dictionary<string, object>, IActionBuilderEnvironment
    {
        public bool Contains(string name) { return ContainsKey(name); }
    }

    public class ActionTests
    {
        /// <summary>
        /// Four actions: a literal parameter, a full-name method reading Person/FullName, a method
        /// with no target, and an assign. The leading XML comment must not count as an action. Run
        /// over Source("John Smith", 7) it gives First "Ann", Contact/Last "Smith" and Title "7".
        /// </summary>
        private const string Document = @"<?xml version='1.0'?>
<actions>
  <!-- note --><method name='GetFirstName' target='First'><parameter>Ann Marie Lee</parameter></method>
  <method name='Sage.Common.Actions.Libraries.Name.GetLastName' target='Contact/Last'>
    <parameter source='Person/FullName'/>
  </method>
  <method name='GetMiddleName'><parameter source='Person/FullName'/></method>
  <assign source='Number' target='Title'/>
</actions>";

        private static ActSource Source(string name, int number)
        {
            return new ActSource { Number = number, Person = new ActPerson { FullName = name } };
        }

        private static XmlReader Reader(string xml)
        {
            return XmlReader.Create(new StringReader(xml));
        }

        /// <summary>
        /// The shared expectations for Document run over Source("John Smith", 7).
        /// </summary>
        private static void AssertTarget(ActTarget target)
        {
            Assert.Equal("Ann", target.First);
            Assert.Equal("Smith", target.Contact.Last);
            Assert.Equal("7", target.Title);
        }

        [Fact]
        public void LoadBuildsActionsFromXml()
        {
            Sage.Common.Actions.Actions actions = ActionLoader.Load(Reader(Document));

            // Four actions despite the comment node, so actions[1] is the second method element.
            Assert.Equal(4, actions.Length);
            MethodAction method = Assert.IsType<MethodAction>(actions[1]);
            Assert.Equal("Contact/Last", method.Target);
            // A source attribute is stored wrapped in braces with ArgIsProperty true, while the
            // text parameter of actions[0] is kept as written with false.
            Assert.Equal(new[] { "{Person/FullName}" }, method.Args);
            Assert.Equal(new[] { true }, method.ArgIsProperty);
            Assert.Equal(new[] { false }, ((MethodAction)actions[0]).ArgIsProperty);
            // Looks actions up by Id; -1 matches none and returns null.
            Assert.Same(actions[3], actions.FindAction(actions[3].Id));
            Assert.Null(actions.FindAction(-1));
        }

        [Fact]
        public void RegisterActionAddsAnElementName()
        {
            // Maps the element name "copy" to AssignAction; the mapping is global and stays for
            // the rest of the run.
            ActionLoader.RegisterAction("copy", typeof(AssignAction));

            Sage.Common.Actions.Actions actions = ActionLoader.Load(Reader("<actions><copy source='a' target='b'/></actions>"));

            Assert.IsType<AssignAction>(Assert.Single(actions.Array));
        }

        [Fact]
        public void ProcessRunsMethodsAndAssignsOnTheTarget()
        {
            ActTarget target = new ActTarget();

            ActionProcessor.Process(Reader(Document), Source("John Smith", 7), target, typeof(TargetObjectActionBuilder));

            AssertTarget(target);
        }

        private class StringResources : ResourceManager
        {
            /// <summary>
            /// Answers only the name "Actions", so the processor must ask for the exact resource
            /// name it was given.
            /// </summary>
            public override string GetString(string name) { return name == "Actions" ? Document : null; }
        }

        [Fact]
        public void ProcessRunsActionsFromAResource()
        {
            ActTarget2 target = new ActTarget2();

            ActionProcessor.Process(new StringResources(), "Actions", Source("John Smith", 7), target);

            AssertTarget(target);
        }

        [Fact]
        public void ProcessorFormatsExpressionsWithVariablesFromTheContext()
        {
            const string xml = @"<actions>
  <method name='GetFirstName' target='First'><parameter source='{$User} {Person/FullName}'/></method>
  <assign source='{Person/FullName} ({$User}, {Number})' target='Contact/Last'/>
  <method name='Scale' target='Contact/Count'><parameter>3</parameter><parameter source='Number'/></method>
</actions>";
            MethodRegistration.Register(typeof(ActLibrary));
            ActTarget3 target = new ActTarget3();
            // Compiled once and run twice, which shows that source values and variables are read
            // at run time. First run with "Ann Lee", 3 and User "bob": GetFirstName("bob Ann Lee")
            // gives "bob", the assign gives "Ann Lee (bob, 3)", and Scale(3, 3) gives 9.
            IActionProcessor processor = ActionProcessor.GetProcessor(Reader(xml), typeof(ActSource), target);

            processor.Process(Source("Ann Lee", 3), target, new ActEnvironment { ["User"] = "bob" });
            Assert.Equal("bob", target.First);
            Assert.Equal("Ann Lee (bob, 3)", target.Contact.Last);
            Assert.Equal(9, target.Contact.Count);

            // The second run must give "Tom (sue, 4)", not the first run's text.
            processor.Process(Source("Tom", 4), target, new ActEnvironment { ["User"] = "sue" });
            Assert.Equal("Tom (sue, 4)", target.Contact.Last);
        }

        [Fact]
        public void MethodActionBuiltInCodeConvertsLiterals()
        {
            MethodRegistration.Register(typeof(ActLibrary));
            // Built by hand: ArgIsProperty marks "Number" as a source path and "3" as a literal,
            // so Scale(3, 7) stores 21.
            MethodAction method = new MethodAction { Name = "Scale", Target = "Contact/Count", Args = new[] { "3", "Number" }, ArgIsProperty = new[] { false, true } };
            MethodAction twice = new MethodAction { Name = "Twice", Target = "Title", Args = new[] { "1.25" }, ArgIsProperty = new[] { false } };
            ActTarget target = new ActTarget();

            ActionProcessor.GetProcessor(new Action[] { method, twice }, typeof(ActSource), target).Process(Source("x", 7), target, null);

            Assert.Equal(21, target.Contact.Count);
            Assert.Equal("2.50", target.Title);
        }

        [Theory]
        [InlineData("Detail/Code", "A")]
        [InlineData("Detail/Item(1)", "A1")]
        public void PathsIntoNestedTypesAreRead(string path, string expected)
        {
            AssignAction assign = new AssignAction { Source = path, Target = "Title" };
            ActTarget target = new ActTarget();
            ActSource source = new ActSource { Detail = new ActSource.Inner { Code = "A" } };

            // Detail/Code reads a property of the nested type, while Detail/Item(1) calls its
            // indexer.
            ActionProcessor.GetProcessor(new Action[] { assign }, typeof(ActSource), target).Process(source, target, null);

            Assert.Equal(expected, target.Title);
        }

        [Fact]
        public void ExpressionPushesAString()
        {
            // A Guid suffix gives every run a new type name in the shared module builder.
            TypeBuilder type = DynamicHelper.GetModuleBuilder(false).DefineType("ActExpression" + Guid.NewGuid().ToString("N"));
            Type[] parameters = new[] { typeof(object), typeof(object), typeof(object) };
            // The three object parameters give the emitted method room for the source, target and
            // environment arguments the builders load.
            IILGenerator il = ILGeneratorFactory.GetIILGenerator(type.DefineMethod("Run", MethodAttributes.Public, typeof(string), parameters), parameters);
            SourceObjectActionBuilder source = new SourceObjectActionBuilder();
            TargetObjectActionBuilder target = new TargetObjectActionBuilder();
            source.Initialise(il, typeof(ActSource));
            target.Initialise(il, typeof(ActTarget));
            string[] args;
            // Parse turns "n={Number}" into the format "n={0}" with Properties ["Number"].
            ActionExpressionDetails details = new ActionExpressionDetails { Formatted = ActionExpression.Parse("n={Number}", out args), Properties = args };

            // PushValue returns the type it leaves on the stack; a formatted expression is
            // expected to push a string.
            Assert.Equal(typeof(string), ActionExpression.PushValue(source, target, details));
        }

        [Theory]
        [InlineData("<actions><method name='Stamp' target='Title'/><method name='GetFirstName' target='First'><parameter>Ann Lee</parameter></method></actions>")]
        [InlineData("<actions><Method name='GetFirstName' target='First'><parameter>Ann Lee</parameter></Method><method name='Stamp' target='Title'/></actions>")]
        public void LoadEndsEachMethodAtItsOwnEnd(string xml)
        {
            MethodRegistration.Register(typeof(ActLibrary));
            ActTarget target = new ActTarget();

            ActionProcessor.GetProcessor(ActionLoader.Load(Reader(xml)).Array, typeof(ActSource), target).Process(Source("x", 7), target, null);

            Assert.Equal("stamped", target.Title);
            Assert.Equal("Ann", target.First);
        }

        [Theory]
        [InlineData("<assign source='Number' target='Maybe'/>", 7)]
        [InlineData("<method name='GetFirstName' target='Maybe'><parameter>12 May</parameter></method>", 12)]
        public void ValuesAreStoredIntoNullableProperties(string xml, int expected)
        {
            ActTarget target = new ActTarget();

            ActionProcessor.GetProcessor(ActionLoader.Load(Reader(xml)).Array, typeof(ActSource), target).Process(Source("x", 7), target, null);

            Assert.Equal(expected, target.Maybe);
        }

        [Fact]
        public void MethodsAreFoundByBareOrFullName()
        {
            MethodRegistration.Register(typeof(ActLibrary).Assembly);

            // Lookup ignores case and accepts a full name or a bare name; a name nothing
            // registered throws ArgumentException.
            Assert.Same(typeof(ActLibrary).GetMethod("Scale"), MethodRegistration.GetMethod("sage.common.tests.actions.ActLibrary.SCALE"));
            Assert.Same(typeof(Name).GetMethod("GetFirstName"), MethodRegistration.GetMethod("getfirstname"));
            Assert.Throws<ArgumentException>(() => MethodRegistration.GetMethod("Nope"));
        }

        [Theory]
        [InlineData("Ann Marie Lee", "Ann", "Marie", "Lee")]
        [InlineData("A B C D", "A", "B C", "D")]
        [InlineData("Ann", "Ann", null, null)]
        public void NameSplitsAFullName(string name, string first, string middle, string last)
        {
            Assert.Equal(first, Name.GetFirstName(name));
            Assert.Equal(middle, Name.GetMiddleName(name));
            Assert.Equal(last, Name.GetLastName(name));
        }

        [Theory]
        [InlineData("Order {Id} for {$User}", "Order {0} for {1}", new[] { "Id", "$User" })]
        [InlineData("a{x", "a{0}", new[] { "x" })]
        [InlineData("plain", "plain", null)]
        public void ParseNumbersTheArguments(string expression, string formatted, string[] args)
        {
            string[] parsed;
            Assert.Equal(formatted, ActionExpression.Parse(expression, out parsed));
            Assert.Equal(args, parsed);
        }

        [Theory]
        [InlineData("<method name='Nope'><parameter>x</parameter></method>", "The method 'Nope' is not registered.")]
        [InlineData("<method target='First'><parameter>x</parameter></method>", "No method name was given for a method action.")]
        [InlineData("<method name='GetFirstName'><parameter source='Person/Nope'/></method>", "The property 'Person/Nope' was not found.")]
        [InlineData("<assign source='Nope' target='First'/>", "The property 'Nope' was not found on type 'Sage.Common.Tests.Actions.ActSource'.")]
        [InlineData("<assign source='Number'/>", "No target was given for an assign action.")]
        public void BadActionsFailWhenCompiled(string xml, string message)
        {
            ArgumentException e = Assert.Throws<ArgumentException>(
                () => ActionProcessor.GetProcessor(Reader(xml), typeof(ActSource), new ActTarget4()));
            Assert.Equal(message, e.Message);
        }

        [Fact]
        public void WrongArgumentCountFails()
        {
            MethodAction method = new MethodAction { Name = "GetFirstName", Args = new[] { "a", "b" }, ArgIsProperty = new[] { false, false } };

            ArgumentException e = Assert.Throws<ArgumentException>(
                () => ActionProcessor.GetProcessor(new Action[] { method }, typeof(ActSource), null));
            // The message reports both the given count and the method's parameter count.
            Assert.Equal("2 argument(s) were given for method 'GetFirstName', which takes 1.", e.Message);
        }
    }
}
