/*
 * The grouping hints of a feed.
 */
using System.Collections.ObjectModel;

namespace Sage.Common.Syndication
{
    public class FeedGroupCollection : Collection<FeedGroup>
    {
    }
}
