using System.Collections.ObjectModel;

namespace Sage.Common.Syndication
{
    public class FeedSortCollection : Collection<FeedSort>
    {
    }
}
