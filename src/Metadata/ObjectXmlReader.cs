/*
 * Builds, at run time, a hidden subclass of a runtime reader type for each combination of target
 * type, container type, generator class and nested flag, emits IL for its members, and caches one
 * instance of it. Every GetReader overload funnels into GetReaderWorker, which checks a static
 * cache under a lock and calls CreateReader on a miss. CreateReader gives a fresh generator its
 * TypeBuilder, container type and target type, then CreateInstance emits the members in a fixed
 * order: Deserialize, then the constructor, then ReadAttribute and ReadElement. The constructor
 * fills two maps that give each XML attribute and element an integer index, and the two Read
 * methods switch on that index. The virtual Read* helpers choose the runtime reader method used
 * for each kind of property, so subclasses can override how each kind is read.
 */
namespace Sage.Common.Metadata
{
  using System;
  using System.Collections.Generic;
  using System.Xml;
  using System.Reflection;
  using System.Reflection.Emit;
  using Sage.Utilities.DynamicCode;
  using Sage.Common.Syndication;
  using Sage.Common.Metadata.Model;

  /// <summary>
  ///   This object follows the template pattern to architect the 
  ///   code generation for deserializing the object.  Subclasses
  ///   of this object can supply their own custom read methods.
  /// </summary>
  public class ObjectXmlReader : FastXmlReader
  {
    /// <summary>
    /// Cache of generated readers, shared by all threads and all generator subclasses; every access
    /// locks on the dictionary itself. An entry stays until InvalidateCachedReader removes it.
    /// </summary>
    static Dictionary<TypeKey, IObjectXmlReader> _oTypeToReader = new Dictionary<TypeKey, IObjectXmlReader>();

    /// <summary>
    /// Handles to non-public instance methods of RuntimeObjectXmlReader, resolved once in the
    /// static constructor and emitted as call targets; the generic ones are closed with
    /// MakeGenericMethod for each property type at generation time.
    /// </summary>
    static MethodInfo _oRuntimeObjectXmlReader_AddElementName;
    static MethodInfo _oRuntimeObjectXmlReader_AddAttributeName;
    static MethodInfo _oRuntimeObjectXmlReader_AddDetachedElementName;
    static MethodInfo _oRuntimeObjectXmlReader_AddDetachedAttributeName;
    static MethodInfo _oRuntimeObjectXmlReader_AddElementGroup;
    static MethodInfo _oRuntimeObjectXmlReader_ReadReference;
    static MethodInfo _oRuntimeObjectXmlReader_CopyList;

    // value readers
    static MethodInfo _oRuntimeObjectXmlReader_ReadValueAttribute;
    static MethodInfo _oRuntimeObjectXmlReader_ReadValueElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadNullableValueElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadValueList;
    static MethodInfo _oRuntimeObjectXmlReader_ReadNullableValueList;

    // date readers
    static MethodInfo _oRuntimeObjectXmlReader_ReadDateAttribute;
    static MethodInfo _oRuntimeObjectXmlReader_ReadDateElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadNullableDateElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadDateList;
    static MethodInfo _oRuntimeObjectXmlReader_ReadNullableDateList;

    // simple readers
    static MethodInfo _oRuntimeObjectXmlReader_ReadSimpleReferenceAttribute;
    static MethodInfo _oRuntimeObjectXmlReader_ReadSimpleReferenceElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadSimpleReferenceList;

    // blob readers
    static MethodInfo _oRuntimeObjectXmlReader_ReadBlobAttribute;
    static MethodInfo _oRuntimeObjectXmlReader_ReadBlobElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadBlobList;

    // uri readers
    static MethodInfo _oRuntimeObjectXmlReader_ReadUriAttribute;
    static MethodInfo _oRuntimeObjectXmlReader_ReadUriElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadUriList;

    // string readers
    static MethodInfo _oRuntimeObjectXmlReader_ReadStringAttribute;
    static MethodInfo _oRuntimeObjectXmlReader_ReadStringElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadStringList;

    // reference readers
    static MethodInfo _oRuntimeObjectXmlReader_ReadReferenceElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadReferenceList;

    // enum readers
    static MethodInfo _oRuntimeObjectXmlReader_ReadEnumAttribute;
    static MethodInfo _oRuntimeObjectXmlReader_ReadEnumElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadNullableEnumElement;
    static MethodInfo _oRuntimeObjectXmlReader_ReadEnumList;
    static MethodInfo _oRuntimeObjectXmlReader_ReadNullableEnumList;

    /// <summary>
    /// SetPropertyReference uses this overload to create a collection when the property is null at
    /// read time.
    /// </summary>
    static MethodInfo _oActivator_CreateInstance = typeof(Activator).GetMethod("CreateInstance", new Type[] { typeof(Type) });
    /// <summary>
    /// GenerateRead emits this call and pops its boolean result.
    /// </summary>
    static MethodInfo _oXmlReader_Read = typeof(XmlReader).GetMethod("Read");
    /// <summary>
    /// Lets the emitted Deserialize fall back to a name fixed at generation time when the caller
    /// passes null or an empty string.
    /// </summary>
    static MethodInfo _oString_IsNullOrEmpty = typeof(string).GetMethod("IsNullOrEmpty", BindingFlags.Static | BindingFlags.Public);
    /// <summary>
    /// Pairs with ldtoken in PushType to produce a Type object at run time.
    /// </summary>
    static MethodInfo _oType_GetTypeFromHandle = typeof(Type).GetMethod("GetTypeFromHandle", new Type[] { typeof(RuntimeTypeHandle) });

    /// <summary>
    /// CreateReader sets these three fields before CreateInstance runs; generation reads _oType and
    /// _oTypeBuilder directly.
    /// </summary>
    Type _oContainerType;
    Type _oType;
    TypeBuilder _oTypeBuilder;

    /// <summary>
    /// The field initializers above run before this body. Each name must match exactly one
    /// non-public instance method of RuntimeObjectXmlReader. A missing name leaves the field null,
    /// and the failure only shows later, when that field is emitted or made generic. An overloaded
    /// name makes GetMethod throw AmbiguousMatchException, which surfaces as a
    /// TypeInitializationException on first use of the class.
    /// </summary>
    static ObjectXmlReader()
    {
      BindingFlags iFlags = BindingFlags.NonPublic | BindingFlags.Instance;

      Type oRuntimeObjectXmlReader = typeof(RuntimeObjectXmlReader);
      _oRuntimeObjectXmlReader_AddElementName = oRuntimeObjectXmlReader.GetMethod("AddElementName", iFlags);
      _oRuntimeObjectXmlReader_AddAttributeName = oRuntimeObjectXmlReader.GetMethod("AddAttributeName", iFlags);
      _oRuntimeObjectXmlReader_AddDetachedElementName = oRuntimeObjectXmlReader.GetMethod("AddDetachedElementName", iFlags);
      _oRuntimeObjectXmlReader_AddDetachedAttributeName = oRuntimeObjectXmlReader.GetMethod("AddDetachedAttributeName", iFlags);
      _oRuntimeObjectXmlReader_AddElementGroup = oRuntimeObjectXmlReader.GetMethod("AddElementGroup", iFlags);
      _oRuntimeObjectXmlReader_ReadReference = oRuntimeObjectXmlReader.GetMethod("ReadReference", iFlags);
      _oRuntimeObjectXmlReader_CopyList = oRuntimeObjectXmlReader.GetMethod("CopyList", iFlags);

      // value methods
      _oRuntimeObjectXmlReader_ReadValueAttribute = oRuntimeObjectXmlReader.GetMethod("ReadValueAttribute", iFlags);
      _oRuntimeObjectXmlReader_ReadValueElement = oRuntimeObjectXmlReader.GetMethod("ReadValueElement", iFlags);
      _oRuntimeObjectXmlReader_ReadNullableValueElement = oRuntimeObjectXmlReader.GetMethod("ReadNullableValueElement", iFlags);
      _oRuntimeObjectXmlReader_ReadValueList = oRuntimeObjectXmlReader.GetMethod("ReadValueList", iFlags);
      _oRuntimeObjectXmlReader_ReadNullableValueList = oRuntimeObjectXmlReader.GetMethod("ReadNullableValueList", iFlags);

      // date methods
      _oRuntimeObjectXmlReader_ReadDateAttribute = oRuntimeObjectXmlReader.GetMethod("ReadDateAttribute", iFlags);
      _oRuntimeObjectXmlReader_ReadDateElement = oRuntimeObjectXmlReader.GetMethod("ReadDateElement", iFlags);
      _oRuntimeObjectXmlReader_ReadNullableDateElement = oRuntimeObjectXmlReader.GetMethod("ReadNullableDateElement", iFlags);
      _oRuntimeObjectXmlReader_ReadDateList = oRuntimeObjectXmlReader.GetMethod("ReadDateList", iFlags);
      _oRuntimeObjectXmlReader_ReadNullableDateList = oRuntimeObjectXmlReader.GetMethod("ReadNullableDateList", iFlags);

      // simple reference methods
      _oRuntimeObjectXmlReader_ReadSimpleReferenceAttribute = oRuntimeObjectXmlReader.GetMethod("ReadSimpleReferenceAttribute", iFlags);
      _oRuntimeObjectXmlReader_ReadSimpleReferenceElement = oRuntimeObjectXmlReader.GetMethod("ReadSimpleReferenceElement", iFlags);
      _oRuntimeObjectXmlReader_ReadSimpleReferenceList = oRuntimeObjectXmlReader.GetMethod("ReadSimpleReferenceList", iFlags);

      // blob methods
      _oRuntimeObjectXmlReader_ReadBlobAttribute = oRuntimeObjectXmlReader.GetMethod("ReadBlobAttribute", iFlags);
      _oRuntimeObjectXmlReader_ReadBlobElement = oRuntimeObjectXmlReader.GetMethod("ReadBlobElement", iFlags);
      _oRuntimeObjectXmlReader_ReadBlobList = oRuntimeObjectXmlReader.GetMethod("ReadBlobList", iFlags);

      // uri methods
      _oRuntimeObjectXmlReader_ReadUriAttribute = oRuntimeObjectXmlReader.GetMethod("ReadUriAttribute", iFlags);
      _oRuntimeObjectXmlReader_ReadUriElement = oRuntimeObjectXmlReader.GetMethod("ReadUriElement", iFlags);
      _oRuntimeObjectXmlReader_ReadUriList = oRuntimeObjectXmlReader.GetMethod("ReadUriList", iFlags);

      // string methods
      _oRuntimeObjectXmlReader_ReadStringAttribute = oRuntimeObjectXmlReader.GetMethod("ReadStringAttribute", iFlags);
      _oRuntimeObjectXmlReader_ReadStringElement = oRuntimeObjectXmlReader.GetMethod("ReadStringElement", iFlags);
      _oRuntimeObjectXmlReader_ReadStringList = oRuntimeObjectXmlReader.GetMethod("ReadStringList", iFlags);

      // reference methods
      _oRuntimeObjectXmlReader_ReadReferenceElement = oRuntimeObjectXmlReader.GetMethod("ReadReferenceElement", iFlags);
      _oRuntimeObjectXmlReader_ReadReferenceList = oRuntimeObjectXmlReader.GetMethod("ReadReferenceList", iFlags);

      // enum methods
      _oRuntimeObjectXmlReader_ReadEnumAttribute = oRuntimeObjectXmlReader.GetMethod("ReadEnumAttribute", iFlags);
      _oRuntimeObjectXmlReader_ReadEnumElement = oRuntimeObjectXmlReader.GetMethod("ReadEnumElement", iFlags);
      _oRuntimeObjectXmlReader_ReadNullableEnumElement = oRuntimeObjectXmlReader.GetMethod("ReadNullableEnumElement", iFlags);
      _oRuntimeObjectXmlReader_ReadEnumList = oRuntimeObjectXmlReader.GetMethod("ReadEnumList", iFlags);
      _oRuntimeObjectXmlReader_ReadNullableEnumList = oRuntimeObjectXmlReader.GetMethod("ReadNullableEnumList", iFlags);
    }

    #region Public Properties

    /// <summary>
    /// Part of the cache key; CreateReader stores here the containerType given to GetReaderWorker,
    /// and the public GetReader overloads always pass null for it.
    /// </summary>
    public Type ContainerType
    {
      get { return _oContainerType; }
      set { _oContainerType = value; }
    }

    /// <summary>
    /// The CLR type whose metadata drives every emitted member; it must be set before
    /// CreateInstance.
    /// </summary>
    public Type Type
    {
      get { return _oType; }
      set { _oType = value; }
    }

    #endregion // Public Properties

    #region Private Properties

    /// <summary>
    /// The reader type under construction; CreateReader sets it and, once every member is emitted,
    /// calls CreateType on it.
    /// </summary>
    TypeBuilder TypeBuilder
    {
      get { return _oTypeBuilder; }
      set { _oTypeBuilder = value; }
    }

    #endregion // Private Properties

    #region Helper Classes

    /// <summary>
    /// Cache key: two requests share a reader only when the container type, target type, generator
    /// class and nested flag all match.
    /// </summary>
    class TypeKey
    {
      Type _oContainerType;
      Type _oType;
      Type _oXmlReader;
      bool _bIsNested;

      #region Constructor

      public TypeKey(Type containerType, Type type, Type xmlReader, ISerializationSettings settings)
      {
        _oContainerType = containerType;
        _oType = type;
        _oXmlReader = xmlReader;
        // Only whether the settings treat the type as nested is kept, not the settings object. Two
        // different settings instances that agree on nesting therefore reuse one reader, and null
        // settings count as not nested.
        _bIsNested = (settings != null) && settings.IsNestedType(type);
      }

      #endregion // Constructor

      #region Public Properties

      public Type Type
      {
        get { return _oType; }
      }

      #endregion // Public Properties

      #region Public Methods

      /// <summary>
      /// Fields are compared with ==; for an argument that is not a TypeKey this falls back to
      /// object.Equals.
      /// </summary>
      public override bool Equals(object obj)
      {
        TypeKey typeKey = obj as TypeKey;
        if (typeKey != null)
        {
          return
              (typeKey._oContainerType == _oContainerType) &&
              (typeKey._oType == _oType) && 
              (typeKey._oXmlReader == _oXmlReader) &&
              (typeKey._bIsNested == _bIsNested);
        }

        return base.Equals(obj);
      }

      /// <summary>
      /// XOR of the member hashes. The container type is mixed in only when present, so a null
      /// container adds nothing; _oXmlReader is always typeof(T) and never null.
      /// </summary>
      public override int GetHashCode()
      {
        int iHashCode = _oType.GetHashCode() ^
                        _oXmlReader.GetHashCode() ^
                        _bIsNested.GetHashCode();

        if (_oContainerType != null)
        {
          iHashCode = iHashCode ^ _oContainerType.GetHashCode();
        }

        return iHashCode;
      }

      #endregion // Public Methods
    }

    /// <summary>
    /// Pairs a property with its qualified XML name, built from the property name and the
    /// property's namespace; it is the key of the attribute and element index maps.
    /// </summary>
    class PropertyDetails
    {
      public PropertyHolder Property;
      public XmlQualifiedName Name;
      public PropertyDetails(PropertyHolder property, string name)
      {
        Property = property;
        Name = new XmlQualifiedName(name, property.Namespace);
      }

      /// <summary>
      /// Hashing and equality use only the qualified name. Two properties with the same name and
      /// namespace are therefore one key, and the later one replaces the earlier entry in a map.
      /// </summary>
      public override int GetHashCode()
      {
        return Name.GetHashCode();
      }

      public override bool Equals(object obj)
      {
        PropertyDetails details = obj as PropertyDetails;
        if (details == null)
        {
          return false;
        }

        return (details.Name == Name);
      }
    }

    #endregion // Helper Classes

    #region Protected Properties

    /// <summary>
    /// Base class of the emitted type. An override may return another type, but that type needs a
    /// non-public parameterless instance constructor, because GenerateConstructor looks one up with
    /// exactly those flags and emits a call to it.
    /// </summary>
    protected virtual Type BaseRuntimeReader
    {
      get { return typeof(RuntimeObjectXmlReader); }
    }

    #endregion // Protected Properties

    #region Public Methods

    /// <summary>
    /// Shorthand for the base generator with no settings and no container type.
    /// </summary>
    public static IObjectXmlReader GetReader(Type type)
    {
      return GetReader<ObjectXmlReader>(type);
    }

    public static IObjectXmlReader GetReader(Type type, ISerializationSettings settings)
    {
      return GetReader<ObjectXmlReader>(type, settings);
    }

    /// <summary>
    ///   Retrieve an ObjectXmlReader for the specified type. 
    /// </summary>
    /// <typeparam name="T">The type of the ObjectXmlReader to use to create the object xml reader.</typeparam>
    /// <param name="type">The type an object xml reader will be created for.</param>
    /// <param name="settings">Settings used during serialization.</param>
    /// <returns>An xml reader, which represents the object.</returns>
    public static IObjectXmlReader GetReader<T>(Type type, ISerializationSettings settings) where T : ObjectXmlReader, new()
    {
      return GetReaderWorker<T>(null, type, settings);
    }

    /// <summary>
    ///   Retrieve an ObjectXmlReader for the specified type. 
    /// </summary>
    /// <typeparam name="T">The type of the ObjectXmlReader to use to create the object xml reader.</typeparam>
    /// <param name="type">The type an object xml reader will be created for.</param>
    /// <returns>An xml reader, which represents the object.</returns>
    public static IObjectXmlReader GetReader<T>(Type type) where T : ObjectXmlReader, new()
    {
      return GetReaderWorker<T>(null, type, null);
    }

    /// <summary>
    ///   Retrieve an ObjectXmlReader for the specified type. 
    /// </summary>
    /// <typeparam name="T">The type of the ObjectXmlReader to use to create the object xml reader.</typeparam>
    /// <param name="type">The type an object xml reader will be created for.</param>
    /// <returns>An xml reader, which represents the object.</returns>
    public static IObjectXmlReader GetReaderWorker<T>(Type containerType, Type type, ISerializationSettings settings) where T : ObjectXmlReader, new()
    {
      // The lock covers lookup, generation and insertion. Concurrent callers with the same key get
      // one reader, but every other lookup waits while IL is being emitted.
      lock (_oTypeToReader)
      {
        // typeof(T) is part of the key, so each generator subclass gets its own reader for the
        // same type. Example: GetReader<ObjectXmlReader>(typeof(Foo)) and
        // GetReader<MyReader>(typeof(Foo)) create two cache entries.
        TypeKey typeKey = new TypeKey(containerType, type, typeof(T), settings);
        IObjectXmlReader ret;

        if (!_oTypeToReader.TryGetValue(typeKey, out ret))
        {
          ret = CreateReader<T>(containerType, type, settings);
          _oTypeToReader[typeKey] = ret;
        }

        return ret;
      }
    }

    /// <summary>
    /// Order matters here. TypeBuilder, ContainerType and Type must be set before CreateInstance
    /// emits code that reads them, and CreateType can run only after every member is emitted.
    /// </summary>
    static IObjectXmlReader CreateReader<T>(Type containerType, Type type, ISerializationSettings settings) where T : ObjectXmlReader, new()
    {
      T objectXmlReader = new T();

      ModuleBuilder builder = type.GetModuleBuilder();
      // A GUID in "N" format (32 hex digits, no dashes) keeps each generated type name unique
      // within the module, also when a type is regenerated after invalidation.
      TypeBuilder typeBuilder = builder.DefineType("ObjectXmlReader" + Guid.NewGuid().ToString("N"), TypeAttributes.NotPublic, objectXmlReader.BaseRuntimeReader);
      objectXmlReader.TypeBuilder = typeBuilder;
      objectXmlReader.ContainerType = containerType;
      objectXmlReader.Type = type;
      objectXmlReader.CreateInstance(settings);
      // Activator uses the public parameterless constructor emitted by GenerateConstructor; the
      // cast needs the BaseRuntimeReader type to implement IObjectXmlReader.
      return (IObjectXmlReader)Activator.CreateInstance(typeBuilder.CreateType(), null);
    }

    /// <summary>
    /// Removes every cached reader whose target type matches, whatever its container type,
    /// generator class or nested flag, so the next GetReader call for that type generates a new
    /// one.
    /// </summary>
    internal static void InvalidateCachedReader(Type type)
    {
      lock (_oTypeToReader)
      {
        foreach (TypeKey key in new List<TypeKey>(_oTypeToReader.Keys))
        {
          if (key.Type == type)
          {
            // Remove the key. This is safe since it is a new list above.
            _oTypeToReader.Remove(key);
          }
        }
      }
    }

    /// <summary>
    /// Generates the members without a fixed root name, so the emitted Deserialize falls back to
    /// the metadata name when it is called with an empty name.
    /// </summary>
    public void CreateInstance(ISerializationSettings settings)
    {
      CreateInstance(null, settings);
    }

    /// <summary>
    /// Emits the members rather than reading XML. The given name becomes the fallback root name
    /// inside the emitted Deserialize, and no settings are used, so nested-type filtering is off.
    /// </summary>
    public void Deserialize(string name)
    {
      CreateInstance(name, null);
    }

    #endregion // Public Methods

    #region Common Emit Helpers

    /// <summary>
    /// The emitted signatures fix the argument numbers: arg 0 is the reader instance, and arg 2 is
    /// the target object in Deserialize and the component in ReadAttribute and ReadElement, so this
    /// helper loads the same role in all three.
    /// </summary>
    protected void PushObject()
    {
      ILGenerator.Emit(OpCodes.Ldarg_2);
    }

    protected void PushName()
    {
      // Arg 3 is the name string only in Deserialize; in ReadAttribute and ReadElement it is the
      // integer index, so this helper is meaningful only while Deserialize is being emitted.
      ILGenerator.Emit(OpCodes.Ldarg_3);
    }

    protected void PushType(PropertyHolder property)
    {
      // ldtoken followed by GetTypeFromHandle is the IL form of typeof(PropertyType), resolved
      // when the emitted code runs.
      ILGenerator.Emit(OpCodes.Ldtoken, property.PropertyType);
      ILGenerator.Emit(OpCodes.Call, _oType_GetTypeFromHandle);
    }

    protected void PushSettings()
    {
      // Arg 4 is the settings parameter in every emitted method; ldarg with an index is used
      // because IL has no short ldarg_4 opcode.
      ILGenerator.Emit(OpCodes.Ldarg, 4);
    }

    /// <summary>
    /// Lists and arrays are keyed by the item name that ObjectXmlWriter computes, so reading uses
    /// the same names as writing; every other property uses its own name and namespace.
    /// GenerateConstructorWorker may still swap this for a container name.
    /// </summary>
    protected virtual XmlQualifiedName GetName(PropertyHolder property, ISerializationSettings settings)
    {
      if (property.IsListType() || property.IsArrayType())
      {
        return ObjectXmlWriter.GetCollectionItemName(property, settings);
      }

      return new XmlQualifiedName(property.Name, property.Namespace);
    }

    /// <summary>
    /// Moves the XmlReader on by one node and discards the bool that Read returns, which keeps the
    /// evaluation stack balanced.
    /// </summary>
    protected void GenerateRead()
    {
      PushReader();
      ILGenerator.Emit(OpCodes.Callvirt, _oXmlReader_Read);
      ILGenerator.Emit(OpCodes.Pop);
    }

    /// <summary>
    /// Only the local name is pushed. A property without a container name yields null, and the
    /// runtime list readers receive that null as their container argument.
    /// </summary>
    protected void PushContainerName(PropertyHolder property)
    {
      XmlQualifiedName xmlName = ObjectXmlWriter.GetCollectionContainerName(property);
      if (xmlName == null)
      {
        ILGenerator.Emit(OpCodes.Ldnull);
      }
      else
      {
        ILGenerator.Emit(OpCodes.Ldstr, xmlName.Name);
      }
    }

    protected void PushItemName(PropertyHolder property, ISerializationSettings settings)
    {
      // Only the local part of the item name is pushed, not its namespace.
      XmlQualifiedName xmlName = ObjectXmlWriter.GetCollectionItemName(property, settings);
      ILGenerator.Emit(OpCodes.Ldstr, xmlName.Name);
    }

    #endregion // Common Emit Helpers

    #region Read Emit Helpers

    /// <summary>
    /// A nullable enum is read from the attribute as its underlying enum and then wrapped by the
    /// Nullable&lt;T&gt; constructor, so this path always yields a value. Example: a property of
    /// type DayOfWeek? emits ReadEnumAttribute&lt;DayOfWeek&gt; followed by newobj
    /// Nullable&lt;DayOfWeek&gt;(DayOfWeek).
    /// </summary>
    protected virtual void ReadEnumAttribute(PropertyHolder property)
    {
      PushThis();
      PushReader();
      if (property.IsNullableType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadEnumAttribute.MakeGenericMethod(property.GetUnderlyingType()));
        ILGenerator.Emit(OpCodes.Newobj, property.PropertyType.GetConstructor(new Type[] { property.GetUnderlyingType() }));
      }
      else
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadEnumAttribute.MakeGenericMethod(property.PropertyType));
      }
    }

    /// <summary>
    /// Unlike the attribute path, a nullable enum here uses its own runtime method, closed over the
    /// underlying type, with no wrapping emitted.
    /// </summary>
    protected virtual void ReadEnumElement(PropertyHolder property)
    {
      PushThis();
      PushReader();
      if (property.IsNullableType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadNullableEnumElement.MakeGenericMethod(property.GetUnderlyingType()));
      }
      else
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadEnumElement.MakeGenericMethod(property.PropertyType));
      }
    }

    /// <summary>
    /// The stack before the call holds this, the reader, the container name or null, and the item
    /// name; the generic argument comes from the item type, not the property type.
    /// </summary>
    protected virtual void ReadEnumList(PropertyHolder property, ISerializationSettings settings)
    {
      PushThis();
      PushReader();
      PushContainerName(property);
      PushItemName(property, settings);
      Type type = property.GetItemType();

      if (type.IsNullableType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadNullableEnumList.MakeGenericMethod(type.GetUnderlyingType()));
      }
      else
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadEnumList.MakeGenericMethod(type));
      }
    }

    /// <summary>
    /// Arguments pushed are this, the reader, the target object, the property's current value and
    /// the settings. The generic arguments are the generator's own runtime type, which is a
    /// subclass when one is in use, and the property type. The result stays on the stack;
    /// GenerateCommonRead stores it in a local for SetPropertyReference.
    /// </summary>
    protected virtual void ReadReferenceElement(PropertyHolder property)
    {
      PushThis();
      PushReader();

      // the target object value -- ldarg_2
      PushObject();
      // the property value on _oInstance -- call 
      property.EmitGetValue(ILGenerator);
      // the serialization services
      PushSettings();

      // the deserialization method call 
      ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadReferenceElement.MakeGenericMethod(this.GetType(), property.PropertyType));
    }

    /// <summary>
    /// Uses the same argument layout as the other list helpers, plus settings; the generic
    /// arguments are the generator's type and the item type.
    /// </summary>
    protected virtual void ReadReferenceList(PropertyHolder property, ISerializationSettings settings)
    {
      PushThis();
      PushReader();
      PushContainerName(property);
      PushItemName(property, settings);
      PushSettings();
      ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadReferenceList.MakeGenericMethod(this.GetType(), property.GetItemType()));
    }

    /// <summary>
    /// The checks run in order, so a property that is a blob takes the blob reader before any other
    /// test. A nullable value is read as its underlying type and wrapped, as in ReadEnumAttribute.
    /// </summary>
    protected virtual void ReadValueAttribute(PropertyHolder property)
    {
      PushThis();
      PushReader();
      if (property.IsBlobType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadBlobAttribute);
      }
      else if (property.IsStringType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadStringAttribute);
      }
      else if (property.IsUriType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadUriAttribute);
      }
      else if (property.IsNullableType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadValueAttribute.MakeGenericMethod(property.GetUnderlyingType()));
        ILGenerator.Emit(OpCodes.Newobj, property.PropertyType.GetConstructor(new Type[] { property.GetUnderlyingType() }));
      }
      else
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadValueAttribute.MakeGenericMethod(property.PropertyType));
      }
    }

    /// <summary>
    /// Here the nullable check comes before the string and uri checks, unlike in
    /// ReadValueAttribute, and nullable values use a dedicated runtime method instead of being
    /// wrapped.
    /// </summary>
    protected virtual void ReadValueElement(PropertyHolder property)
    {
      PushThis();
      PushReader();
      if (property.IsBlobType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadBlobElement);
      }
      else if (property.IsNullableType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadNullableValueElement.MakeGenericMethod(property.GetUnderlyingType()));
      }
      else if (property.IsStringType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadStringElement);
      }
      else if (property.IsUriType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadUriElement);
      }
      else
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadValueElement.MakeGenericMethod(property.PropertyType));
      }
    }

    /// <summary>
    /// The branch follows the item type. Example: for List&lt;int?&gt; the item type int? selects
    /// ReadNullableValueList&lt;int&gt;; for List&lt;string&gt; the reader is ReadStringList.
    /// </summary>
    protected virtual void ReadValueList(PropertyHolder property, ISerializationSettings settings)
    {
      PushThis();
      PushReader();
      PushContainerName(property);
      PushItemName(property, settings);
      Type type = property.GetItemType();

      if (type.IsBlobType())
      {
        // listed blob type
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadBlobList);
      }
      else if (type.IsNullableType())
      {
        // listed nullable type
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadNullableValueList.MakeGenericMethod(type.GetUnderlyingType()));
      }
      else if (type.IsStringType())
      {
        // list string type
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadStringList);
      }
      else if (type.IsUriType())
      {
        // list uri type
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadUriList);
      }
      else
      {
        // listed value type
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadValueList.MakeGenericMethod(type));
      }
    }

    #endregion // Read Emit Helpers

    #region Read Instance Helpers

    /// <summary>
    /// Runs after the value read for the property has been stored in local. A reference that is not
    /// a list is assigned directly when the property is writable, and is otherwise dropped. Every
    /// other case merges the list that was read into the property's current value through CopyList.
    /// </summary>
    protected virtual void SetPropertyReference(PropertyHolder property, LocalBuilder local)
    {
      // very special case to handle the ATOM catgories element.  
      // we also need to handle listed-reference property of type object, and this is a 
      // very nasty hack. 
      if (property.IsReferenceType() && !property.IsListType())
      {
        if (property.CanWrite)
        {
          PushObject();
          ILGenerator.Emit(OpCodes.Ldloc, local);
          property.EmitSetValue(ILGenerator);
        }
      }
      else
      {
        // lblOut is marked only when the property is writable, because only that branch jumps to
        // it.
        Label lblOut = ILGenerator.DefineLabel();
        Label lblCreate;

        // if the local value is null, 
        // then skip everything ... 
        if (property.CanWrite)
        {
          lblCreate = ILGenerator.DefineLabel();

          // When the value read is null, nothing is changed on the property.
          ILGenerator.Emit(OpCodes.Ldloc, local);
          ILGenerator.Emit(OpCodes.Ldnull);
          ILGenerator.Emit(OpCodes.Ceq);
          ILGenerator.Emit(OpCodes.Brtrue, lblOut);

          // get the property value to see if we 
          // need to create it 	
          PushObject();
          property.EmitGetValue(ILGenerator);
          ILGenerator.Emit(OpCodes.Ldnull);
          ILGenerator.Emit(OpCodes.Ceq);
          // A current value that is not null skips creation. Otherwise an instance of the declared
          // property type is created and assigned, so that type needs a public parameterless
          // constructor.
          ILGenerator.Emit(OpCodes.Brfalse, lblCreate);
          PushObject();
          PushType(property);
          ILGenerator.Emit(OpCodes.Call, _oActivator_CreateInstance);
          property.EmitSetValue(ILGenerator);
          ILGenerator.MarkLabel(lblCreate);
        }

        // CopyList gets the current collection and the one read, and its return value is
        // discarded. For a read-only property no null checks are emitted, so this depends on the
        // getter returning an existing collection.
        PushThis();
        PushObject();
        property.EmitGetValue(ILGenerator);
        ILGenerator.Emit(OpCodes.Ldloc, local);
        ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlReader_CopyList.MakeGenericMethod(property.PropertyType, property.GetItemType()));
        ILGenerator.Emit(OpCodes.Pop);

        if (property.CanWrite)
        {
          ILGenerator.MarkLabel(lblOut);
        }
      }
    }

    #endregion // Read Instance Helpers

    #region Date Read Helpers

    /// <summary>
    /// Date attributes have no nullable branch, unlike the element and list helpers below.
    /// </summary>
    protected virtual void ReadDateAttribute(PropertyHolder property)
    {
      PushThis();
      PushReader();
      ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadDateAttribute);
    }

    protected virtual void ReadDateElement(PropertyHolder property)
    {
      PushThis();
      PushReader();
      if (property.IsNullableType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadNullableDateElement);
      }
      else
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadDateElement);
      }
    }

    /// <summary>
    /// Picks the nullable list reader from the item type; neither of the two date list methods is
    /// generic.
    /// </summary>
    protected virtual void ReadDateList(PropertyHolder property, ISerializationSettings settings)
    {
      PushThis();
      PushReader();
      PushContainerName(property);
      PushItemName(property, settings);
      if (property.GetItemType().IsNullableType())
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadNullableDateList);
      }
      else
      {
        ILGenerator.Emit(OpCodes.Callvirt, _oRuntimeObjectXmlReader_ReadDateList);
      }
    }

    #endregion // Date Read Helpers

    #region Generation

    /// <summary>
    /// Emits all four members into the TypeBuilder. The constructor has to be generated before
    /// ReadAttribute and ReadElement, because it fills the attribute and element maps whose indices
    /// those two methods switch on.
    /// </summary>
    void CreateInstance(string name, ISerializationSettings settings)
    {
      // GenerateDeserialize and GenerateConstructorWorker take the last of these holders as the
      // metadata of _oType itself.
      TypeHolder[] types = MetadataManager.GetTypes(_oType);

      // create the full dynamic type. 
      Type[] deserializeArgs = { typeof(XmlReader), typeof(object), typeof(string), typeof(ISerializationSettings) };

      // The parameters are (XmlReader, object, string, ISerializationSettings) and the return type
      // is object; this fixes the argument numbers that the Push helpers use.
      MethodBuilder deserializeBuilder = _oTypeBuilder.DefineMethod("Deserialize", MethodAttributes.Public | MethodAttributes.Virtual, typeof(object), deserializeArgs);
      // ILGenerator is reassigned for each member, so every helper called afterwards emits into
      // the member that was just defined.
      ILGenerator = ILGeneratorFactory.GetIILGenerator(deserializeBuilder, deserializeArgs);
      GenerateDeserialize(types, name);

      Dictionary<PropertyDetails, int> attributes = new Dictionary<PropertyDetails, int>();
      Dictionary<PropertyDetails, int> elements = new Dictionary<PropertyDetails, int>();
      Type[] constructorArgs = new Type[0];

      ConstructorBuilder constructorBuilder = _oTypeBuilder.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, constructorArgs);
      ILGenerator = ILGeneratorFactory.GetIILGenerator(constructorBuilder, constructorArgs);
      GenerateConstructor(types, settings, attributes, elements);

      // ReadAttribute and ReadElement share one signature, in which arg 3 is the integer index
      // assigned by the constructor.
      Type[] readArgs = { typeof(XmlReader), typeof(object), typeof(int), typeof(ISerializationSettings) };
      string[] argNames = { "reader", "component", "index", "settings" };

      MethodBuilder readAttributeBuilder = _oTypeBuilder.DefineMethod("ReadAttribute", MethodAttributes.Public | MethodAttributes.Virtual, typeof(void), readArgs);
      ILGenerator = ILGeneratorFactory.GetIILGenerator(readAttributeBuilder, readArgs, argNames);
      GenerateReadAttribute(attributes, settings);

      MethodBuilder readElementBuilder = _oTypeBuilder.DefineMethod("ReadElement", MethodAttributes.Public | MethodAttributes.Virtual, typeof(void), readArgs);
      ILGenerator = ILGeneratorFactory.GetIILGenerator(readElementBuilder, readArgs, argNames);
      GenerateReadElement(elements, settings);
    }

    void GenerateDeserialize(TypeHolder[] types, string name)
    {
      // Only the metadata of the last holder is checked here; when it marks an attribute, the body
      // of Deserialize is only ret.
      ISMERuntimeObjectProperty property = types[types.Length - 1].Metadata;
      if (!property.IsAttribute)
      {
        // get a setting instance here and keep it
        // throughout the process. 
        LocalBuilder settingsLocal = ILGenerator.DeclareLocal(typeof(ISerializationSettings));
        // The constructor taken from ObjectXmlWriter receives the settings argument, and the new
        // object is used in place of that argument for the rest of the method.
        PushSettings();
        ILGenerator.Emit(OpCodes.Newobj, ObjectXmlWriter._oSerializationSettings_Constructor);
        ILGenerator.Emit(OpCodes.Stloc, settingsLocal);

        // create a new memento in the settings object at this level, 
        // so we can know the last object
        ILGenerator.Emit(OpCodes.Ldloc, settingsLocal);
        // Push records the target object and _oType on the local settings. The matching Pop after
        // ReadReference removes that entry, so the two calls must stay paired.
        PushObject();
        PushTypeArg(_oType);
        ILGenerator.Emit(OpCodes.Callvirt, ObjectXmlWriter._oSerializationSettings_Push);

        // These are the first arguments to ReadReference<_oType>: this, the reader and the target
        // object; the name and the settings local follow.
        PushThis();
        PushReader();
        PushObject();

        // push the name ... 
        Label lblName = ILGenerator.DefineLabel();
        Label lblPopName = ILGenerator.DefineLabel();

        // Example: called with name "" on a reader generated with no fixed name, the emitted code
        // pushes the metadata name; called with "Item", it pushes "Item".
        PushName();
        ILGenerator.Emit(OpCodes.Call, _oString_IsNullOrEmpty);
        ILGenerator.Emit(OpCodes.Brtrue_S, lblPopName);
        PushName();
        ILGenerator.Emit(OpCodes.Br_S, lblName);

        // if name == null, then 
        // go into a reference looks for class name.
        ILGenerator.MarkLabel(lblPopName);
        // The fallback is chosen at generation time: the fixed name passed to Deserialize(string)
        // when one was given, otherwise the name from the metadata.
        ILGenerator.Emit(OpCodes.Ldstr, string.IsNullOrEmpty(name) ? property.Name : name);

        // now set the appropriate type and instance.
        ILGenerator.MarkLabel(lblName);
        ILGenerator.Emit(OpCodes.Ldloc, settingsLocal);
        // The result of ReadReference stays on the stack below the Pop call that follows, and it
        // becomes the method's return value.
        ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlReader_ReadReference.MakeGenericMethod(_oType));

        // Pop the last given memento
        ILGenerator.Emit(OpCodes.Ldloc, settingsLocal);
        ILGenerator.Emit(OpCodes.Callvirt, ObjectXmlWriter._oSerializationSettings_Pop);
        // Discards what the settings Pop call returns, so only the result of ReadReference is left
        // for ret.
        ILGenerator.Emit(OpCodes.Pop);
      }

      ILGenerator.Emit(OpCodes.Ret);
    }

    void GenerateConstructor(TypeHolder[] types, ISerializationSettings settings, Dictionary<PropertyDetails, int> attributes, Dictionary<PropertyDetails, int> elements)
    {
      PushThis();
      // Calls the non-public parameterless constructor of the base runtime reader first; if
      // BaseRuntimeReader has none, GetConstructor returns null and the Emit call throws.
      ILGenerator.Emit(OpCodes.Call, BaseRuntimeReader.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[0], null));

      // see comments in ObjectXmlWriter.cs, inside of GenerateConstructor() to find out why 
      // this check is needed.
      for (int i = 0; i < 2; i++)
      {
        // Pass 0 registers attributes and pass 1 registers elements. index restarts at 0 on each
        // pass, so the two maps are numbered independently. Example: two attribute properties get
        // 0 and 1, and three element properties get 0, 1 and 2.
        int index = 0;
        this.GenerateConstructorWorker(types, true, settings, attributes, elements, i == 0, ref index, false);
      }
      ILGenerator.Emit(OpCodes.Ret);
    }

    /// <summary>
    /// Walks each metadata holder and its properties, emitting one registration call for each
    /// property that qualifies and recording its index. On the element pass it also registers
    /// element groups. When a type carries XmlDetachedPayloadAttribute, it recurses into the
    /// payload property's type with processingDetachedPayload set and keeps counting from the same
    /// index.
    /// </summary>
    void GenerateConstructorWorker(TypeHolder[] types, bool shallowPropertiesOnly, ISerializationSettings settings, Dictionary<PropertyDetails, int> attributes, Dictionary<PropertyDetails, int> elements, bool processingAttributes, ref int index, bool processingDetachedPayload)
    {
      // Nesting is decided for the outer _oType, also while recursing into the type of a detached
      // payload.
      bool isNested = settings != null && settings.IsNestedType(_oType);

      IXmlPropertyGroup propertyGrouper = null;
      PropertyInfo prop = null;
      for (int i = 0; i < types.Length; i++)
      {
        TypeHolder type = types[i];

        if (!processingAttributes)
        {
          // The grouper is taken from the first holder that defines one, and is replaced only by a
          // later holder that defines its own. A holder without grouping keeps the previous
          // grouper and registers no group.
          if (propertyGrouper == null || type.Metadata.PropertyGrouping != null)
          {
            propertyGrouper = type.Metadata.PropertyGrouping;
            if (propertyGrouper != null)
            {
              int occurrence;
              // The stack for AddElementGroup holds this, the group name, the inner type name, the
              // inner namespace, the occurrence, and the detached property name or null.
              string groupName = propertyGrouper.GetReadGroupName(out occurrence);
              PushThis();
              ILGenerator.Emit(OpCodes.Ldstr, groupName);
              // When the current holder is not the last one, the name and namespace of the last
              // holder are passed; otherwise both are empty strings. A null or empty namespace is
              // passed as "".
              if (i + 1 < types.Length)
              {
                ISMERuntimeObjectProperty innerTypeMetadata = types[types.Length - 1].Metadata;
                ILGenerator.Emit(OpCodes.Ldstr, innerTypeMetadata.Name);
                if (string.IsNullOrEmpty(innerTypeMetadata.Namespace))
                {
                  ILGenerator.Emit(OpCodes.Ldstr, string.Empty);
                }
                else
                {
                  ILGenerator.Emit(OpCodes.Ldstr, innerTypeMetadata.Namespace);
                }
              }
              else
              {
                ILGenerator.Emit(OpCodes.Ldstr, string.Empty);
                ILGenerator.Emit(OpCodes.Ldstr, string.Empty);
              }
              ILGenerator.Emit(OpCodes.Ldc_I4, occurrence);

              prop = null;
              // Only the first XmlDetachedPayloadAttribute on the last holder's type is used. Its
              // property is looked up on the next holder's type, and its ShallowPropertiesOnly
              // value replaces the flag for the rest of this call and for the recursion.
              object[] payloadAttributes = types[types.Length - 1].Type.GetCustomAttributes(typeof(XmlDetachedPayloadAttribute), true);
              foreach (XmlDetachedPayloadAttribute attribute in payloadAttributes)
              {
                prop = types[i + 1].Type.GetProperty(attribute.Property);
                shallowPropertiesOnly = attribute.ShallowPropertiesOnly;
                break;
              }

              if (prop != null)
              {
                ILGenerator.Emit(OpCodes.Ldstr, prop.Name);
              }
              else
              {
                ILGenerator.Emit(OpCodes.Ldnull);
              }

              ILGenerator.Emit(OpCodes.Call, _oRuntimeObjectXmlReader_AddElementGroup);
            }
          }
        }

        foreach (PropertyHolder property in type)
        {
          // A property qualifies only when it is valid, not overridden, and either writable or of
          // reference type; inside a shallow detached payload, reference properties are left out.
          if (property.IsValid && !property.IsOverriden)
          {
            if (property.CanWrite || property.IsReferenceType())
            {
              if (!processingDetachedPayload || !shallowPropertiesOnly || !property.IsReferenceType())
              {
                System.Xml.Serialization.XmlIgnoreAttribute[] ignoreAttributes = property.GetCustomAttributes<System.Xml.Serialization.XmlIgnoreAttribute>();
                if (ignoreAttributes != null && ignoreAttributes.Length > 0)
                {
                  continue;
                }

                // Nested readers skip properties in a framework namespace unless they carry
                // XmlConditionalIncludeAttribute; readers that are not nested skip properties
                // whose first such attribute is NestedOnly.
                XmlConditionalIncludeAttribute[] conditionalAttributes = property.IsValid ? property.GetCustomAttributes<XmlConditionalIncludeAttribute>() : null;
                if (isNested)
                {
                  if (Sage.Common.Syndication.Common.IsFrameworkNamespace(property.Namespace) && (conditionalAttributes == null || conditionalAttributes.Length == 0))
                  {
                    continue;
                  }
                }
                else if (conditionalAttributes != null && conditionalAttributes.Length > 0 && conditionalAttributes[0].Condition == ConditionType.NestedOnly)
                {
                  continue;
                }

                // Each pass registers only the properties whose attribute flag matches it, so a
                // property lands in at most one of the two maps.
                if (property.IsAttribute == processingAttributes)
                {
                  PushThis();

                  PropertyDetails details = new PropertyDetails(
                      property,
                      property.Name);

                  // A collection is registered under its container name when ObjectXmlWriter gives
                  // one, and otherwise under the item name from GetName.
                  XmlQualifiedName xmlName = GetName(property, settings);

                  if (property.IsCollectionType())
                  {
                    XmlQualifiedName collXmlName = ObjectXmlWriter.GetCollectionContainerName(property);
                    if (collXmlName != null)
                    {
                      xmlName = collXmlName;
                    }
                  }

                  // An empty namespace is passed as null rather than as "".
                  if (string.IsNullOrEmpty(xmlName.Namespace))
                  {
                    ILGenerator.Emit(OpCodes.Ldnull);
                  }
                  else
                  {
                    ILGenerator.Emit(OpCodes.Ldstr, xmlName.Namespace);
                  }
                  ILGenerator.Emit(OpCodes.Ldstr, xmlName.Name);
                  if (processingDetachedPayload)
                  {
                    // Detached payload properties use the Detached variants of the registration
                    // methods, and their indices continue from the outer type's count.
                    ILGenerator.Emit(OpCodes.Call, processingAttributes ? _oRuntimeObjectXmlReader_AddDetachedAttributeName : _oRuntimeObjectXmlReader_AddDetachedElementName);
                  }
                  else
                  {
                    ILGenerator.Emit(OpCodes.Call, processingAttributes ? _oRuntimeObjectXmlReader_AddAttributeName : _oRuntimeObjectXmlReader_AddElementName);
                  }
                  // The value stored in the map is this pass's running index. Registration calls
                  // are emitted in the same order, so the nth call of a pass pairs with index n,
                  // and GenerateCommonRead turns that index into a switch case.
                  if (processingAttributes)
                  {
                    attributes[details] = index;
                  }
                  else
                  {
                    elements[details] = index;
                  }
                  index++;
                }
              }
            }
          }
        }

        // After a holder's own properties, a detached payload property found for it brings in the
        // properties of the payload type; prop is then cleared so the payload is processed only
        // once.
        if (prop != null)
        {
          TypeHolder[] newTypes = MetadataManager.GetTypes(prop.PropertyType);
          GenerateConstructorWorker(newTypes, shallowPropertiesOnly, settings, attributes, elements, processingAttributes, ref index, true);
          prop = null;
        }
      }
    }

    /// <summary>
    /// Emits the body of ReadAttribute; with no attribute properties that body is only ret.
    /// </summary>
    void GenerateReadAttribute(Dictionary<PropertyDetails, int> attributes, ISerializationSettings settings)
    {
      GenerateCommonRead(attributes, settings, true);
      ILGenerator.Emit(OpCodes.Ret);
    }

    /// <summary>
    /// Emits the body of ReadElement the same way, over the element map.
    /// </summary>
    void GenerateReadElement(Dictionary<PropertyDetails, int> elements, ISerializationSettings settings)
    {
      GenerateCommonRead(elements, settings, false);
      ILGenerator.Emit(OpCodes.Ret);
    }
    /// <summary>
    /// Emits a switch on the index argument, with one case for each property that is read. Each
    /// case reads the value through the matching Read* helper and stores it on the component.
    /// Out-of-range indices, negative ones included because switch compares unsigned, jump to the
    /// end and read nothing.
    /// </summary>
    void GenerateCommonRead(Dictionary<PropertyDetails, int> properties, ISerializationSettings settings, bool processAttributes)
    {
      Label lblBot = ILGenerator.DefineLabel();
      List<Label> labels = new List<Label>();
      bool isNested = settings != null && settings.IsNestedType(_oType);

      // One label is defined per map entry before any code is emitted, so the switch can refer
      // forward to them.
      for (int i = 0; i < properties.Count; i++)
      {
        labels.Add(ILGenerator.DefineLabel());
      }

      // ok, in this case, somehow no properties were 
      // setup to be read, so we will not 
      // read any data into the node.
      if (labels.Count == 0)
      {
        return;
      }

      // Example: with three labels, index 1 jumps to the second case, while index 3 or -1 falls
      // through to the br and skips to the end.
      ILGenerator.Emit(OpCodes.Ldarg_3);
      ILGenerator.Emit(OpCodes.Switch, labels.ToArray());
      ILGenerator.Emit(OpCodes.Br, lblBot);

      int currentLabel = 0;
      Dictionary<Type, LocalBuilder> locals = new Dictionary<Type, LocalBuilder>();

      // count advances for every entry, skipped ones included, so it tracks the position within
      // the map for the last-case check below.
      int count = 0;
      foreach (KeyValuePair<PropertyDetails, int> pair in properties)
      {
        PropertyDetails details = pair.Key;
        PropertyHolder property = details.Property;

        bool isReferenceType = property.IsReferenceType();
        bool isCollectionType = property.IsCollectionType() && !property.IsBlobType();

        count++;
        if (property.IsOverriden)
        {
          continue;
        }

        // Reference and collection properties are never read from attributes, so the attribute
        // pass emits no case for them.
        if (isReferenceType || isCollectionType)
        {
          if (processAttributes)
          {
            continue;
          }
        }

        ILGenerator.MarkLabel(labels[currentLabel++]);
        // Simple values, and array properties that are writable, are set directly, with the
        // component pushed first so the setter finds it below the value read. Example: a writable
        // int[] is assigned whole, while a List<string> goes through a local and
        // SetPropertyReference.
        bool needDirectSetValue = !isReferenceType && !isCollectionType || (property.IsArrayType() && property.CanWrite);

        if (needDirectSetValue)
        {
          PushObject();
        }

        // A collection dispatches on its item type; every other property dispatches on its
        // property type.
        Type propType;
        if (isCollectionType)
        {
          propType = property.GetItemType();
        }
        else
        {
          propType = property.PropertyType;
        }

        // The kinds are tested in this order: enums (nullable enums included), then reference
        // types, then dates, then every other value. Each kind is split into the attribute, list
        // and single-element cases.
        if (propType.IsEnumType() || propType.IsNullableEnumType())
        {
          if (processAttributes)
          {
            ReadEnumAttribute(property);
          }
          else if (isCollectionType)
          {
            ReadEnumList(property, settings);
          }
          else
          {
            ReadEnumElement(property);
          }
        }
        else if (propType.IsReferenceType())
        {
          if (!processAttributes)
          {
            if (isCollectionType)
            {
              ReadReferenceList(property, settings);
            }
            else
            {
              ReadReferenceElement(property);
            }
          }
        }
        else if (property.IsDateType())
        {
          if (processAttributes)
          {
            ReadDateAttribute(property);
          }
          else if (isCollectionType)
          {
            ReadDateList(property, settings);
          }
          else
          {
            ReadDateElement(property);
          }
        }
        else
        {
          if (processAttributes)
          {
            ReadValueAttribute(property);
          }
          else if (isCollectionType)
          {
            ReadValueList(property, settings);
          }
          else
          {
            ReadValueElement(property);
          }
        }

        if (!needDirectSetValue)
        {
          Type localType = property.PropertyType;
          LocalBuilder local;

          // One local per property type is declared and reused across cases; this holds up because
          // the switch runs exactly one case per call.
          if (!locals.TryGetValue(localType, out local))
          {
            local = ILGenerator.DeclareLocal(property.PropertyType);
            locals[localType] = local;
          }

          // store and reload the local, in case we need to 
          // convert the type ... 
          ILGenerator.Emit(OpCodes.Stloc, local);
          SetPropertyReference(property, local);
        }
        else
        {
          // The stack here holds the component and then the value, matching the push made before
          // the read.
          property.EmitSetValue(ILGenerator);
        }

        // This is a really dumb protection mechanism, and it really should 
        // be deprecated so the resulting IL is much smaller.  But, it must 
        // stay until performance measurements on the large messages are taken
        // and its determined that it's not a perf hit.  It's needed to protect 
        // the method against having duplicate labels sprinkled about.
        if (count < properties.Count)
        {
          ILGenerator.Emit(OpCodes.Br, lblBot);
        }
      }

      // Every case except the last branches here, and the caller emits ret right after this label.
      ILGenerator.MarkLabel(lblBot);
    }

    #endregion // Generation
  }
}
