/*
 * The base interface of the serializers: the media type each serves.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// A serializer for one media type.
    /// </summary>
    public interface IMediaTypeSerializer
    {
        MediaType MediaType { get; set; }
    }
}
