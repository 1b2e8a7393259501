/*
 * The interface of the serializers that write and read feeds and entries.
 */
using System.IO;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Writes and reads feeds and entries.
    /// </summary>
    public interface IFeedSerializer : IMediaTypeSerializer
    {
        /// <summary>
        /// The shorter overloads take no settings or inclusion tree.
        /// </summary>
        void SaveToStream(IFeed feed, Stream stream);
        void SaveToStream(IFeed feed, Stream stream, ISerializationSettings settings);
        /// <summary>
        /// The inclusion tree selects which members are written, as described on InclusionNode.
        /// </summary>
        void SaveToStream(IFeed feed, Stream stream, ISerializationSettings settings, InclusionNode inclusionTree);
        /// <summary>
        /// Loading fills the feed the caller passes in rather than returning a new one; the new()
        /// constraint matches Feed&lt;T&gt;.
        /// </summary>
        void LoadFromStream<T>(Feed<T> feed, Stream stream) where T : FeedEntry, new();
        void LoadFromStream<T>(Feed<T> feed, Stream stream, ISerializationSettings settings) where T : FeedEntry, new();
        void SaveToStream<T>(T feedEntry, Stream stream, ISerializationSettings settings) where T : FeedEntry, new();
        void SaveToStream<T>(T feedEntry, Stream stream, ISerializationSettings settings, InclusionNode inclusionTree) where T : FeedEntry, new();
        /// <summary>
        /// The entry-loading overloads drop the new() constraint because the caller supplies the
        /// entry instance to fill.
        /// </summary>
        void LoadFromStream<T>(T feedEntry, Stream stream) where T : FeedEntry;
        void LoadFromStream<T>(T feedEntry, Stream stream, ISerializationSettings settings) where T : FeedEntry;
    }
}
