/*
 * The media types the serializers serve, as written by their MIME names.
 */
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Media types served by the serializers; written as their MIME names.
    /// </summary>
    public enum MediaType
    {
        [XmlEnum("application/atom+xml")]
        Atom,
        [XmlEnum("application/atom+xml;type=entry")]
        AtomEntry,
        [XmlEnum("application/rss+xml")]
        RSS,
        [XmlEnum("text/plain")]
        Text,
        [XmlEnum("text/html")]
        Html,
        [XmlEnum("application/json")]
        JSON,
        [XmlEnum("text/xml")]
        Xml,
        [XmlEnum("text/xsl")]
        XSLT,
        [XmlEnum("text/css")]
        CSS
    }
}
