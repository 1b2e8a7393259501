/*
 * The synchronisation state of an entry: the endpoint that last changed it, with that endpoint's
 * tick and the time stamp of the change.
 */
using System;
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Synchronisation state of an entry.
    /// </summary>
    [XmlType(TypeName = "syncState", Namespace = NamespaceStrings.SDataSyncNamespace)]
    public class SyncState
    {
        private string _strEndpoint;
        private long _iTick;
        private DateTime _dtStamp;

        /// <summary>Gets or sets the endpoint.</summary>
        [XmlElement("endpoint")]
        public string Endpoint
        {
            get { return _strEndpoint; }
            set { _strEndpoint = value; }
        }

        /// <summary>Gets or sets the tick the endpoint has reached.</summary>
        [XmlElement("tick")]
        public long Tick
        {
            get { return _iTick; }
            set { _iTick = value; }
        }

        /// <summary>Gets or sets when the tick was reached.</summary>
        [XmlElement("stamp")]
        public DateTime Stamp
        {
            get { return _dtStamp; }
            set { _dtStamp = value; }
        }
    }
}
