/*
 * Turns action strings with brace-delimited property references into string.Format calls. Parse
 * splits the text into a numbered format string and a list of names, and the metadata overload
 * resolves each name against the entry schema into an ActionExpressionDetails. PushValue then
 * emits IL that loads the format string, fills an object array with each property's value and
 * calls string.Format, so the string is built when the generated code runs. Names starting with $
 * are environment variables supplied by the target builder rather than the source object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using Sage.Common.Metadata.Model;
using Sage.Common.Syndication.Properties;
using Sage.Utilities.DynamicCode;

namespace Sage.Common.Actions
{
    /// <summary>
    /// Used to parse and emit an extensible feed action expression on the target object builder.
    /// </summary>
    public class ActionExpression
    {
		#region Constants

		#region Public Members
		/// <summary>
		/// Start delimiter for a replaceable fragment.
		/// </summary>
        public const string StartArgument = "{";

		/// <summary>
		/// End delimiter for a replaceable fragment.
		/// </summary>
        public const string EndArgument = "}";
        /// <summary>
        /// Delimiter used to signify the rest of an property path is an environment variable.
        /// </summary>
        public const string EnvironmentVariable = "$";
		#endregion // Public Members
        #endregion // Constants

		#region Construction

        static ActionExpression()
        {
            // Looked up once and cached: this is the overload taking a format and an object array,
            // which matches the array the emitted code builds.
            _oString_Format = typeof(string).GetMethod(
                "Format",
                BindingFlags.Public | BindingFlags.Static, null,
                new Type[] { typeof(string), typeof(object[]) }, null);
        }
		#endregion

        #region Methods

        /// <summary>
        /// Pushes a string value resulting from a formatted action expression onto the evaluation stack.
        /// </summary>
        /// <param name="source">The source object builder.</param>
        /// <param name="target">A target expresion builder.</param>
        /// <param name="expression">Information about the action expression.</param>
        /// <returns>The type of the expression.</returns>
        /// <remarks>
        /// Because environment variables can be block scoped, they are evaluated on each invocation to handle any
        /// case where an action may be invoked by multiple threads concurrently. This is generally the case
        /// for server registered actions, but may not be for rendering actions used in custom layouts.
        /// </remarks>
        public static Type PushValue(ISourceObjectActionBuilder source, ITargetExpressionBuilder target, ActionExpressionDetails expression)
        {
            IILGenerator il = target.IL;

            string formatted;

            // The translated text is used only when the provider returns non-null, otherwise the
            // original is kept; a null format loads an empty string instead.
            if (expression.Formatted != null)
            {
                // Optionally translate the format string.
                if (target.TranslationProvider != null)
                { 
                    formatted = target.TranslationProvider.TranslateString(expression.Formatted);

                    if (formatted == null)
                        formatted = expression.Formatted;
                }
                else
                {
                    formatted = expression.Formatted;
                }

                il.Emit(System.Reflection.Emit.OpCodes.Ldstr, formatted);
            }
            else
            {
                il.Emit(System.Reflection.Emit.OpCodes.Ldstr, string.Empty);
            }

            // With no properties only the format string is left on the stack; string.Format is
            // never called, so braces in it stay as written.
            if (expression.Properties.Length == 0)
                return typeof(string); // Nothing more to do here

            // The array is kept in a local because each element store consumes the array
            // reference. It is reloaded for every property, while the format string stays beneath
            // it on the stack for the final call.
            var formatArgs = il.DeclareLocal(typeof(object[]), "formatArgs");

            il.Emit(System.Reflection.Emit.OpCodes.Ldc_I4, expression.Properties.Length);
            il.Emit(System.Reflection.Emit.OpCodes.Newarr, typeof(object));

            il.Emit(System.Reflection.Emit.OpCodes.Stloc, formatArgs);

            Type type = typeof(void);
            for (int i = 0; i < expression.Properties.Length; i++)
            {
                // Stelem needs the array, the index and the value on the stack in that order, so
                // the array and index are pushed before the property value.
                il.Emit(System.Reflection.Emit.OpCodes.Ldloc, formatArgs);
                il.Emit(System.Reflection.Emit.OpCodes.Ldc_I4, i);

                string property = expression.Properties[i];
                // Environment variables are pushed by the target without FormatValue; source
                // properties are pushed by the source and then passed to FormatValue along with
                // their type.
                if (property.StartsWith(EnvironmentVariable))
                {
                    type = target.PushEnvironmentVariable(property);
                }
                else
                {
                    type = source.PushValue(property);
                    target.FormatValue(type, property);
                }

                il.Emit(System.Reflection.Emit.OpCodes.Stelem, typeof(object));
            }

            il.Emit(System.Reflection.Emit.OpCodes.Ldloc, formatArgs);
            // string.Format consumes the format string pushed first plus the array, leaving the
            // formatted string.
            il.Emit(System.Reflection.Emit.OpCodes.Call, _oString_Format);
            return typeof(string);
        }

        /// <summary>
        /// Returns the action expression details that provides information about a given expression.
        /// </summary>
        /// <param name="expression">An action expression.</param>
        /// <param name="metaData">The source dynamic entry schema containing property definitions.</param>
        /// <returns>Details about the action expression.</returns>
        public static ActionExpressionDetails Parse(string expression, ISMERuntimeObjectProperty metaData)
        {
            ActionExpressionDetails details = new ActionExpressionDetails();

            string[] args;
            details.Formatted = Parse(expression, out args);

            // A null or empty format leaves Properties and PropertyMetaData as the empty arrays
            // set by the constructor.
            if (!string.IsNullOrEmpty(details.Formatted))
            {
                // Apply metadata to each property in the expression
                if (args != null)
                {
                    details.Properties = new string[args.Length];
                    details.PropertyMetaData = new ISMEProperty[args.Length];

                    for (int i = 0; i < args.Length; i++)
                    {
                        string property = args[i];
                        details.Properties[i] = property;

                        // Environment variables need no schema entry, so their metadata slot stays
                        // null and only RequiresEnvironment is set. For example, Order {Id} for
                        // {$User} gives Order {0} for {1}, with Properties Id and $User and
                        // metadata for Id only.
                        if (property.StartsWith(EnvironmentVariable))
                        {
                            details.RequiresEnvironment = true;
                        }
                        else
                        {
                            details.PropertyMetaData[i] = metaData[property];

                            if (details.PropertyMetaData[i] == null)
                            {
                                // Any other name missing from the schema stops parsing with an
                                // ArgumentException.
                                throw new ArgumentException(string.Format(Resources.ErrorPropertyNotFound2, property));
                            }
                        }
                    }
                }
            }

            return details;
        }

        /// <summary>
        /// Parses a formatted string into a format string and a collection of parameters.
        /// </summary>
        /// <param name="expression">The source string.</param>
        /// <param name="args">The collection of substituion parameters.</param>
        /// <returns>A string in the format suitable for <see cref="string.Format(string, object[])"/>.</returns>
        public static string Parse(string expression, out string[] args)
        {
            // Null input gives null with no arguments; text without an opening brace is returned
            // unchanged, with args null rather than an empty array.
            if (expression == null)
            {
                args = null;
                return null;
            }

            int start = expression.IndexOf(StartArgument);

            if (start == -1)
            {
                args = null;
                return expression;
            }

            StringBuilder sb = new StringBuilder();

            List<string> bindings = new List<string>();

            int read = 0;
            int count = 0;

            while (start != -1)
            {
                // Literal text up to the brace is copied, then the brace contents are recorded as
                // a binding and its index is written in their place; for example, a{x}b{y}c
                // becomes a{0}b{1}c with args x and y.
                sb.Append(expression.Substring(read, start - read));

                int endIndex = expression.IndexOf(EndArgument, start + 1);

                // Without a closing brace the binding runs to the end of the text: a{x becomes
                // a{0} with args x.
                bindings.Add(expression.Substring(start + 1, endIndex == -1 ? expression.Length - start - 1 : endIndex - start - 1));

                sb.Append(StartArgument);
                sb.Append(count);
                sb.Append(EndArgument);

                read = endIndex == -1 ? expression.Length : endIndex + 1;

                // Searching resumes after the consumed closing brace, so an opening brace inside a
                // binding, as in {a{b}, becomes part of that binding's name.
                start = expression.IndexOf(StartArgument, read);

                count++;
            }

            if (read < expression.Length)
            {
                sb.Append(expression.Substring(read));
            }

            args = bindings.ToArray();
            return sb.ToString();
        }
        #endregion // Methods

		#region Shared Members

		static System.Reflection.MethodInfo _oString_Format;
		#endregion
	}
}
