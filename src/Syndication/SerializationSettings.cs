using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Sage.Common.Metadata;

namespace Sage.Common.Syndication {
  /// <summary>
  /// Holds settings and contextual information that is passed along during serialization of entries and
  /// feeds
  /// </summary>
  public class SerializationSettings : ISerializationSettings {
    #region Private Fields

    private CultureInfo _oCulture;
    private Stack<ProcessedEntry> _oProcessed;
    private bool _skipModifiedCheck;
    private bool _bPropertiesOnly;

    #endregion

    #region Constructors
    /// <summary>
    /// Constructor
    /// </summary>
    public SerializationSettings() : this(CultureInfo.InvariantCulture) {      
    }

    /// <summary>
    /// Copy ctor - does a shallow copy of the processed stack, which is shared
    /// </summary>
    /// <param name="copy"></param>
    public SerializationSettings(ISerializationSettings copy) {
      if (copy != null) {
        _oProcessed = copy.Processed;
        _oCulture = copy.Culture;
      }
      else {
        _oCulture = CultureInfo.InvariantCulture;
        _oProcessed = new Stack<ProcessedEntry>();
      }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="culture"></param>
    public SerializationSettings(CultureInfo culture) : this(culture, false){
    }

    /// <summary>
    /// Constructor
    /// </summary>
    public SerializationSettings(CultureInfo culture, bool skipModified) {
      _oCulture = culture;
      _oProcessed = new Stack<ProcessedEntry>();
      _skipModifiedCheck = skipModified;
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// The culture to use.
    /// </summary>
    public CultureInfo Culture {
      get {
        if (_oCulture == null) {
          return CultureInfo.InvariantCulture;
        }
        return _oCulture;
      }
      set { _oCulture = value; }
    }

    /// <summary>
    /// List of objects already processed.
    /// </summary>
    public Stack<ProcessedEntry> Processed {
      get { return _oProcessed; }
    }

    /// <summary>
    /// When true, component classes are serialized to their textual
    /// representation without first being checked if they are modified
    /// </summary>
    public bool SkipModifiedCheck {
      get { return _skipModifiedCheck; }
      set { _skipModifiedCheck = value; }
    }

    /// <summary>
    /// Has the serializer been configured to only process [XmlProperty] attributes
    /// </summary>
    public bool PropertiesOnly {
      get { return _bPropertiesOnly; }
      set { _bPropertiesOnly = value; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Answers if the given type is a nested type that is referenced in an as of yet unprocessed
    /// instance in an ancestor node of the serialization/deserialization tree. This indicates that
    /// to continue to serialize/deserialize the type would result in an infinite recursion.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool IsNestedType(Type type) {
      Object[] attributes = type.GetCustomAttributes(typeof(XmlNestedAttribute), true);
      foreach (XmlNestedAttribute att in attributes) {
        foreach (ProcessedEntry pe in _oProcessed) {
          if (att.NestedType.IsAssignableFrom(pe.Type)) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Answers if the instance type is also present in the processing stack and that
    /// the parent type be a nested type of the type of the instance
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool IsRecursiveInstance(object instance, Type type) {
      Object[] attributes = type.GetCustomAttributes(typeof(XmlNestedAttribute), true);
      foreach (XmlNestedAttribute att in attributes) {
        foreach (ProcessedEntry pe in _oProcessed) {
          if (pe.Instance == instance && pe.Type == type) {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Push the instance and type onto the stack of tree instances being walked
    /// </summary>
    /// <param name="instance"></param>
    /// <param name="type"></param>
    public void Push(object instance, Type type) {
      _oProcessed.Push(new ProcessedEntry(instance, type));
    }

    /// <summary>
    /// Pops and returns the element at the top of the tree being walked
    /// </summary>
    /// <returns></returns>
    public ProcessedEntry Pop() {
      return _oProcessed.Pop();
    }

    /// <summary>
    /// Helper method for retrieveing reader to deserialize a child component
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="componentType"></param>
    /// <returns></returns>
    public virtual IObjectXmlReader GetChildReader<T>(Type componentType) where T : ObjectXmlReader, new() {
      return ObjectXmlReader.GetReader<T>(componentType, this);
    }

    /// <summary>
    /// Helper method for retrieving a writter to serialize a child component
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="componentType"></param>
    /// <returns></returns>
    public virtual IObjectXmlWriter GetChildWriter<T>(Type componentType) where T : ObjectXmlWriter, new() {
      return ObjectXmlWriter.GetWriter<T>(componentType, this);
    }
    #endregion
  }

  /// <summary>
  /// Same as SerializationSettings but modified to so that serializers defer to base classes
  /// that implement DynamicFeedEntry
  /// </summary>
  public class DynamicSerializationSettings : SerializationSettings {
    private readonly Type _entryType;

    /// <summary>
    /// Ctor, takes the runtime type that derives from DynamicFeedEntry used by serializer
    /// </summary>
    /// <param name="entryType"></param>
    /// <exception cref="ArgumentException">entryType does not derive from DynamicFeedEntry</exception>
    public DynamicSerializationSettings(Type entryType) {
      if (!typeof (DynamicFeedEntry).IsAssignableFrom(entryType)) {
        throw new ArgumentException("entryType must derive from DynamicFeedEntry", "entryType");
      }
      _entryType = entryType;
    }

    /// <summary>
    /// Copy constructor to build from another ISerializationSettings, copies the processed stack
    /// </summary>
    /// <param name="entryType"></param>
    /// <param name="copy"></param>
    public DynamicSerializationSettings(Type entryType, ISerializationSettings copy)
      : base(copy) {
      if (!typeof (DynamicFeedEntry).IsAssignableFrom(entryType)) {
        throw new ArgumentException("entryType must derive from DynamicFeedEntry", "entryType");
      }
      _entryType = entryType;
    }

    #region ISerializationSettings Members

    /// <summary>
    /// Creates the serializer for child components, deferring to a derived class that implements DynamicFeedEntry 
    /// if needed. This assumes having 1 serializer instance per type.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="componentType"></param>
    /// <returns></returns>
    public override IObjectXmlReader GetChildReader<T>(Type componentType) {
      // if the type derives from DynamicFeedEntry stop the show and delegate to the 
      // serializer created with the dynamic type
      if (typeof(DynamicFeedEntry).IsAssignableFrom(componentType)) {
        return ObjectXmlReader.GetReader<T>(_entryType, this);
      }
      return base.GetChildReader<T>(componentType);
    }

    /// <summary>
    /// Same as above
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="componentType"></param>
    /// <returns></returns>
    public override IObjectXmlWriter GetChildWriter<T>(Type componentType) {
      // if the type derives from DynamicFeedEntry stop the show and delegate to the 
      // serializer created with the dynamic type
      if (typeof(DynamicFeedEntry).IsAssignableFrom(componentType)) {
        return ObjectXmlWriter.GetWriter<T>(_entryType, this);
      }
      return base.GetChildWriter<T>(componentType);
    }

    #endregion
  }

}
