/*
 * Marks a class, at most once, with the name of a property that holds its payload detached, plus a
 * flag for using only shallow properties.
 */
using System;

namespace Sage.Common.Syndication
{
   /// <summary>
   /// Marks a class whose payload is held detached in the given property.
   /// </summary>
   [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
   public class XmlDetachedPayloadAttribute : Attribute
   {
      /// <summary>
      /// Only a name is stored; nothing checks that the class has such a property.
      /// </summary>
      private string _strProperty;
      /// <summary>
      /// True unless the two-argument constructor passes false.
      /// </summary>
      private bool _bShallowPropertiesOnly;

      /// <summary>
      /// Initializes a new instance of the <see cref="XmlDetachedPayloadAttribute"/> class.
      /// </summary>
      /// <param name="property">The property.</param>
      public XmlDetachedPayloadAttribute(string property)
         : this(property, true)
      {
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="XmlDetachedPayloadAttribute"/> class.
      /// </summary>
      /// <param name="property">The property.</param>
      /// <param name="shallowPropertiesOnly">Whether only shallow properties are used.</param>
      public XmlDetachedPayloadAttribute(string property, bool shallowPropertiesOnly)
      {
         // The single-argument constructor reaches here with the flag set to true.
         _strProperty = property;
         _bShallowPropertiesOnly = shallowPropertiesOnly;
      }

      /// <summary>Gets the property.</summary>
      public string Property
      {
         get { return _strProperty; }
      }

      /// <summary>Gets a value indicating whether only shallow properties are used.</summary>
      public bool ShallowPropertiesOnly
      {
         get { return _bShallowPropertiesOnly; }
      }
   }
}
