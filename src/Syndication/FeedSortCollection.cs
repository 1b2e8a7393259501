/*
 * The sort hints of a feed.
 */
using System.Collections.ObjectModel;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Represents a collection of the sort hints of a feed.
    /// </summary>
    public class FeedSortCollection : Collection<FeedSort>
    {
    }
}
