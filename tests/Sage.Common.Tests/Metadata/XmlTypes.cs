/*
 * Declares the model classes that the metadata and XML serialization tests read and write, all in
 * the urn:test:xml namespace except the Atom entry. Each class exercises a mapping case:
 * attributes versus elements, enums with renamed values, nullable values, arrays and lists with or
 * without a wrapper element, decimal precision, relationships, derived types read through a group,
 * text-valued elements, self-nested types and modification tracking. The classes share no state.
 * Other classes point their XmlRoot namespace at XmlSample.Ns so that every root lands in the same
 * namespace.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sage.Common.Metadata;
using Sage.Common.Syndication;

namespace Sage.Common.Tests.Metadata
{
    /// <summary>
    /// Green is written and read as "dark-green" under standard XmlEnum rules, while Red keeps its
    /// member name.
    /// </summary>
    public enum XmlColour { Red, [XmlEnum("dark-green")] Green }

    [XmlRoot("part", Namespace = XmlSample.Ns)]
    public class XmlPart
    {
        public string Code { get; set; }
    }

    [XmlRoot("sample", Namespace = Ns)]
    public class XmlSample
    {
        /// <summary>
        /// Const, so other classes' XmlRoot attributes can reference it at compile time.
        /// </summary>
        public const string Ns = "urn:test:xml";

        [XmlAttribute("id")] public int Id { get; set; }
        /// <summary>
        /// The same enum type appears as an attribute here and as the elements Colour and
        /// MaybeColour, so both encodings are covered.
        /// </summary>
        [XmlAttribute("tint")] public XmlColour AttrColour { get; set; }
        public string Name { get; set; }
        public int? Count { get; set; }
        public XmlColour Colour { get; set; }
        public XmlColour? MaybeColour { get; set; }
        [SMEDateTimeProperty(DataType = "date")] public DateTime Born { get; set; }
        public DateTime Stamp { get; set; }
        public bool Flag { get; set; }
        [SMEDecimalProperty(12, 3)] public decimal Amount { get; set; }
        public byte[] Data { get; set; }
        public Uri Link { get; set; }
        /// <summary>
        /// Starts as an empty list, so an instance that sets no tags has a non-null collection,
        /// whereas Numbers stays null until set.
        /// </summary>
        [XmlArray("tags"), XmlArrayItem("tag")] public List<string> Tags { get; set; } = new List<string>();
        [XmlArray("numbers"), XmlArrayItem("n")] public int[] Numbers { get; set; }
        [SMERelationshipProperty(IncludeByDefault = true)] public XmlPart Part { get; set; }
        /// <summary>
        /// Carries relationship metadata and a renamed wrapper and item together, so the parts
        /// element is "parts" holding "piece" children.
        /// </summary>
        [SMERelationshipProperty(IncludeByDefault = true), XmlArray("parts"), XmlArrayItem("piece")] public List<XmlPart> Parts { get; set; } = new List<XmlPart>();
    }

    [XmlRoot("base", Namespace = XmlSample.Ns)]
    [XmlGroupDerived("payload", XmlSample.Ns, typeof(XmlGroupBase))]
    public class XmlGroupBase
    {
        public string Name { get; set; }
    }

    [XmlRoot("derived", Namespace = XmlSample.Ns)]
    public class XmlGrouped : XmlGroupBase
    {
        public string Extra { get; set; }
    }

    [XmlRoot("note", Namespace = XmlSample.Ns)]
    [XmlValue("Text")]
    public class XmlNote
    {
        [XmlAttribute("lang")] public string Lang { get; set; }
        public string Text { get; set; }
    }

    [XmlRoot("node", Namespace = XmlSample.Ns)]
    [XmlNested(typeof(XmlNode))]
    public class XmlNode
    {
        public string Label { get; set; }
        [SMERelationshipProperty(IncludeByDefault = true)] public XmlNode Next { get; set; }
    }

    [XmlRoot("holder", Namespace = XmlSample.Ns)]
    public class XmlHolder
    {
        public string Name { get; set; }
        public XmlPart Extra { get; set; }
    }

    [XmlRoot("tracked", Namespace = XmlSample.Ns)]
    public class XmlTracked : IPropertyContainer
    {
        public string Kept { get; set; }
        public string Dropped { get; set; }
        /// <summary>
        /// Reports only "Kept" as modified; "Dropped" and every other name return false, so the two
        /// properties are tracked differently.
        /// </summary>
        public bool IsModified(string name) { return name == "Kept"; }
    }

    // A type of its own, so its writer is generated with SkipModifiedCheck.
    [XmlRoot("unchecked", Namespace = XmlSample.Ns)]
    public class XmlUnchecked : XmlTracked
    {
    }

    [XmlRoot("entry", Namespace = "http://www.w3.org/2005/Atom")]
    public class XmlAtomEntry
    {
        [XmlElement("title")] public string Title { get; set; }
        [XmlElement("content")] public Contents Content { get; set; }
    }

    [XmlRoot("item", Namespace = XmlSample.Ns)]
    public class XmlFeedEntry : FeedEntry
    {
    }

    [XmlRoot("tones", Namespace = XmlSample.Ns)]
    public class XmlTones
    {
        public string Name { get; set; }
        /// <summary>
        /// XmlElement on a list gives one repeated "tone" element per item with no wrapper, unlike
        /// the XmlArray lists in XmlSample.
        /// </summary>
        [XmlElement("tone")] public List<XmlColour> Tones { get; set; }
    }

    [XmlRoot("count", Namespace = XmlSample.Ns)]
    [XmlValue("Value")]
    public class XmlCount
    {
        public int Value { get; set; }
    }

    [XmlRoot("optional", Namespace = XmlSample.Ns)]
    public class XmlOptional
    {
        /// <summary>
        /// All three attributes are nullable, covering attributes that may be absent.
        /// </summary>
        [XmlAttribute("n")] public int? N { get; set; }
        [XmlAttribute("tint")] public XmlColour? Tint { get; set; }
        [XmlAttribute("at")] public DateTime? At { get; set; }
    }

    [XmlRoot("maybe", Namespace = XmlSample.Ns)]
    public class XmlMaybeTones
    {
        /// <summary>
        /// Nullable enum items inside a "tones" wrapper, so an item can itself be null.
        /// </summary>
        [XmlArray("tones"), XmlArrayItem("tone")] public List<XmlColour?> Tones { get; set; }
    }

    [XmlRoot("numbers", Namespace = XmlSample.Ns)]
    public class XmlNumbers
    {
        public decimal Price { get; set; }
        public double Rate { get; set; }
        /// <summary>
        /// Progress and Stated share the decimal type but carry different metadata: a string
        /// marker, and precision 9 with scale 3; Whole uses scale 0.
        /// </summary>
        [SMEStringProperty] public decimal Progress { get; set; }
        [SMEDecimalProperty(9, 3)] public decimal Stated { get; set; }
        [SMEDecimalProperty(9, 0)] public decimal Whole { get; set; }
    }

    [XmlRoot("links", Namespace = XmlSample.Ns)]
    public class XmlLinks
    {
        [XmlAttribute("href")] public Uri Href { get; set; }
        public Uri Link { get; set; }
        /// <summary>
        /// A jagged byte array, so each "b" item is a whole byte array.
        /// </summary>
        [XmlArray("blobs"), XmlArrayItem("b")] public byte[][] Blobs { get; set; }
    }

    // Reads one more element inside the group than XmlGroupDerived: payload, then wrap, then the payload type.
    public class XmlGroupWrappedAttribute : XmlGroupDerivedAttribute
    {
        public XmlGroupWrappedAttribute(string groupName, string groupNamespace, Type baseType) : base(groupName, groupNamespace, baseType) { }

        /// <summary>
        /// Takes the base's group name unchanged and only adds one to the count: if the base
        /// reports 1, this reports 2.
        /// </summary>
        public override string GetReadGroupName(out int internalCount)
        {
            string name = base.GetReadGroupName(out internalCount);
            internalCount++;
            return name;
        }
    }

    [XmlRoot("wrapbase", Namespace = XmlSample.Ns)]
    [XmlGroupWrapped("payload", XmlSample.Ns, typeof(XmlWrappedBase))]
    public class XmlWrappedBase
    {
        public string Name { get; set; }
    }

    [XmlRoot("wrapped", Namespace = XmlSample.Ns)]
    public class XmlWrapped : XmlWrappedBase
    {
        public string Extra { get; set; }
    }
}
