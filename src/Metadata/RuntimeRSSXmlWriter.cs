/*
 * The base class of generated RSS writers; RSS has no list information to write.
 */
using System.Xml;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
	/// <summary>
	/// Base class of the writers that RSSXmlWriter generates.
	/// </summary>
	public abstract class RuntimeRSSXmlWriter : RuntimeObjectXmlWriter
	{
		protected RuntimeRSSXmlWriter() {
		}

		/// <summary>
		/// RSS 2.0 has no element for group and sort hints, so nothing is written.
		/// </summary>
		public void WriteListInfo(XmlWriter writer, FeedGroupCollection groups, FeedSortCollection sorts) {
		}
	}
}
