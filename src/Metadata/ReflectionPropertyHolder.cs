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
    public class ReflectionPropertyHolder : PropertyHolder
    {
        private readonly PropertyInfo _oPropertyInfo;
        private readonly bool _bIsOverriden;

        public ReflectionPropertyHolder(ISMEProperty property)
            : this(property, null, false)
        {
        }

        public ReflectionPropertyHolder(ISMEProperty property, PropertyInfo propertyInfo, bool isOverriden)
            : base(property, propertyInfo == null ? TypeInfoHelper.GetType(property) : propertyInfo.PropertyType)
        {
            _oPropertyInfo = propertyInfo;
            _bIsOverriden = isOverriden;
        }

        public PropertyInfo PropertyInfo
        {
            get { return _oPropertyInfo; }
        }

        public override bool CanWrite
        {
            get { return _oPropertyInfo != null && _oPropertyInfo.GetSetMethod() != null; }
        }

        public override bool IsOverriden
        {
            get { return _bIsOverriden; }
        }

        public override bool IsValid
        {
            get { return _oPropertyInfo != null; }
        }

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

        public override object GetValue(object obj)
        {
            return _oPropertyInfo.GetValue(obj, null);
        }

        public override void SetValue(object obj, object value)
        {
            _oPropertyInfo.SetValue(obj, value, null);
        }

        public override T[] GetCustomAttributes<T>()
        {
            return _oPropertyInfo == null ? new T[0] : (T[])_oPropertyInfo.GetCustomAttributes(typeof(T), true);
        }
    }
}
