/*
 * The sort hints of a feed.
 */
using System.Collections.ObjectModel;

namespace Sage.Common.Syndication
{
    public class FeedSortCollection : Collection<FeedSort>
    {
    }
}
