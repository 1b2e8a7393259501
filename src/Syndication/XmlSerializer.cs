/*
 * Writes an object graph as an XML document and reads one back, choosing the object writer or
 * reader by the component's type. On save, strings go straight to the base text serializer.
 * Anything else gets an indented XmlTextWriter, an optional stylesheet instruction, and a root
 * name and namespace taken from the type's XmlRoot or XmlType attributes. The namespace is kept
 * only when a prefix can be found for it; otherwise the object is written with no namespace.
 */
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Sage.Common.Metadata;
using Sage.Common.Metadata.Model;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Defines a serializer that serializes an object graph in XML format.
    /// </summary>
    public class XmlSerializer : TextSerializer, IXmlSerializer
    {
        #region Construction
        /// <summary>
        /// Initializes a new instance of the XmlSerializer class.
        /// </summary>
        public XmlSerializer() : base(MediaType.Xml)
        {
        }
        #endregion // Construction

        #region Public Members

        /// <summary>
        /// Serializes an object graph to a stream.
        /// </summary>
        /// <typeparam name="T">The type of the components being serialized.</typeparam>
        /// <param name="component">The object graph to serialize.</param>
        /// <param name="styleSheet"></param>
        /// <param name="stream">A stream to serialize to.</param>
        /// <param name="encoding">The encoding format being used.</param>
        /// <remarks>Manual serializer can be kludges of attributes</remarks>
        public void SaveToStream<T>(T component, string styleSheet, Stream stream, TextEncoding encoding)
        {
            // A bit of a cheat. If we're serializing to a string, just use the common TextSerializer
            // to write the string directly.
            if (component is string)
            {
                // A string is written as plain text, with no XML declaration or element around it.
                SaveToStream(component.ToString(), stream, encoding);
                return;
            }
            // Serialize non-string objects using our object serializer.
            XmlTextWriter textWriter = new XmlTextWriter(stream, TextEncoder.GetEncoder(encoding));

            // Indent to make life easier for humans that peek inside.
            textWriter.Formatting = Formatting.Indented;

            // The new serialzier requires an IObjectXmlWriter.
            IObjectXmlWriter serializer;

            // Atom element writers must context; a feed element has no context (a child of <entry/>? an <atom:atom/> element?)
			if (component is Discovery.Service)
				serializer = ObjectXmlWriter.GetWriter<AtomXmlWriter>(component.GetType());
			else
                serializer = ObjectXmlWriter.GetWriter(component.GetType());

            // Write the XML document, optionally with a stylesheet.
            textWriter.WriteStartDocument();

            // The stylesheet location fills XmlStyleSheet's placeholder; a null or empty location
            // writes no instruction.
            if (!string.IsNullOrEmpty(styleSheet))
                textWriter.WriteProcessingInstruction("xml-stylesheet", string.Format(XmlStyleSheet, styleSheet));

            string ns = null;
            // Determine if the context has a namespace (do we need the IXmlSerializable interface on the type to enumerate?)
            string prefix = null;

            // Attributes are read with inheritance, so a base class's XmlRoot counts, and where
            // several give values the last non-empty name and namespace win.
            string elementName = null;
            // AtomFeedXmlWriter has no context, so we need the root element declaration.
            foreach (XmlRootAttribute rootElement in component.GetType().GetCustomAttributes(typeof(XmlRootAttribute), true))
            {
                // Some users of syndication will want their root element's defined in the <root /> element of the feed.
                if (!string.IsNullOrEmpty(rootElement.ElementName))
                    elementName = rootElement.ElementName;

                if (!string.IsNullOrEmpty(rootElement.Namespace))
                    ns = rootElement.Namespace;
            }

            // XmlType is consulted only when no XmlRoot supplied an element name, and a non-empty
            // XmlType namespace then replaces one taken from XmlRoot.
            if (elementName == null)
            {
				foreach(XmlTypeAttribute rootElement in component.GetType().GetCustomAttributes(typeof(XmlTypeAttribute), true))
				{
					// Some users of syndication will want their root element's defined in the <root /> element of the feed.
					if(!string.IsNullOrEmpty(rootElement.TypeName))
						elementName = rootElement.TypeName;

					if(!string.IsNullOrEmpty(rootElement.Namespace))
						ns = rootElement.Namespace;
				}
            }

            // The prefix is looked up on the writer first, then in the namespaces of the type's
            // runtime metadata.
            if (!string.IsNullOrEmpty(ns))
            {
                // Do we have a prefix for this namespace at the root?
                prefix = textWriter.LookupPrefix(ns);

                if (string.IsNullOrEmpty(prefix))
                {
                    // Try up in dyn meta data...
                    ISMERuntimeObjectProperty dynamicInstance = MetadataManager.GetMetadata(component.GetType());

                    if (dynamicInstance != null && dynamicInstance.Namespaces != null)
                    {
                        prefix = dynamicInstance.Namespaces.LookupPrefix(ns);
                    }
                }

                // If neither source has a prefix, the namespace is dropped, so the serializer
                // receives null for both.
                if (string.IsNullOrEmpty(prefix))
                    ns = null;
            }

            // Serialize the object.
            serializer.Serialize(textWriter, component, ns, prefix, elementName);

            // The writer is flushed but not closed, so the stream stays open for the caller.
            textWriter.WriteEndDocument();
            textWriter.Flush();
        }

        /// <summary>
        /// Deserializes an object graph from a stream.
        /// </summary>
        /// <typeparam name="T">The type of the component(s).</typeparam>
        /// <param name="component">The object graph to be read.</param>
        /// <param name="stream">The stream to read the XML from.</param>
        /// <param name="encoding">The encoding format of the source stream.</param>
        /// <remarks>Manual deserializer can be kludges of attributes</remarks>
        public void LoadFromStream<T>(T component, Stream stream, TextEncoding encoding)
        {
            XmlTextReader textReader = new XmlTextReader(stream);
            // With a null resolver, the reader does not fetch any external DTD or entity that the
            // document refers to.
            textReader.XmlResolver = null;

            // Discovery.Service components use the Atom reader, just as they use the Atom writer
            // on the save side, so both directions agree.
            IObjectXmlReader serializer;

			// Atom element writers must context; a feed element has no context (a child of <entry/>? an <atom:atom/> element?)
			if(component is Discovery.Service)
				serializer = ObjectXmlReader.GetReader<AtomXmlReader>(component.GetType());
			else 
				serializer = ObjectXmlReader.GetReader(component.GetType());

			serializer.Deserialize(textReader, component);
			textReader.Close();
		}

		#endregion // Public Members

		#region Private Members

		/// <summary>
		/// Data of the xml-stylesheet processing instruction; {0} is the stylesheet location.
		/// </summary>
		private const string XmlStyleSheet = "type=\"text/xsl\" href=\"{0}\"";
		#endregion // Private Members
	}

}
