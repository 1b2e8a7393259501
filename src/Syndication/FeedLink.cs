/*
 * Models an Atom link with href, rel, type and title serialized as XML attributes, plus a schema
 * link subtype that also holds inline schema text. The constructors chain toward the four-argument
 * one. Where arguments are left out, they fill in Alternate as rel, Atom as the media type and a
 * null title. SchemaFeedLink fixes rel to Schema and type to Xml, which lets RuntimeAtomXmlWriter
 * find it by link type and write its schema.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using Sage.Common.Syndication.Properties;

using Link=Sage.Common.Syndication.FeedLink;

namespace Sage.Common.Syndication
{
   #region FeedLink

   /// <summary>
   /// Represents a syndication feed link as specified by RFC
   /// 4287.
   /// </summary>
   [XmlSchemaProvider("_sf_GetSchema")]
   public class FeedLink
   {
     #region Member Variables

     /// <summary>
     /// Held as a string and never validated or parsed.
     /// </summary>
     private string _strUri;
     private LinkType _eLinkType;
     private MediaType _eType;
     private String _strTitle;

     #endregion

     /// <summary>Initializes an instance of FeedLink.</summary>
     public FeedLink() : this(null) { }

     /// <summary>Initializes an instance of FeedLink using the specified URI.</summary>
     public FeedLink(string uri) : this(uri, Syndication.LinkType.Alternate) { }

     /// <summary>Initializes an instance of FeedLink using the specified URI.</summary>
     public FeedLink(string uri, LinkType linkType) : this(uri, linkType, MediaType.Atom) { }

     /// <summary>
     /// Defaults the media type to Atom while keeping the given title.
     /// </summary>
     public FeedLink(String uri, LinkType linkType, String title) : this(uri, linkType, MediaType.Atom, title) { }

     /// <summary>Initializes an instance of FeedLink using the specified URI and link type.</summary>
     public FeedLink(string uri, LinkType linkType, MediaType type) : this(uri, linkType, type, null) { }

     /// <summary>Initializes an instance of FeedLink using the specified URI and link type.</summary>
     public FeedLink(string uri, LinkType linkType, MediaType type, String title)
     {
       // All constructors end here; no argument is checked, so a null uri and a null title are
       // allowed.
       _strUri = uri;
       _eLinkType = linkType;
       _eType = type;
       _strTitle = title;
     }

     #region Properties

     /// <summary>
     /// Gets or sets the link URI.
     /// </summary>
     [XmlAttribute("href")]
     public String Uri
     {
       get { return _strUri; }
       set { _strUri = value; }
     }

     /// <summary>
     /// Gets or sets the link type.
     /// </summary>
     [XmlAttribute("rel")]
     public LinkType LinkType
     {
       // Serialized as the rel attribute; RuntimeAtomXmlWriter finds schema links by this value.
       get { return _eLinkType; }
       set { _eLinkType = value; }
     }

     /// <summary>Gets or sets the link media type.</summary>
     [XmlAttribute("type")]
     public MediaType Type
     {
       get { return _eType; }
       set { _eType = value; }
     }

     /// <summary>Gets or sets the link title.</summary>
     [XmlAttribute("title")]
     public String Title
     {
       get { return _strTitle; }
       set { _strTitle = value; }
     }

     #endregion

     #region Schema Provider

     /// <summary>
     /// Loads the shared schemas first, then names the linkType type in the Atom namespace as this
     /// class's schema type.
     /// </summary>
     public static XmlQualifiedName _sf_GetSchema(XmlSchemaSet schemas)
     {
       Common.GetSchema(schemas);
       return new XmlQualifiedName("linkType", "http://www.w3.org/2005/Atom");
     }

     #endregion Schema Provider
   }

   #endregion

   #region SchemaFeedLink

   /// <summary>Defines a schema link.</summary>
   public class SchemaFeedLink : FeedLink
   {
      #region Member Variables

      /// <summary>
      /// XmlIgnore keeps this from being serialized as an attribute; RuntimeAtomXmlWriter writes it
      /// raw into an sdata schema element instead.
      /// </summary>
      private string _strSchema;

      #endregion

      /// <summary>Initializes a new instance of the <see cref="SchemaFeedLink"/> class.</summary>
      public SchemaFeedLink() : this(null) { }

      /// <summary>Initializes a new instance of the <see cref="SchemaFeedLink"/> class.</summary>
      public SchemaFeedLink(String uri)
         : this(uri, null)
      {
      }

      /// <summary>Initializes a new instance of the <see cref="SchemaFeedLink"/> class.</summary>
      public SchemaFeedLink(String uri, string schema)
         : base(uri, LinkType.Schema, MediaType.Xml, Resources.Schema)
      {
         // The base call fixes rel, type and a resource title, so only the uri and the schema
         // vary.
         _strSchema = schema;
      }

      #region Properties

      /// <summary>Gets or sets the schema.</summary>
      [XmlIgnore]
      public string Schema
      {
         get { return _strSchema; }
         set { _strSchema = value; }
      }

      #endregion
   }

   #endregion
}
