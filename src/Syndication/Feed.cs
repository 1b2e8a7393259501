/*
 * An Atom feed: its id, title, update time, author and links, followed by one entry element per
 * item of Entries. The namespace prefixes that entries and feed extensions use are declared on the
 * feed element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// A feed of entries of type T.
    /// </summary>
    [XmlRoot("feed", Namespace = NamespaceStrings.AtomNamespace)]
    public class Feed<T> : IFeed where T : FeedEntry, new()
    {
        /// <summary>
        /// The author and generator fields are not set by the constructor and stay null until
        /// assigned; XmlSerializer leaves a null element out when writing.
        /// </summary>
        private string _strId;
        private string _strTitle;
        private DateTime _dtUpdated;
        private FeedAuthor _oAuthor;
        private FeedLinkCollection _oLinks;
        private List<T> _oEntries;
        private FeedGroupCollection _oGroups;
        private FeedSortCollection _oSorts;
        private FeedGenerator _oGenerator;

        /// <summary>
        /// The collection properties have getters only, so each collection is created here; when
        /// reading, XmlSerializer adds the parsed items to these existing instances instead of
        /// replacing them.
        /// </summary>
        public Feed()
        {
            _oLinks = new FeedLinkCollection();
            _oEntries = new List<T>();
            _oGroups = new FeedGroupCollection();
            _oSorts = new FeedSortCollection();
        }

        [XmlElement("id")]
        public string Id
        {
            get { return _strId; }
            set { _strId = value; }
        }

        [XmlElement("title")]
        public string Title
        {
            get { return _strTitle; }
            set { _strTitle = value; }
        }

        /// <summary>
        /// DateTime is a value type, so an Updated that was never set is still written, as
        /// DateTime.MinValue.
        /// </summary>
        [XmlElement("updated")]
        public DateTime Updated
        {
            get { return _dtUpdated; }
            set { _dtUpdated = value; }
        }

        [XmlElement("author")]
        public FeedAuthor Author
        {
            get { return _oAuthor; }
            set { _oAuthor = value; }
        }

        [XmlElement("generator")]
        public FeedGenerator Generator
        {
            get { return _oGenerator; }
            set { _oGenerator = value; }
        }

        /// <summary>
        /// XmlElement on a collection writes one link element per item directly under feed, with no
        /// wrapping element.
        /// </summary>
        [XmlElement("link")]
        public FeedLinkCollection Links
        {
            get { return _oLinks; }
        }

        /// <summary>
        /// Each item is written as an Atom entry element, so its own root settings do not apply
        /// here.
        /// </summary>
        [XmlElement("entry", Namespace = NamespaceStrings.AtomNamespace)]
        public List<T> Entries
        {
            get { return _oEntries; }
        }

        /// <summary>Group hints written in the feed's list information.</summary>
        [XmlIgnore]
        public FeedGroupCollection Groups
        {
            get { return _oGroups; }
        }

        /// <summary>Sort hints written in the feed's list information.</summary>
        [XmlIgnore]
        public FeedSortCollection Sorts
        {
            get { return _oSorts; }
        }

        /// <summary>
        /// Both views return the same list, so entries added through IFeed land in the typed list;
        /// adding an object that is not a T throws ArgumentException.
        /// </summary>
        IList IFeed.Entries
        {
            get { return _oEntries; }
        }

        [XmlIgnore, XmlNamespaceDeclarations()]
        private static XmlSerializerNamespaces SerializerNamespaces
        {
            get
            {
                // Each read builds a new set that pairs the sdata, http, sync and cf prefixes with
                // their namespaces.
                XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                namespaces.Add("sdata", NamespaceStrings.SDataNamespace);
                namespaces.Add("http", NamespaceStrings.SDataHttpNamespace);
                namespaces.Add("sync", NamespaceStrings.SDataSyncNamespace);
                namespaces.Add("cf", NamespaceStrings.SimpleListNamespace);
                return namespaces;
            }
        }
    }
}
