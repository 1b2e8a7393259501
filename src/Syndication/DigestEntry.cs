/*
 * One line of a digest: an endpoint, the tick it has reached, when, and its conflict priority.
 */
using System;
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// The synchronisation state of one endpoint within a digest.
    /// </summary>
    [XmlType(TypeName = "digestEntry", Namespace = NamespaceStrings.SDataDigestNamespace)]
    public class DigestEntry
    {
        private string _strEndpoint;
        private long _tick;
        private DateTime _stamp;
        private int _conflictPriority;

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

        [XmlElement("conflictPriority")]
        public int ConflictPriority
        {
            get { return _conflictPriority; }
            set { _conflictPriority = value; }
        }
    }
}
