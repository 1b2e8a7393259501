/*
 * Emits IL for actions whose input is the feed entry's source object, reading property paths from
 * it and calling registered action methods. The static constructor caches reflection methods used
 * to emit a late-bound getter call when a property's declaring type is not public; public types
 * get a direct call of the getter instead. CallMethod pushes each argument either as a property
 * read or as a literal converted to the parameter type, then emits the call and boxes a non-class,
 * non-void result. The IL generator, local lookup and instance pushing come from the base builder.
 */
namespace Sage.Common.Actions
{
    using System;
    using System.Reflection;
    using System.Reflection.Emit;
    using Sage.Utilities.DynamicCode;
    using Sage.Common.Syndication.Properties;
    using Sage.Common.Metadata;

    /// <summary>
    /// Action builder that has the initial object as the <see cref="IEntry.Source"/> object
    /// which represents the Entry as reported by the Feed.
    /// </summary>
    public class SourceObjectActionBuilder : ObjectActionBuilder, ISourceObjectActionBuilder
    {
        #region Variable declarations
        /// <summary>
        /// Type.GetProperty(string), used in the late-bound getter sequence.
        /// </summary>
        private static MethodInfo _oType_GetProperty;
        /// <summary>
        /// Type.GetTypeFromHandle, which turns the ldtoken handle into a Type object.
        /// </summary>
        private static MethodInfo _oType_GetTypeFromHandle;
        /// <summary>
        /// PropertyInfo.GetGetMethod with no parameters, used to obtain the getter from the
        /// PropertyInfo.
        /// </summary>
        private static MethodInfo _oPropertyInfo_GetGetMethod;
        /// <summary>
        /// MethodInfo.Invoke(object, object[]), which runs that getter and leaves its result as an
        /// object.
        /// </summary>
        private static MethodInfo _oMethodInfo_Invoke;
        #endregion

        static SourceObjectActionBuilder()
        {
            Type tType = typeof(Type);
            _oType_GetProperty = tType.GetMethod("GetProperty", new Type[] { typeof(string) });
            _oType_GetTypeFromHandle = tType.GetMethod("GetTypeFromHandle", new Type[] { typeof(RuntimeTypeHandle) });
            _oPropertyInfo_GetGetMethod = typeof(PropertyInfo).GetMethod("GetGetMethod", new Type[] { });
            _oMethodInfo_Invoke = typeof(MethodInfo).GetMethod("Invoke", new Type[] { typeof(object), typeof(object[]) });
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceObjectActionBuilder"/> class.
        /// </summary>
        public SourceObjectActionBuilder()
            : base(OpCodes.Ldarg_1)
        {}


        /// <summary>
        /// Emits a property.
        /// </summary>
        /// <param name="property">String of property.</param>
        /// <returns>Object <see cref="Type"/> of return.</returns>
        Type ISourceObjectActionBuilder.PushValue(string property)
        {
            // The property path is resolved against this builder's Type, and the returned type is
            // that of the last property in the path.
            PropertyDetails details = new PropertyDetails(this.Type, property);
            LocalBuilder local = this.GetLocal(details);
            this.PushValue(local, details);
            return details.LastInfo.PropertyType;
        }


        Type ISourceObjectActionBuilder.CallMethod(string name, string[] args, bool[] argIsProperty)
        {
            // The method comes from the registry by name; its parameters decide how literal
            // arguments are converted.
            MethodInfo info = MethodRegistration.GetMethod(name);

            // With null args no arguments are pushed and the count check is skipped.
            if (args != null)
            {
                ParameterInfo[] infos = info.GetParameters();

                // The argument count must equal the parameter count exactly; a mismatch throws
                // before any argument IL is emitted.
                if (infos.Length != args.Length)
                {
                    throw new ArgumentException(string.Format(Resources.ErrorMethodParameterCountMismatch,
                        args.Length, name, infos.Length));
                }

                for (int i = 0; i < args.Length; i++)
                {
                    string arg = args[i];

                    // argIsProperty is read at the same index as args, so it must be at least as
                    // long.
                    if (argIsProperty[i])
                    {
                        PropertyDetails details = new PropertyDetails(this.Type, arg);
                        LocalBuilder local = this.GetLocal(details);
                        this.PushValue(local, details);
                    }
                    else
                    {
                        try
                        {
                            // Literal text is converted to the parameter type and loaded as a
                            // constant; any conversion failure is rewrapped with the argument's
                            // position.
                            PushValue(IL, infos[i].ParameterType, arg);
                        }
                        catch (Exception inner)
                        {
                            throw new ArgumentException(string.Format(
                                Resources.ErrorMethodParameterTypeMismatch, i), inner);
                        }
                    }
                }
            }

            IILGenerator il = IL;
            il.Emit(OpCodes.Call, info);

            // A result whose type is not a class is boxed, so the value left on the stack is an
            // object reference; a void method leaves nothing and reports void.
            if (!info.ReturnType.IsClass && info.ReturnType != typeof(void))
            {
                il.Emit(OpCodes.Box, info.ReturnType);
                return typeof(object);
            }

            return info.ReturnType;
        }


        private void PushValue(LocalBuilder local, PropertyDetails property)
        {
            IILGenerator il = IL;
            // Handle Internal types
            Type declaringType = property.LastInfo.DeclaringType;

            // A non-public declaring type gets a reflective call at run time instead of a direct
            // call to the getter.
            if (!declaringType.IsPublic)
            {
                // The stack runs: Type from token, PropertyInfo by name, getter MethodInfo, then
                // target and arguments for Invoke, leaving the property value as an object.
                il.Emit(OpCodes.Ldtoken, declaringType);
                il.Emit(OpCodes.Call, _oType_GetTypeFromHandle);
                il.Emit(OpCodes.Ldstr, property.LastName);
                il.Emit(OpCodes.Call, _oType_GetProperty);
                il.Emit(OpCodes.Call, _oPropertyInfo_GetGetMethod);
                // The target is the local holding the parent (the instance for a single segment);
                // an index goes to the getter inside the argument array.
                this.PushParent(local, int.MaxValue);
                if (property.LastArgument == int.MaxValue)
                    il.Emit(OpCodes.Ldnull);
                else
                {
                    il.Emit(OpCodes.Ldc_I4_1);
                    il.Emit(OpCodes.Newarr, typeof(object));
                    il.Emit(OpCodes.Dup);
                    il.Emit(OpCodes.Ldc_I4_0);
                    il.Emit(OpCodes.Ldc_I4, property.LastArgument);
                    il.Emit(OpCodes.Box, typeof(int));
                    il.Emit(OpCodes.Stelem_Ref);
                }
                il.Emit(OpCodes.Call, _oMethodInfo_Invoke);

                // Invoke returns a boxed object, so value-type properties are unboxed back to
                // their own type.
                if (property.LastInfo.PropertyType.IsValueType)
                    il.Emit(OpCodes.Unbox_Any, property.LastInfo.PropertyType);
            }
            else
            {
                // Public declaring types load the instance, and an index when there is one, then
                // call the getter directly.
                this.PushInstance(local, property);
                MethodInfo info = property.LastGetMethod;
                il.Emit(OpCodes.Callvirt, info);
            }
        }

        private void PushInstance(LocalBuilder local, PropertyDetails property)
        {
            IILGenerator il = IL;

            // Without a local the base builder pushes the instance; otherwise the local holding it
            // is loaded.
            if (local == null)
            {
                this.PushInstance();
            }
            else
            {
                il.Emit(OpCodes.Ldloc, local);
            }

            // int.MaxValue means no index; any other value is loaded as an int argument for the
            // getter.
            int index = property.LastArgument;

            if (index != int.MaxValue)
            {
                il.Emit(OpCodes.Ldc_I4, index);
            }
        }


        internal static void PushValue(IILGenerator il, Type type, string arg)
        {
            // Strings are loaded as they are, with no conversion.
            if (type == typeof(string))
            {
                il.Emit(OpCodes.Ldstr, arg);
            }
            else
            {
                // Other text goes through Convert.ChangeType, so "42" for an int parameter becomes
                // 42 and is emitted with Ldc_I4; unparsable text throws here.
                object value = Convert.ChangeType(arg, type);

                // Each supported type gets its own constant opcode, a decimal its constructor from
                // its parts; any other type, bool included, throws ArgumentException.
                if (type == (typeof(float)))
                    il.Emit(OpCodes.Ldc_R4, (float)value);
                else if (type == typeof(double))
                    il.Emit(OpCodes.Ldc_R8, (double)value);
                else if (type == typeof(decimal))
                {
                    int[] bits = decimal.GetBits((decimal)value);
                    il.Emit(OpCodes.Ldc_I4, bits[0]);
                    il.Emit(OpCodes.Ldc_I4, bits[1]);
                    il.Emit(OpCodes.Ldc_I4, bits[2]);
                    il.Emit(OpCodes.Ldc_I4, bits[3] < 0 ? 1 : 0);
                    il.Emit(OpCodes.Ldc_I4, (bits[3] >> 16) & 0xFF);
                    il.Emit(OpCodes.Newobj, typeof(decimal).GetConstructor(new Type[] { typeof(int), typeof(int), typeof(int), typeof(bool), typeof(byte) }));
                }
                else if (type == typeof(int))
                    il.Emit(OpCodes.Ldc_I4, (int)value);
                else if (type == typeof(long))
                    il.Emit(OpCodes.Ldc_I8, (long)value);
                else if (type == typeof(short) || type == typeof(byte))
                    il.Emit(OpCodes.Ldc_I4, Convert.ToInt32(value));
                else
                    throw new ArgumentException();
            }
        }
    }
}
