/*
 * The grouping hints of a feed.
 */
using System.Collections.ObjectModel;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Represents a collection of the grouping hints of a feed.
    /// </summary>
    public class FeedGroupCollection : Collection<FeedGroup>
    {
    }
}
