/*
 * A sort hint of a feed's list information.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// A sort hint written in a feed's cf:listinfo.
    /// </summary>
    public class FeedSort
    {
        /// <summary>Gets or sets the namespace of the sorted element.</summary>
        public string Namespace { get; set; }

        /// <summary>Gets or sets the name of the sorted element.</summary>
        public string Element { get; set; }

        /// <summary>Gets or sets the data type of the sorted element.</summary>
        public string DataType { get; set; }

        /// <summary>Gets or sets the label shown for the sort.</summary>
        public string Label { get; set; }

        /// <summary>Gets or sets whether this is the default sort.</summary>
        public bool Default { get; set; }
    }
}
