/*
 * Accesses properties of objects that expose their values by name through IDynamicObject rather
 * than through compiled members. Reflective calls and emitted IL both end in the static GetValue
 * and SetValue helpers, which index the object by the property name. For that reason every
 * property is reported as writable, valid and not overridden.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

using Sage.Utilities.DynamicCode;
using Sage.Common.Syndication;
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
   public class DynamicPropertyHolder : PropertyHolder
   {
      #region    Fields

      private static readonly MethodInfo _getValueMethod;
      private static readonly MethodInfo _setValueMethod;
      private readonly Attribute[] _customAttributes;

      #endregion Fields

      #region    Constructors

      static DynamicPropertyHolder()
      {
         // The Public and Static flags exclude the instance overrides, so each name resolves to
         // the one static helper. Adding another public static overload with the same name would
         // make GetMethod throw an ambiguity exception.
         _getValueMethod = typeof(DynamicPropertyHolder).GetMethod("GetValue", BindingFlags.Public | BindingFlags.Static);
         _setValueMethod = typeof(DynamicPropertyHolder).GetMethod("SetValue", BindingFlags.Public | BindingFlags.Static);
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="DynamicPropertyHolder"/> class.
      /// </summary>
      /// <param name="property">The property.</param>
      public DynamicPropertyHolder(ISMEProperty property)
         : this(property, TypeInfoHelper.GetType(property))
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="DynamicPropertyHolder"/> class.
      /// </summary>
      /// <param name="property">The property.</param>
      /// <param name="propertyType">Type of the property.</param>
      public DynamicPropertyHolder(ISMEProperty property, Type propertyType)
         : this(property, propertyType, new Attribute[] { })
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="DynamicPropertyHolder"/> class.
      /// </summary>
      /// <param name="property">The property.</param>
      /// <param name="propertyType">Type of the property.</param>
      /// <param name="customAttributes">The custom attributes.</param>
      public DynamicPropertyHolder(ISMEProperty property, Type propertyType,
         Attribute[] customAttributes)
         : base(property, propertyType)
      {
         // Kept as passed; a null array makes GetCustomAttributes throw.
         _customAttributes = customAttributes;
      }

      #endregion Constructors

      public override bool CanWrite
      {
         get
         {
            return true;
         }
      }

      public override bool IsOverriden
      {
         get
         {
            return false;
         }
      }

      public override bool IsValid
      {
         get
         {
            return true;
         }
      }

      public override Type UnderlyingPropertyType
      {
         get
         {
            return PropertyType;
         }
      }

      public override void EmitGetValue(IILGenerator generator)
      {
         // With the target already on the stack, this pushes the name so the call matches
         // GetValue(obj, name).
         generator.Emit(OpCodes.Ldstr, Name);
         generator.Emit(OpCodes.Call, _getValueMethod);
         // The helper returns object, so value types are unboxed, while reference types stay typed
         // as object.
         if (PropertyType.IsValueType)
            generator.Emit(OpCodes.Unbox_Any, PropertyType);
      }

      public override void EmitSetValue(IILGenerator generator)
      {
         // Boxing must come before the name is pushed, because it acts on the value at the top of
         // the stack; this gives the obj, value, name order that SetValue expects.
         if (PropertyType.IsValueType)
            generator.Emit(OpCodes.Box, PropertyType);
         generator.Emit(OpCodes.Ldstr, Name);
         generator.Emit(OpCodes.Call, _setValueMethod);
      }

      public override object GetValue(object obj)
      {
         return GetValue(obj, Name);
      }

      public override void SetValue(object obj, object value)
      {
         SetValue(obj, value, Name);
      }

      public static object GetValue(object obj, string name)
      {
         // Throws InvalidCastException when the object does not implement IDynamicObject.
         return ((IDynamicObject) obj)[name];
      }

      public static void SetValue(object obj, object value, string name)
      {
         ((IDynamicObject) obj)[name] = value;
      }

      public override T[] GetCustomAttributes<T>()
      {
         List<T> results = new List<T>();
         foreach (Attribute attribute in _customAttributes)
         {
            // Subclasses of T match too: with T as Attribute, every stored attribute is returned.
            if (attribute is T)
               results.Add((T)(object) attribute);
         }
         return results.ToArray();
      }
   }
}
