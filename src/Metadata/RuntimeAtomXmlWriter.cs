/*
 * Writes the Atom extras of a feed: a cf listinfo block of sort and group hints, an sdata schema
 * embedded from the feed's schema link, and an entry's content element. Each writer method returns
 * without writing anything when its input is missing, so callers can invoke them unconditionally.
 * Only text and HTML contents are written, through a media type map filled once per process. Nil
 * markers are dropped for Atom namespace members, while other members go to the base writer. A
 * feed's generator is written with its uri and version as attributes and its name as text.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

using Sage.Utilities;
using Sage.Common.Metadata.Model;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
   #region RuntimeAtomXmlWriter Class

   public abstract class RuntimeAtomXmlWriter : RuntimeObjectXmlWriter
   {
      #region Constants

      public const string TreatAs = "treatAs";
      public const string List = "list";
      public const string ListInfo = "listinfo";
      public const string Sort = "sort";
      public const string Ns = "ns";
      public const string Element = "element";
      public const string Label = "label";
      public const string Group = "group";
      public const string DataType = "data-type";
      public const string Default = "default";
      public const string True = "true";
      public const string Content = "content";
      public const string ContentsType = "type";
      public const string ContentsSource = "src";
      public const string ContentsHtml = "html";
      public const string ContentsText = "text";
      public const string Schema = "schema";
      public const string Generator = "generator";
      public const string GeneratorUri = "uri";
      public const string GeneratorVersion = "version";

      #endregion

      /// <summary>
      /// Maps media types to the Atom content type attribute value; a type without an entry is
      /// never written as content.
      /// </summary>
      private static Dictionary<MediaType, string> _oMediaTypeToAtomType;

      static RuntimeAtomXmlWriter()
      {
         _oMediaTypeToAtomType = new Dictionary<MediaType, string>();

         _oMediaTypeToAtomType[MediaType.Text] = ContentsText;
         _oMediaTypeToAtomType[MediaType.Html] = ContentsHtml;
      }

      protected void WriteListInfo(XmlWriter writer, FeedGroupCollection groups, FeedSortCollection sorts)
      {
         // Example: null groups and an empty sort collection write no listinfo element at all.
         if ((groups == null || groups.Count == 0) && ((sorts == null) || sorts.Count == 0))
            return;

         // With a null namespace the writer looks up the cf prefix among declarations already in
         // scope, so an enclosing element must declare it.
         writer.WriteStartElement("cf", ListInfo, null);

         if (sorts != null)
         {
            // All sort elements are written before any group element, each in collection order.
            foreach (FeedSort o in sorts)
            {
               writer.WriteStartElement("cf", Sort, null);
               writer.WriteAttributeString(Ns, o.Namespace);
               writer.WriteAttributeString(Element, o.Element);
               if (!String.IsNullOrEmpty(o.DataType)) writer.WriteAttributeString(DataType, o.DataType);
               if (!String.IsNullOrEmpty(o.Label)) writer.WriteAttributeString(Label, o.Label);
               // Default is written only when true, so readers must take its absence as false.
               if (o.Default) writer.WriteAttributeString(Default, True);
               writer.WriteEndElement();
            }
         }

         if (groups != null)
         {
            foreach (FeedGroup o in groups)
            {
               writer.WriteStartElement("cf", Group, null);
               writer.WriteAttributeString(Ns, o.Namespace);
               writer.WriteAttributeString(Element, o.Element);
               if (!String.IsNullOrEmpty(o.Label)) writer.WriteAttributeString(Label, o.Label);
               writer.WriteEndElement();
            }
         }

         writer.WriteEndElement();
      }

      protected void WriteSchema(XmlWriter writer, FeedLinkCollection links)
      {
         // The found link must be a SchemaFeedLink; a schema link of any other class yields null
         // and nothing is written.
         SchemaFeedLink link = links == null ? null : links.Find(LinkType.Schema) as SchemaFeedLink;
         if (link == null || String.IsNullOrEmpty(link.Schema))
         {
            return;
         }

         writer.WriteStartElement("sdata", Schema, null);
         // The schema text goes out unescaped, so it must itself be well-formed XML.
         writer.WriteRaw(link.Schema);
         writer.WriteEndElement();
      }

      protected void WriteContents(XmlWriter writer, Contents contents)
      {
         string type;
         // Contents whose media type has no map entry are skipped entirely.
         if (contents == null || !_oMediaTypeToAtomType.TryGetValue(contents.MediaType, out type))
            return;

         string prefix = String.Empty;
         string ns = String.IsNullOrEmpty(prefix) ? null : "http://www.w3.org/2005/Atom";
         writer.WriteStartElement(prefix, Content, ns);

         if (ns == null)
            writer.WriteAttributeString(ContentsType, type);
         else
            writer.WriteAttributeString(prefix, ContentsType, ns, type);

         if (!String.IsNullOrEmpty(contents.Source))
         {
            if (ns == null)
               writer.WriteAttributeString(ContentsSource, contents.Source);
            else
               writer.WriteAttributeString(prefix, ContentsSource, ns, contents.Source);
         }

         // The body is whatever the contents' ToString returns, wrapped in CDATA.
         writer.WriteCData(contents.ToString());
         writer.WriteEndElement();
      }

      protected void WriteGenerator(XmlWriter writer, FeedGenerator generator)
      {
         if (generator == null)
            return;

         // As for contents, the element takes the Atom namespace from the enclosing feed.
         writer.WriteStartElement(Generator);
         if (!String.IsNullOrEmpty(generator.Uri)) writer.WriteAttributeString(GeneratorUri, generator.Uri);
         if (!String.IsNullOrEmpty(generator.Version)) writer.WriteAttributeString(GeneratorVersion, generator.Version);
         writer.WriteString(generator.Name);
         writer.WriteEndElement();
      }

      protected override void WriteNilReference(XmlWriter writer, object value, string ns, string name)
      {
         if (ns == "http://www.w3.org/2005/Atom")
            return; // Don't emit nil references from Atom serializer

         base.WriteNilReference(writer, value, ns, name); // Otherwise call the normal (standard) variant to see what we can do.
      }
   }

   #endregion
}
