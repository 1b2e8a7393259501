/*
 * Reads and writes ITracking objects as indented UTF-8 XML through the object XML reader and
 * writer registries. Saving wraps the object writer's output in start-document and end-document
 * calls, choosing the writer from the object's runtime type. Loading moves the reader past any XML
 * declaration before handing it to the Tracking reader, and always returns a Tracking instance,
 * which stays unpopulated when the stream has no nodes. The media type is fixed to XML.
 */
namespace Sage.Common.Syndication
{
    using System.IO;
    using System.Xml;
    using Sage.Common.Metadata;

    /// <summary>
    /// Serializer for <see cref="ITracking"/> objects.
    /// </summary>
    public class TrackingSerializer : ITrackingSerializer
    {
        #region ITrackingSerializer Members
        /// <summary>
        /// Saves an <see cref="ITracking"/> component to a stream.
        /// </summary>
        /// <param name="tracking"><see cref="ITracking"/> component.</param>
        /// <param name="stream"><see cref="Stream"/> to save to.</param>
        public void SaveToStream(ITracking tracking, Stream stream)
        {
            // The encoding comes from TextEncoder for UTF-8, and the writer wraps the caller's
            // stream directly.
            XmlTextWriter writer = new XmlTextWriter(stream, TextEncoder.GetEncoder(TextEncoding.UTF8));

            writer.Formatting = Formatting.Indented;

            writer.WriteStartDocument();
            // The writer is looked up by the runtime type of the tracking object, so a derived
            // ITracking gets its own registered writer.
            IObjectXmlWriter objWriter = this.GetWriter(tracking);
            objWriter.Serialize(writer, tracking);
            writer.WriteEndDocument();

            // Flushing without closing pushes all XML into the stream and leaves the caller's
            // stream open.
            writer.Flush();
        }

        /// <summary>
        /// Loads an <see cref="ITracking"/> component from a stream.
        /// </summary>
        /// <param name="stream"><see cref="Stream"/> to load from.</param>
        /// <returns><see cref="ITracking"/> object.</returns>
        public ITracking LoadFromStream(Stream stream)
        {
            // Opened as a fragment, so a stream with no element reads to its end instead of
            // failing for a missing root.
            XmlTextReader reader = new XmlTextReader(stream, XmlNodeType.Element, null);
            IObjectXmlReader objReader = this.GetReader(reader);
            // A fresh Tracking is created before reading, so an empty stream still returns an
            // object, just with nothing filled in.
            Tracking tracking = new Tracking();
            if (objReader != null)
            {
                objReader.Deserialize(reader, tracking);
            }
            
            // Closed whether or not anything was deserialized.
            reader.Close();
            return tracking;
        }

        /// <summary>
        /// Media type for tracking serializer. This always returns Xml MediaType
        /// </summary>
        public MediaType MediaType
        {
            // Always XML; the setter below discards any assigned value.
            get { return MediaType.Xml; }
            set { }
        }

        #endregion

        /// <summary>
        /// Gets an object writer for the component passed in.
        /// </summary>
        /// <param name="component">Component to get a writer for.</param>
        /// <returns><see cref="IObjectXmlWriter"/> associated with the component.</returns>
        protected virtual IObjectXmlWriter GetWriter(object component)
        {
            // Dispatches on the component's runtime type, not on ITracking.
            return ObjectXmlWriter.GetWriter(component.GetType());
        }

        /// <summary>
        /// Determines the <see cref="IObjectXmlReader"/> to use based on the <see cref="XmlTextReader"/>
        /// that represents the buffer.
        /// </summary>
        /// <param name="reader"><see cref="XmlTextReader"/> to determine reader based on.</param>
        /// <returns><see cref="IObjectXmlReader"/> to use when object is read from the buffer.</returns>
        protected virtual IObjectXmlReader GetReader(XmlTextReader reader)
        {
            // Only a reader that has not yet been read is advanced, so the deserializer starts on
            // the first real node rather than on the XML declaration.
            if ((reader.ReadState == ReadState.Initial))
            {
                if (!reader.Read())
                {
                    // No nodes at all means no reader, and LoadFromStream then skips
                    // deserialization.
                    return null;
                }

                if ((reader.NodeType == XmlNodeType.XmlDeclaration))
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                }
            }

            // The reader is always the one registered for Tracking, whatever the root element is.
            return ObjectXmlReader.GetReader(typeof(Tracking));
        }
    }
}
