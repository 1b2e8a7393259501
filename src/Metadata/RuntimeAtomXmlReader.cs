/*
 * Reads an Atom content element back into Contents, mirroring the writer's text and HTML mapping,
 * and a generator element into a FeedGenerator.
 * ReadContents expects the reader to sit on the content start element. For a non-empty element it
 * scans the type, src and xsi:nil attributes, takes the value of the first child node and advances
 * past the end element. It returns null when neither a source nor a value was found. An empty
 * element is stepped over and gives null.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Sage.Common.Metadata.Model;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
   #region RuntimeAtomXmlReader

   ///<summary>
   /// Runtime Reader for Atom Payloads
   ///</summary>
   public abstract class RuntimeAtomXmlReader : RuntimeObjectXmlReader
   {
      private static Dictionary<string, MediaType> _oAtomTypeToMediaType;

      static RuntimeAtomXmlReader()
      {
         _oAtomTypeToMediaType = new Dictionary<string, MediaType>();
         _oAtomTypeToMediaType["text"] = MediaType.Text;
         _oAtomTypeToMediaType["html"] = MediaType.Html;
      }

      public Contents ReadContents(XmlReader reader)
      {
         Contents contents = null;

         // An empty element gives null; the else below moves the reader past it.
         if (!reader.IsEmptyElement)
         {
            // Default is text/plain
            MediaType type = MediaType.Text;
            string src = null;
            string content = null;
            bool isNil = false;

            if (reader.MoveToFirstAttribute())
            {
               do
               {
                  switch (reader.LocalName)
                  {
                     case RuntimeAtomXmlWriter.ContentsType:
                        _oAtomTypeToMediaType.TryGetValue(reader.Value, out type);
                        break;

                     case RuntimeAtomXmlWriter.ContentsSource:
                        src = reader.Value;
                        break;

                     case "nil":
                        // Both the namespace and the value are compared case-insensitively.
                        if (String.Compare(reader.NamespaceURI, "http://www.w3.org/2001/XMLSchema-instance", true) == 0 &&
                           String.Compare(reader.Value, RuntimeAtomXmlWriter.True, true) == 0)
                           isNil = true;
                        break;
                  }
               }
               while (reader.MoveToNextAttribute());
            }

            // Read moves from the last attribute to the element's first child; for a nil element,
            // or one whose end tag follows at once, no content is read.
            if (!(isNil) && reader.Read() && reader.NodeType != XmlNodeType.EndElement)
               content = reader.Value;

            if (src != null || content != null)
            {
               switch (type)
               {
                  case MediaType.Text:
                     contents = new TextContents(content);
                     break;
                  case MediaType.Html:
                     contents = new HTMLContents(content);
                     break;
               }
               if (contents != null)
                  contents.Source = src;
               // Example: for a text content element holding abc, this Read steps from the abc
               // text node onto the end tag, and the next Read consumes that tag. With no content
               // the reader already sits on the end tag.
               if (content != null)
                  reader.Read();
            }

            reader.Read(); // Consume end element.
         }
         else
            reader.Read(); // Consume the empty element.
         return contents;
      }

      public FeedGenerator ReadGenerator(XmlReader reader)
      {
         FeedGenerator generator = new FeedGenerator();
         generator.Uri = reader.GetAttribute(RuntimeAtomXmlWriter.GeneratorUri);
         generator.Version = reader.GetAttribute(RuntimeAtomXmlWriter.GeneratorVersion);
         // The name is the element's text; reading it moves the reader past the end element.
         generator.Name = reader.ReadElementContentAsString();
         return generator;
      }
   }

   #endregion
}
