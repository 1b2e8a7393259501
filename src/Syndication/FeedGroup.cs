namespace Sage.Common.Syndication
{
    /// <summary>
    /// A grouping hint written in a feed's cf:listinfo.
    /// </summary>
    public class FeedGroup
    {
        public string Namespace { get; set; }

        public string Element { get; set; }

        public string Label { get; set; }
    }
}
