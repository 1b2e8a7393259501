/*
 * Pairs a metadata entry with a CLR property and reads or writes its value through reflection or
 * through emitted getter and setter calls. The PropertyInfo may be null when the metadata has no
 * matching CLR property; the holder is then not valid.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

using Sage.Utilities.DynamicCode;
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Property holder that reads and writes a CLR property through reflection or emitted getter and setter calls.
    /// </summary>
    public class ReflectionPropertyHolder : PropertyHolder
    {
        private readonly PropertyInfo _oPropertyInfo;
        private readonly bool _bIsOverriden;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionPropertyHolder"/> class without a CLR property, so the holder is not valid.
        /// </summary>
        /// <param name="property">The property.</param>
        public ReflectionPropertyHolder(ISMEProperty property)
            : this(property, null, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReflectionPropertyHolder"/> class.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <param name="propertyInfo">The CLR property, or null when there is none.</param>
        /// <param name="isOverriden">Whether the property has been overriden.</param>
        public ReflectionPropertyHolder(ISMEProperty property, PropertyInfo propertyInfo, bool isOverriden)
            : base(property, propertyInfo == null ? TypeInfoHelper.GetType(property) : propertyInfo.PropertyType)
        {
            _oPropertyInfo = propertyInfo;
            _bIsOverriden = isOverriden;
        }

        /// <summary>
        /// Gets the CLR property, or null when the metadata has no matching property.
        /// </summary>
        public PropertyInfo PropertyInfo
        {
            get { return _oPropertyInfo; }
        }

        /// <summary>
        /// Gets a value indicating whether the CLR property exists and has a public setter.
        /// </summary>
        public override bool CanWrite
        {
            get { return _oPropertyInfo != null && _oPropertyInfo.GetSetMethod() != null; }
        }

        /// <summary>
        /// Gets a value indicating whether the property has been overriden, as given to the constructor.
        /// </summary>
        public override bool IsOverriden
        {
            get { return _bIsOverriden; }
        }

        /// <summary>
        /// Gets a value indicating whether the holder has a CLR property.
        /// </summary>
        public override bool IsValid
        {
            get { return _oPropertyInfo != null; }
        }

        /// <summary>
        /// Gets the type of the CLR property, else the declared property type.
        /// </summary>
        public override Type UnderlyingPropertyType
        {
            get { return _oPropertyInfo == null ? PropertyType : _oPropertyInfo.PropertyType; }
        }

        /// <summary>
        /// Expects the target object on the stack and leaves the value there.
        /// </summary>
        public override void EmitGetValue(IILGenerator generator)
        {
            MethodInfo getter = _oPropertyInfo.GetGetMethod();
            generator.Emit(getter.IsVirtual ? OpCodes.Callvirt : OpCodes.Call, getter);
        }

        /// <summary>
        /// Expects the target object and then the value on the stack, and consumes both.
        /// </summary>
        public override void EmitSetValue(IILGenerator generator)
        {
            MethodInfo setter = _oPropertyInfo.GetSetMethod();
            generator.Emit(setter.IsVirtual ? OpCodes.Callvirt : OpCodes.Call, setter);
        }

        /// <summary>
        /// Returns the value of the CLR property of the object through reflection.
        /// </summary>
        public override object GetValue(object obj)
        {
            return _oPropertyInfo.GetValue(obj, null);
        }

        /// <summary>
        /// Sets the value of the CLR property of the object through reflection.
        /// </summary>
        public override void SetValue(object obj, object value)
        {
            _oPropertyInfo.SetValue(obj, value, null);
        }

        /// <summary>
        /// Returns the attributes of type T on the CLR property, inherited ones included, or an empty array without a property.
        /// </summary>
        public override T[] GetCustomAttributes<T>()
        {
            return _oPropertyInfo == null ? new T[0] : (T[])_oPropertyInfo.GetCustomAttributes(typeof(T), true);
        }
    }
}
