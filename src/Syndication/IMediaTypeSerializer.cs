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
