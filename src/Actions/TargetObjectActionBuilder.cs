/*
 * Emits IL against the target object (second argument of the generated Process method): stores
 * the value on the stack into a property path, converting it to the property's type, and supplies
 * action expressions with environment variables read at run time from the context argument, an
 * IActionBuilderEnvironment.
 */
namespace Sage.Common.Actions
{
    using System;
    using System.Reflection;
    using System.Reflection.Emit;
    using Sage.Utilities.DynamicCode;
    using Sage.Utilities.Globalization;

    /// <summary>
    /// Action builder that sets the results of actions on the target object.
    /// </summary>
    public class TargetObjectActionBuilder : ObjectActionBuilder, ITargetObjectActionBuilder, ITargetExpressionBuilder
    {
        private static MethodInfo _oType_GetTypeFromHandle = typeof(Type).GetMethod("GetTypeFromHandle", new Type[] { typeof(RuntimeTypeHandle) });
        private static MethodInfo _oConvert_ChangeType = typeof(Convert).GetMethod("ChangeType", new Type[] { typeof(object), typeof(Type) });
        private static MethodInfo _oEnvironment_Item = typeof(IActionBuilderEnvironment).GetProperty("Item").GetGetMethod();

        private ITranslationProvider _oTranslationProvider;

        public TargetObjectActionBuilder()
            : base(OpCodes.Ldarg_2)
        {}

        public ITranslationProvider TranslationProvider
        {
            get { return _oTranslationProvider; }
            set { _oTranslationProvider = value; }
        }

        /// <summary>
        /// Stores the value of <paramref name="type"/> on the stack into <paramref name="property"/>;
        /// a value of another type goes through <see cref="Convert.ChangeType(object, Type)"/>. Into a
        /// <see cref="Nullable{T}"/> property a value of another type is stored as T, then wrapped.
        /// </summary>
        public void SetValue(Action action, Type type, string property)
        {
            IILGenerator il = IL;
            PropertyDetails details = new PropertyDetails(this.Type, property);
            Type propertyType = details.LastInfo.PropertyType;
            Type underlyingType = (type != propertyType) ? Nullable.GetUnderlyingType(propertyType) : null;
            Type valueType = underlyingType ?? propertyType;

            if (!valueType.IsAssignableFrom(type))
            {
                if (type.IsValueType)
                    il.Emit(OpCodes.Box, type);
                il.Emit(OpCodes.Ldtoken, valueType);
                il.Emit(OpCodes.Call, _oType_GetTypeFromHandle);
                il.Emit(OpCodes.Call, _oConvert_ChangeType);
                il.Emit(OpCodes.Unbox_Any, valueType);
            }
            else if (type.IsValueType && !propertyType.IsValueType)
            {
                il.Emit(OpCodes.Box, type);
            }
            if (underlyingType != null)
                il.Emit(OpCodes.Newobj, propertyType.GetConstructor(new Type[] { underlyingType }));

            LocalBuilder value = GetTempLocal("value", propertyType);
            il.Emit(OpCodes.Stloc, value);
            PushParent(GetLocal(details), details.LastArgument);
            il.Emit(OpCodes.Ldloc, value);
            il.Emit(OpCodes.Callvirt, details.LastSetMethod);
        }

        /// <summary>
        /// Pushes the variable named after the leading $ of <paramref name="name"/>.
        /// </summary>
        public Type PushEnvironmentVariable(string name)
        {
            IILGenerator il = IL;
            il.Emit(OpCodes.Ldarg_3);
            il.Emit(OpCodes.Castclass, typeof(IActionBuilderEnvironment));
            il.Emit(OpCodes.Ldstr, name.Substring(ActionExpression.EnvironmentVariable.Length));
            il.Emit(OpCodes.Callvirt, _oEnvironment_Item);
            return typeof(object);
        }

        /// <summary>
        /// Makes the value on the stack an object for the format arguments.
        /// </summary>
        public void FormatValue(Type type, string name)
        {
            if (type.IsValueType)
                IL.Emit(OpCodes.Box, type);
        }
    }
}
