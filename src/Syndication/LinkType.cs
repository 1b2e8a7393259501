/*
 * The relations of Atom links, as written in their rel attribute.
 */
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// The relation of an Atom link, written as its rel attribute.
    /// </summary>
    public enum LinkType
    {
        [XmlEnum("alternate")] Alternate,
        [XmlEnum("related")] Related,
        [XmlEnum("self")] Self,
        [XmlEnum("edit")] Edit,
        [XmlEnum("via")] Via,
        [XmlEnum("enclosure")] Enclosure,
        [XmlEnum("first")] First,
        [XmlEnum("last")] Last,
        [XmlEnum("next")] Next,
        [XmlEnum("previous")] Previous,
        [XmlEnum("schema")] Schema
    }
}
