/*
 * File-based wrappers around FeedSerializer's stream methods. Each one opens a FileStream, hands
 * it to SaveToStream or LoadFromStream<T>, and disposes of the stream when the call ends,
 * including when serialization throws.
 */
using System.IO;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Syndication Feed serializer, works with the syndication objects in the Syndication module.
    /// </summary>
    /// <typeparam name="T">
    /// The type of the FeedEntries in the feeds this class works with.
    /// </typeparam>
    public class FileFeedSerializer<T> : FeedSerializer
                    where T : FeedEntry, new()
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FileFeedSerializer()
        {
        }

        /// <summary>
        /// Serialize the whole feed to a file.
        /// </summary>
        /// <param name="feed">
        /// Feed we're serializing to the file.
        /// </param>
        /// <param name="filename">
        /// The filename/path of the file containing the serialized entry.
        /// </param>
        public void SaveToFile( IFeed feed, string filename )
        {
            // FileMode.Create creates the file or truncates an existing one. If SaveToStream
            // throws, the file may be left partly written.
            using( FileStream fs = new FileStream( filename, FileMode.Create, FileAccess.Write ) )
            {
                SaveToStream( feed, fs );
            }
        }

        /// <summary>
        /// Deserializes the feed from a file.
        /// </summary>
        /// <param name="feed">
        /// The feed to populate with the deserialized data.
        /// </param>
        /// <param name="filename">
        /// The filename/path of the file containing the serialized feed.
        /// </param>
        public void LoadFromFile( Feed<T> feed, string filename )
        {
            // FileMode.Open requires the file to exist, otherwise FileNotFoundException is thrown.
            // The entries are read as type T, which the class constraint requires to be a
            // FeedEntry with a parameterless constructor.
            using( FileStream fs = new FileStream( filename, FileMode.Open, FileAccess.Read ) )
            {
                LoadFromStream<T>( feed, fs );
            }
        }
    }
}
