/*
 * A feed seen without its entry type.
 */
using System.Collections;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// A feed of entries whose entry type is not known to the caller.
    /// </summary>
    public interface IFeed
    {
        IList Entries { get; }
    }
}
