namespace Sage.Common.Syndication
{
    /// <summary>
    /// A sort hint written in a feed's cf:listinfo.
    /// </summary>
    public class FeedSort
    {
        public string Namespace { get; set; }

        public string Element { get; set; }

        public string DataType { get; set; }

        public string Label { get; set; }

        public bool Default { get; set; }
    }
}
