/*
 * The interface of the serializers of tracking records.
 */
using System.IO;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Serializer for <see cref="ITracking"/> objects.
    /// </summary>
    public interface ITrackingSerializer : IMediaTypeSerializer
    {
        void SaveToStream(ITracking tracking, Stream stream);

        ITracking LoadFromStream(Stream stream);
    }
}
