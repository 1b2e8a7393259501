/*
 * A grouping hint of a feed's list information.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// A grouping hint written in a feed's cf:listinfo.
    /// </summary>
    public class FeedGroup
    {
        /// <summary>Gets or sets the namespace of the grouped element.</summary>
        public string Namespace { get; set; }

        /// <summary>Gets or sets the name of the grouped element.</summary>
        public string Element { get; set; }

        /// <summary>Gets or sets the label shown for the group.</summary>
        public string Label { get; set; }
    }
}
