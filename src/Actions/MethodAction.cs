/*
 * Reads a method-call action from XML and, when processed, emits generated code that calls a named
 * method on the source. The result is then either stored in a target member or discarded. Load
 * fills two parallel arrays: the raw argument strings, and flags saying which of them are
 * expressions. OnSetMetadata must run next to parse the expression arguments against metadata.
 * OnProcess then takes one of two code paths, depending on whether parsed expressions exist and
 * whether the target builder can evaluate them.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Sage.Common.Metadata.Model;
using Sage.Utilities.DynamicCode;
using System.Reflection.Emit;

namespace Sage.Common.Actions
{
    /// <summary>
    /// Takes the application instance and calls a method on the instance which returns the result 
    /// of the method.
    /// </summary>
    /// <example>
    /// <method name="myMethod" target="payload.stateCode">
    ///		<parameter source="{pay:payload.stateCodeDesc}"/>
    /// </method>
    /// </example>
    public class MethodAction : Action
    {
        #region XML Constants
        /// <summary>
        /// Element and attribute names read by Load; the closing method element matches in any
        /// letter case, as the loader's action names do, the others by exact local name.
        /// </summary>
        private class XmlConstants
        {
            public const string Method = "method";

            public const string Name = "name";

            public const string Target = "target";

            public const string Source = "source";

            public const string Parameter = "parameter";
        }
        #endregion

        #region Members
        private string _strName;
        private string _strTarget;
        /// <summary>
        /// Raw argument text in document order; expression arguments are always stored wrapped in
        /// braces.
        /// </summary>
        private string[] _oArgs;
        /// <summary>
        /// Parsed form of each expression argument, null for literal slots; stays null until
        /// OnSetMetadata runs, which forces the raw-argument path in OnProcess.
        /// </summary>
        private ActionExpressionDetails[] _oArgExpressions;
        /// <summary>
        /// Parallel to the raw arguments: true where the argument came from a source attribute,
        /// false where it is literal element text.
        /// </summary>
        private bool[] _oArgIsProperty;
        /// <summary>
        /// Set when any parsed argument needs an expression environment; OnProcess then pushes
        /// arguments itself only if the target also implements ITargetExpressionBuilder.
        /// </summary>
        private bool _bRequiresEnvironment;
        #endregion

        #region Constructors
        public MethodAction()
        { }
        #endregion

        #region Properties
        /// <summary>
        /// The name of the method to call.
        /// </summary>
        public string Name
        {
            get { return _strName; }
            set { _strName = value; }
        }

        /// <summary>
        /// The name of the target (on the target object) to set the result of
        /// the method call to.
        /// </summary>
        public string Target
        {
            get { return _strTarget; }
            set { _strTarget = value; }
        }

        /// <summary>
        /// The arguments to pass to the method.
        /// </summary>
        public string[] Args
        {
            get { return _oArgs; }
            set { _oArgs = value; }
        }

        /// <summary>
        /// The flags to indicate whether an argument is a expression.
        /// </summary>
        public bool[] ArgIsProperty
        {
            get { return _oArgIsProperty; }
            set { _oArgIsProperty = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads the method name, the target and the parameters from the specified reader.
        /// </summary>
        /// <param name="reader">The reader positioned on the method element.</param>
        public override void Load(XmlReader reader)
        {
            _strName = reader.GetAttribute(XmlConstants.Name);

            // The name is mandatory; a missing or empty attribute fails here, before anything else
            // is read.
            if (String.IsNullOrEmpty(_strName))
            {
                throw new ArgumentException(global::Sage.Common.Syndication.Properties.Resources.ErrorMethodNotSpecified);
            }

            _strTarget = reader.GetAttribute(XmlConstants.Target);
            // A self-closing method has neither parameters nor an end tag to read up to.
            bool isEmptyElement = reader.IsEmptyElement;

            List<string> args = new List<string>();
            List<bool> argIsPropertyFlags = new List<bool>();
            // Reads forward until the closing method element; end tags of nested elements are
            // passed over, and any element other than parameter is ignored.
            while (!isEmptyElement && reader.Read())
            {
                string name = reader.LocalName;
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (String.Compare(name, XmlConstants.Method, true) == 0)
                        break;
                    continue;
                }

                if (name == XmlConstants.Parameter)
                {
                    string source = reader.GetAttribute(XmlConstants.Source);
                    // With no source, the element's text content becomes a literal argument.
                    if (string.IsNullOrEmpty(source))
                    {
                        args.Add(reader.ReadString());
                        argIsPropertyFlags.Add(false);
                    }
                    else
                    {
                        // A bare path is wrapped in braces, so payload.stateCode becomes
                        // {payload.stateCode}; a value that already contains a brace, such as
                        // {pay:payload.stateCodeDesc}, is kept as written.
                        if (!source.Contains("{"))
                        {
                            source = string.Format("{0}{1}{2}", '{', source, '}');
                        }
                        args.Add(source);
                        argIsPropertyFlags.Add(true);
                    }
                }
            }

            _oArgs = args.ToArray();
            _oArgIsProperty = argIsPropertyFlags.ToArray();
        }

        protected override void OnSetMetadata(ISMERuntimeObjectProperty metaData)
        {
            base.OnSetMetadata(metaData);
            // Relies on Load having run first so the argument arrays exist; one slot per argument
            // keeps the three arrays index-aligned.
            _oArgExpressions = new ActionExpressionDetails[_oArgs.Length];
            for (int i = 0; i < _oArgExpressions.Length; i++)
            {
                if (_oArgIsProperty[i])
                {
                    _oArgExpressions[i] = ActionExpression.Parse(_oArgs[i], metaData);
                    if (_oArgExpressions[i].RequiresEnvironment)
                        _bRequiresEnvironment = true;
                }
                else
                    _oArgExpressions[i] = null;
            }
        }

        protected override void OnProcess(ISourceObjectActionBuilder source, IObjectActionBuilder target)
        {
            ITargetObjectActionBuilder targetobject = target as ITargetObjectActionBuilder;
            // Only targets that are object action builders get any code; for any other target the
            // action emits nothing.
            if (targetobject == null) return;

            bool usetarget = (!String.IsNullOrEmpty(_strTarget));

            // The null check on the target member is emitted before the call, so it runs first in
            // the generated code.
            if (usetarget)
            {
                // if we are using the target, ensure it's not null
                targetobject.CheckIfNull(_strTarget);
            }

            IILGenerator generator = target.IL;

            System.Type returnPushedOnStack;
            // Fallback path that hands the raw strings and flags to the source builder; taken when
            // no metadata was set, or when an argument needs an environment the target cannot
            // supply.
            if (_oArgExpressions == null || (_bRequiresEnvironment && !(target is ITargetExpressionBuilder)))
            {
                returnPushedOnStack = source.CallMethod(_strName, _oArgs, _oArgIsProperty);
            }
            else
            {
                ITargetExpressionBuilder expressionBuilder = target as ITargetExpressionBuilder;
                System.Reflection.ParameterInfo[] parameters = MethodRegistration.GetMethod(_strName).GetParameters();
                // Arguments are pushed in declaration order so they line up with the method's
                // parameters; literal arguments go on as String constants, or as constants of a
                // parameter type that takes no string, into which an expression's string is converted.
                for (int i = 0; i < _oArgs.Length; ++i)
                {
                    Type parameterType = parameters[i].ParameterType;
                    bool takesString = parameterType.IsAssignableFrom(typeof(String));
                    ActionExpressionDetails expression = _oArgExpressions[i];
                    if (expression == null)
                    {
                        if (!_oArgIsProperty[i])
                            SourceObjectActionBuilder.PushValue(generator, takesString ? typeof(String) : parameterType, _oArgs[i]);
                        else
                            source.PushValue(_oArgs[i]);
                    }
                    else
                    {
                        ActionExpression.PushValue(source, expressionBuilder, expression);
                        if (!takesString)
                        {
                            generator.Emit(OpCodes.Ldtoken, parameterType);
                            generator.Emit(OpCodes.Call, typeof(Type).GetMethod("GetTypeFromHandle"));
                            generator.Emit(OpCodes.Call, typeof(Convert).GetMethod("ChangeType", new Type[] { typeof(object), typeof(Type) }));
                            generator.Emit(OpCodes.Unbox_Any, parameterType);
                        }
                    }
                }
                // Now call the method.
                returnPushedOnStack = source.CallMethod(_strName, null, null);
            }
            // With a target, the returned value is stored into it; without one, the value (if the
            // method is not void) is popped so the generated stack stays balanced.
            if (usetarget)
                targetobject.SetValue(this, returnPushedOnStack, _strTarget);
            else
            {
                if (null != generator && returnPushedOnStack != typeof(void))
                    generator.Emit(OpCodes.Pop);
            }
        }
        #endregion
    }
}
