/*
 * Copies a value from the source object into a target property when processed. The source
 * attribute is a property path, or an action expression when it holds a brace; OnSetMetadata parses
 * the expression, which the target builder then formats into a string.
 */
using System;
using Sage.Common.Metadata.Model;

namespace Sage.Common.Actions
{
    /// <summary>
    /// Assigns a source property or expression to a target property.
    /// </summary>
    /// <example>
    /// <assign source="Contact/Name" target="Name"/>
    /// <assign source="Order {Id} for {$User}" target="Title"/>
    /// </example>
    public class AssignAction : Action
    {
        #region XML Constants
        private class XmlConstants
        {
            public const string Source = "source";

            public const string Target = "target";
        }
        #endregion

        #region Members
        private string _strSource;
        private string _strTarget;
        private ActionExpressionDetails _oExpression;
        #endregion

        #region Properties
        /// <summary>
        /// The source property path or action expression.
        /// </summary>
        public string Source
        {
            get { return _strSource; }
            set { _strSource = value; }
        }

        /// <summary>
        /// The property path on the target object to set.
        /// </summary>
        public string Target
        {
            get { return _strTarget; }
            set { _strTarget = value; }
        }
        #endregion

        #region Protected Methods
        protected override void OnLoadAttribute(string name, string value)
        {
            if (name == XmlConstants.Source)
                _strSource = value;
            else if (name == XmlConstants.Target)
                _strTarget = value;
        }

        protected override void OnSetMetadata(ISMERuntimeObjectProperty metaData)
        {
            if (_strSource.Contains(ActionExpression.StartArgument))
                _oExpression = ActionExpression.Parse(_strSource, metaData);
        }

        protected override void OnProcess(ISourceObjectActionBuilder source, IObjectActionBuilder target)
        {
            ITargetObjectActionBuilder targetobject = target as ITargetObjectActionBuilder;
            if (targetobject == null) return;

            if (String.IsNullOrEmpty(_strTarget))
                throw new ArgumentException(global::Sage.Common.Syndication.Properties.Resources.ErrorTargetNotSpecified);
            targetobject.CheckIfNull(_strTarget);

            Type type;
            if (_oExpression == null)
                type = source.PushValue(_strSource);
            else
            {
                ActionExpression.PushValue(source, (ITargetExpressionBuilder)target, _oExpression);
                type = typeof(String);
            }
            targetobject.SetValue(this, type, _strTarget);
        }
        #endregion
    }
}
