/*
 * Describes one property of a described object for serializers and generated code. The identity
 * members (namespace, name, precedence and the attribute flag) all read through to the wrapped
 * ISMEProperty. The declared type is kept separately. Subclasses decide how values are read and
 * written, either through reflective calls or through emitted IL.
 */
using System;
using System.Reflection.Emit;

using Sage.Utilities.DynamicCode;
using Sage.Common.Metadata.Model;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
   public abstract class PropertyHolder
   {
      private readonly ISMEProperty _oProperty;
      private readonly Type _oPropertyType;

      /// <summary>
      /// Neither argument is checked, and a null property makes every metadata getter throw.
      /// </summary>
      protected PropertyHolder(ISMEProperty property,
         Type propertyType)
      {
         _oProperty = property;
         _oPropertyType = propertyType;
      }

      public string Namespace
      {
         get
         {
            return _oProperty.Namespace;
         }
      }

      public int Precedence
      {
         get
         {
            return _oProperty.Precedence;
         }
      }

      public bool IsAttribute
      {
         get
         {
            return _oProperty.IsAttribute;
         }
      }

      public string Name
      {
         get
         {
            return _oProperty.Name;
         }
      }

      public ISMEProperty Property
      {
         get
         {
            return _oProperty;
         }
      }

      /// <summary>
      /// Gets the declared type of the property. This will match the PropertyType from the underlying property
      /// as defined by the reflection API.
      /// </summary>
      /// <value>The type of the property.</value>
      public Type PropertyType
      {
         get
         {
            return _oPropertyType;
         }
      }

      /// <summary>
      /// Gets a value indicating whether the property can be written to.
      /// </summary>
      /// <value><c>true</c> if this instance can write; otherwise, <c>false</c>.</value>
      public abstract bool CanWrite
      {
         get;
      }

      /// <summary>
      /// Gets a value indicating whether the property has been overriden by somebody.
      /// </summary>
      /// <value><c>true</c> if this instance is overriden; otherwise, <c>false</c>.</value>
      public abstract bool IsOverriden
      {
         get;
      }

      /// <summary>
      /// Gets a value indicating whether this instance is valid.
      /// </summary>
      /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
      public abstract bool IsValid
      {
         get;
      }

      /// <summary>
      /// Gets the type of the underlying property.
      /// </summary>
      /// <value>The type of the underlying property.</value>
      public abstract Type UnderlyingPropertyType
      {
         get;
      }

      /// <summary>
      /// In DynamicPropertyHolder the target object must already be on the evaluation stack, and
      /// the value is left there, unboxed for value types.
      /// </summary>
      public abstract void EmitGetValue(IILGenerator generator);

      /// <summary>
      /// Expects the target object and then the value on the stack, and consumes both.
      /// </summary>
      public abstract void EmitSetValue(IILGenerator generator);

      /// <summary>
      /// Runtime counterparts of the emitted accessors, taking the target object as an argument.
      /// </summary>
      public abstract object GetValue(object obj);

      public abstract void SetValue(object obj, object value);

      /// <summary>
      /// Returns the attributes of type T attached to this property, or an empty array when there
      /// are none.
      /// </summary>
      public abstract T[] GetCustomAttributes<T>() where T : Attribute;
   }
}
