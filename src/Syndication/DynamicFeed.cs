using Sage.Common.Syndication.Properties;
using System.Xml.Serialization;

using Sage.Common.Metadata;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Defines a feed that contains items that have schemas defined at runtime. They are typically retrieved by an SData query
    /// over an <see cref="ISyndicationResource">SData resource</see>.
    /// </summary>
    public class DynamicFeed : Feed<DynamicFeedEntry>
	{
	}
}
