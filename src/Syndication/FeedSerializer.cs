using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Sage.Common.Metadata;

namespace Sage.Common.Syndication {
  /// <summary>
  ///   Serializes feeds as XML into streams using the configured MediaType
  /// </summary>
  public class FeedSerializer : MediaTypeSerializer, IFeedSerializer {
    #region Private Fields

    private const string NullName = "null";

    private static MethodInfo _oSaveToStream;

    #endregion

    #region Constructors

    /// <summary>
    /// Static ctor
    /// </summary>
    static FeedSerializer() {
      foreach (MethodInfo m in typeof (FeedSerializer).GetMethods()) {
        if (m.Name == "SaveToStream" && m.IsGenericMethod && m.GetParameters().Length == 4) {
          _oSaveToStream = m;
          break;
        }
      }
    }

    /// <summary>
    /// Default constructor
    /// </summary>
    public FeedSerializer() : this(MediaType.Atom) {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="mediaType"></param>
    public FeedSerializer(MediaType mediaType)
      : base(mediaType) {
    }

    #endregion

    #region IFeedSerializer Implementation

    /// <summary>
    /// Serializes the object graph rooted at feed to stream
    /// </summary>
    /// <param name="feed"></param>
    /// <param name="stream"></param>
    public void SaveToStream(IFeed feed, Stream stream) {
      SaveToStream(feed, stream, null, null);
    }

    public void SaveToStream(IFeed feed, Stream stream, ISerializationSettings settings) {
      SaveToStream(feed, stream, settings, null);
    }

    /// <summary>
    /// Serializes the object graph rooted at feed to stream
    /// </summary>
    /// <param name="feed"></param>
    /// <param name="stream"></param>
    /// <param name="settings"></param>
    /// <param name="inclusionTree"></param>
    public virtual void SaveToStream(IFeed feed, Stream stream, ISerializationSettings settings, InclusionNode inclusionTree) {
      if (MediaType == MediaType.AtomEntry) {
        // truly only an atom:entry, no feed
        if (feed.Entries.Count > 0) {
          MethodInfo entryMethod = _oSaveToStream.MakeGenericMethod(feed.Entries[0].GetType());
          entryMethod.Invoke(this, new object[] {feed.Entries[0], stream, settings, inclusionTree});
        }
      }
      else {
        XmlTextWriter writer;
        // for atom/rss
        writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartDocument();
        GetWriter(feed).Serialize(writer, feed, settings, inclusionTree);
        writer.WriteEndDocument();
        writer.Flush();
      }
    }

    /// <summary>
    /// Deserializes stream and populates feed
    /// </summary>
    /// <param name="feed"></param>
    /// <param name="stream"></param>
    public void LoadFromStream<T>(Feed<T> feed, Stream stream) where T : FeedEntry, new() {
      LoadFromStream(feed, stream, null);
    }

    /// <summary>
    /// Deserializes stream and populates feed
    /// </summary>
    /// <param name="feed"></param>
    /// <param name="stream"></param>
    public virtual void LoadFromStream<T>(Feed<T> feed, Stream stream, ISerializationSettings settings) where T : FeedEntry, new() {
      if (MediaType == MediaType.AtomEntry) {
        T entry = new T();
        LoadFromStream(entry, stream);
        feed.Entries.Add(entry);
      }
      else {
        XmlTextReader reader = new XmlTextReader(stream);
        reader.XmlResolver = null;
        IObjectXmlReader deserializer = GetReader(feed, reader);
        if (deserializer != null) {
          deserializer.Deserialize(reader, feed);
        }
        reader.Close();
      }
    }

    /// <summary>
    /// Serialize the FeedEntry to the stream
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="feedEntry"></param>
    public void SaveToStream<T>(T feedEntry, Stream stream, ISerializationSettings settings) where T : FeedEntry, new() {
      SaveToStream(feedEntry, stream, settings, null);
    }

    /// <summary>
    /// Serializes feedEntry to stream
    /// </summary>
    /// <param name="feedEntry"></param>
    /// <param name="stream"></param>
    public virtual void SaveToStream<T>(T feedEntry, Stream stream, ISerializationSettings settings, InclusionNode inclusionTree) where T : FeedEntry, new() {
      if (settings == null) {
        settings = new SerializationSettings();
      }

      if (MediaType == MediaType.Atom) {
        // wrap it as an atom feed
        Feed<T> f = new Feed<T>();
        f.Entries.Add(feedEntry);
        SaveToStream(f, stream, settings, inclusionTree);
      }
      else {
        XmlTextWriter writer = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
        writer.Formatting = Formatting.Indented;
        writer.WriteStartDocument();

        GetWriter(feedEntry).Serialize(writer, feedEntry, null, null, "entry", settings, inclusionTree);

        writer.WriteEndDocument();
        writer.Flush();
      }
    }

    /// <summary>
    /// Deserializes feedEntry from stream
    /// </summary>
    /// <param name="feedEntry"></param>
    /// <param name="stream"></param>
    public void LoadFromStream<T>(T feedEntry, Stream stream) where T : FeedEntry {
      LoadFromStream(feedEntry, stream, null);
    }

    public virtual void LoadFromStream<T>(T feedEntry, Stream stream, ISerializationSettings settings) where T : FeedEntry {
      XmlTextReader reader = new XmlTextReader(stream);
      reader.XmlResolver = null;
      IObjectXmlReader deserializer = GetReader(feedEntry, reader);
      if (deserializer != null) {
        deserializer.Deserialize(reader, feedEntry, "entry");
      }
      reader.Close();
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Determines the type of serializer by examining the media type
    /// </summary>
    /// <param name="component"></param>
    /// <returns></returns>
    protected virtual IObjectXmlWriter GetWriter(object component) {
      switch (MediaType) {
        case MediaType.RSS : 
          return ObjectXmlWriter.GetWriter<RSSXmlWriter>(component.GetType());
        default:
          return ObjectXmlWriter.GetWriter<AtomXmlWriter>(component.GetType());
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Advances the reader until it's found the beginning of the content and configures base class with media type
    /// </summary>
    /// <param name="component"></param>
    /// <param name="reader"></param>
    /// <returns></returns>
    IObjectXmlReader GetReader<T>(T component, XmlReader reader) {
      while (reader.ReadState == ReadState.Initial) {
        if (!reader.Read()) {
          return null;
        }
        if (reader.NodeType == XmlNodeType.XmlDeclaration) {
          if (!reader.Read()) {
            return null;
          }
        }
      }
      while (reader.NodeType == XmlNodeType.Whitespace) {
        reader.Read();
      }
      switch (reader.LocalName) {
        case "rss" :
          MediaType = MediaType.RSS;
          break;
        case "entry":
          MediaType = MediaType.AtomEntry;
          break;
        default:
          MediaType = MediaType.Atom;
          break;
      }
      return GetReader(component);
    }

    /// <summary>
    /// Determines the type of serializer by examing the media type
    /// </summary>
    /// <param name="component"></param>
    /// <returns></returns>
    protected virtual IObjectXmlReader GetReader(object component) {
      switch (MediaType) {
        case MediaType.RSS: 
          return ObjectXmlReader.GetReader<RSSXmlReader>(component.GetType());
        default:
          return ObjectXmlReader.GetReader<AtomXmlReader>(component.GetType());
      }
    }
    #endregion
  }

  /// <summary>
  /// Dynamic version of FeedSerializer
  /// </summary>
  public class DynamicFeedSerializer : FeedSerializer {
    private readonly Type _entryType;
    private readonly Type _feedType;

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="entryType"></param>
    /// <exception cref="ArgumentException">entryType does not derive from DynamicFeedEntry</exception>
    public DynamicFeedSerializer(Type entryType) {
      if (!typeof(DynamicFeedEntry).IsAssignableFrom(entryType)) {
        throw new ArgumentException("entryType must derive from DynamicFeedEntry", "entryType");
      }
      _entryType = entryType;
      _feedType = (typeof(Feed<>)).MakeGenericType(entryType);
    }

    #region FeedSerializer Members

    public override void SaveToStream(IFeed feed, Stream stream, ISerializationSettings settings, InclusionNode inclusionTree) {
      base.SaveToStream(feed, stream, WrapSettings(settings), inclusionTree);
    }

    public override void LoadFromStream<T>(Feed<T> feed, Stream stream, ISerializationSettings settings) {
      base.LoadFromStream(feed, stream, WrapSettings(settings));
    }

    public override void SaveToStream<T>(T feedEntry, Stream stream, ISerializationSettings settings, InclusionNode inclusionTree) {
      base.SaveToStream(feedEntry, stream, WrapSettings(settings), inclusionTree);
    }

    public override void LoadFromStream<T>(T feedEntry, Stream stream, ISerializationSettings settings) {
      base.LoadFromStream(feedEntry, stream, WrapSettings(settings));
    }

    #endregion

    ISerializationSettings WrapSettings(ISerializationSettings settings) {
      if (settings is DynamicSerializationSettings) {
        return settings;
      }
      return new DynamicSerializationSettings(_entryType, settings);
    }

    #region Overrides

    protected override IObjectXmlWriter GetWriter(object component) {
      Type type = GetComponentType(component);
      ISerializationSettings settings = new DynamicSerializationSettings(this._entryType);
      switch (this.MediaType) {
        case MediaType.RSS:
         return ObjectXmlWriter.GetWriter<RSSXmlWriter>(type, settings);
        default:
         return ObjectXmlWriter.GetWriter<AtomXmlWriter>(type, settings);
      }
    }

    protected override IObjectXmlReader GetReader(object component) {
      Type type = GetComponentType(component);
      switch (this.MediaType) {
        case MediaType.RSS:
          return ObjectXmlReader.GetReader<RSSXmlReader>(type);
        default:
          return ObjectXmlReader.GetReader<AtomXmlReader>(type);
      }
    }

    private Type GetComponentType(object component) {
      if (component is IFeed) {
        return _feedType;
      }
      if (component is FeedEntry) {
        return this._entryType;
      }
      return component.GetType();
    }
    #endregion
  }
}
