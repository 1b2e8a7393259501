/*
 * Adds lookup helpers to a list of Atom feed links. Each Find walks the list in order and returns
 * the first link that matches, or null when none does, so with duplicates the earliest one added
 * wins.
 */
using Sage.Common.Syndication.Properties;
using System;
using Sage.Common.Metadata;
using Sage.Utilities.Collections;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Represents a collection of Atom FeedLink's.
    /// </summary>
    public class FeedLinkCollection : MarshalByRefList<FeedLink>
    {
        #region Public Members

        /// <summary>
        /// Returns the first feedlink with the provided links type.
        /// </summary>
        /// <param name="linkType"></param>
        /// <returns></returns>
        public FeedLink Find(LinkType linkType)
        {
            foreach (FeedLink link in this)
            {
                if (link.LinkType == linkType)
                {
                    return link;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first feedlink witth the provided link and media type.
        /// </summary>
        /// <param name="linkType"></param>
        /// <param name="mediaType"></param>
        /// <returns></returns>
        public FeedLink Find(LinkType linkType, MediaType mediaType)
        {
            foreach (FeedLink link in this)
            {
                // Both the link type and the media type must match; a link of the right type with
                // another media type is skipped.
                if (link.LinkType == linkType && link.Type == mediaType)
                {
                    return link;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the feed link which represents the payload at a given path
        /// </summary>
        /// <param name="payloadPath"></param>
        /// <returns></returns>
        public FeedLink Find(string payloadPath)
        {
            foreach (FeedLink link in this)
            {
                // Only related links that are SDataFeedLink instances are considered; any other
                // link is never returned here, whatever its path.
                if (link.LinkType == LinkType.Related)
                {
                    SDataFeedLink sdataLink = link as SDataFeedLink;
                    if (sdataLink != null)
                    {
                        // The ignore-case flag makes paths that differ only in letter case match,
                        // under the current culture's rules; for example, Lines matches lines.
                        if (String.Compare(sdataLink.PayloadPath, payloadPath, true) == 0)
                            return link;
                    }
                }
            }
            return null;
        }
        #endregion // Public Members

        #region Constructors
        /// <summary>
        /// Creates an empty collection.
        /// </summary>
        public FeedLinkCollection()
		{
		}
		#endregion //Constructors
	}
}
