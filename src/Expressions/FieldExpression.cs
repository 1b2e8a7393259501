/*
 * Represents a bracketed field reference such as [Amount], keeping the source text for display and
 * the bare name for lookup. CheckTypes resolves the name against an environment's Fields and
 * caches both the field and that environment. Evaluate, SetValue and CheckReadOnly all work
 * through the cached field and wrap any failure in ExpressionUndefinedException.
 */
using System;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;

namespace Sage.Common.Expressions
{
    /// <summary>
    /// Represents field expressions, or those which parse to <![CDATA[ [fieldName] ]]>.
    /// </summary>
	public class FieldExpression : Expression, IFieldExpression, IReadOnlyAssignableExpression
	{
        #region private fields
		private string _strQuotedName;
        private string _strFieldName;
        private IDataField _oField;
        private IExpressionEnvironment _oEnvironment;
        /// <summary>
        /// Captures the text between a pair of brackets; shared by all instances and compiled once.
        /// </summary>
        private static Regex _nameRegEx = new Regex(@"\[([^\]]+)\]", RegexOptions.Compiled);
        #endregion

        #region ctor
        public FieldExpression(
			string name,
			int startLine,
			int startChar,
			int endLine,
			int endChar)
			: base(startLine, startChar, endLine, endChar)
        {
            _strQuotedName = name;
            // All instances share one static regex, so its use is serialized.
            lock (_nameRegEx)
            {
                // Each bracketed part is replaced by its contents, so [Amount] gives Amount; text
                // without brackets is kept unchanged.
                _strFieldName = _nameRegEx.Replace(name, "$1");
            }
        }
        #endregion

        #region Expression Members
        public override object Evaluate(IExpressionEnvironment env)
        {
            // Resolves again when nothing is cached, or when the environment differs from the one
            // the field was resolved against.
            if ((null == this._oField) || (env != this._oEnvironment))
            {
                CheckTypes(env);
            }

            try
            {
                return this._oField.Value;
            }
            catch (Exception ex)
            {
                // Any error reading the field is rethrown, with its message, as an
                // undefined-expression error tied to this node.
                throw new ExpressionUndefinedException(ex.Message, this);
            }
        }

        public override Type CheckTypes(IExpressionEnvironment env)
        {
            // A missing field is reported before any lookup, with the field name in quotes.
            if (!env.Fields.Contains(this.FieldName))
                throw new ExpressionUndefinedException("The field '" + this.FieldName + "' does not exist.", this);

            try
            {
                this._oField = env.Fields[this.FieldName];
                // The environment is stored with the field so Evaluate can tell when it must
                // resolve again.
                this._oEnvironment = env;
                return this._oField.Type;
            }
            catch (Exception ex)
            {
                throw new ExpressionUndefinedException(ex.Message, this);
            }
        }

        /// <summary>
        /// Gets the name of the field resolved for this expression.
        /// </summary>
        public string FieldName
        {
            get { return this._strFieldName; }
        }

        /// <summary>
        /// Attempts to set the value of a field. The environment must (at some point) resolve this field to one
        /// of its <see cref="IDataField">DataFields</see>, so that only writable fields are valid modification
        /// targets.
        /// </summary>
		/// <param name="value">The new value of the field. It should be compatible with the field's Type.</param>
        /// <param name="environment">The environment to set the field on.</param>
        public void SetValue(object value, IExpressionEnvironment environment)
        {
            // Resolves again when nothing is cached, or when the environment differs from the one
            // the field was resolved against.
            if ((null == this._oField) || (environment != this._oEnvironment))
                CheckTypes(environment);

            try
            {
                // The value is converted to the field's type before assignment; a failed
                // conversion or write is reported as undefined.
                this._oField.Value = CustomBinder.Current.ChangeType(value, this._oField.Type, null);
            }
            catch (Exception ex)
            {
                throw new ExpressionUndefinedException(ex.Message, this);
            }
        }

        /// <summary>
        /// Checks the ReadOnly state of this field as it resolves for the supplied environment.
        /// </summary>
        public bool CheckReadOnly(IExpressionEnvironment env)
        {
            if ((null == this._oField) || (env != this._oEnvironment))
                CheckTypes(env);

            try
            {
                return this._oField.ReadOnly;
            }
            catch (Exception ex)
            {
                throw new ExpressionUndefinedException(ex.Message, this);
            }
        }

        /// <summary>
        /// Accepts a visitor and calls its appropriate method for visiting a field
        /// expression and its children.
		/// </summary>
        protected override void AcceptCore(ExpressionVisitor visitor)
		{
			if (visitor.OnVisiting(this) && this.ChildrenCount > 0)
			{
				AcceptChildren(visitor, this.Children);
			}
			visitor.OnVisited(this);
		}

        public override string ToString()
        {
            // Returns the name exactly as written, brackets included.
            return _strQuotedName;
        }

        #endregion
    }
}
