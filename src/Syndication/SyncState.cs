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
        private long _tick;
        private DateTime _stamp;

        [XmlElement("endpoint")]
        public string Endpoint
        {
            get { return _strEndpoint; }
            set { _strEndpoint = value; }
        }

        [XmlElement("tick")]
        public long Tick
        {
            get { return _tick; }
            set { _tick = value; }
        }

        [XmlElement("stamp")]
        public DateTime Stamp
        {
            get { return _stamp; }
            set { _stamp = value; }
        }
    }
}
