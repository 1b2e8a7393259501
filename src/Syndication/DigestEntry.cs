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
        private long _iTick;
        private DateTime _dtStamp;
        private int _iConflictPriority;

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

        /// <summary>Gets or sets the endpoint's priority in conflicts.</summary>
        [XmlElement("conflictPriority")]
        public int ConflictPriority
        {
            get { return _iConflictPriority; }
            set { _iConflictPriority = value; }
        }
    }
}
