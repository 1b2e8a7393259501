/*
 * CLR model classes whose attributes and member types drive the metadata tests. Customer mixes
 * attributed members with members whose metadata comes from their type. Vip derives from Customer
 * to test inheritance and an element renamed into another namespace. Extras and Moment cover
 * object, enum array, unattributed list and DateTimeOffset members. ModelTypes.Ns is shared by the
 * XmlRoot attributes and the schemas the tests compile.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sage.Common.Metadata;
using Sage.Common.Metadata.Model;

namespace Sage.Common.Tests.Metadata
{
    public enum Colour { Red, Green }

    public class Address
    {
        [SMECityProperty(20, "City")]
        public string City { get; set; }
    }

    public class Line
    {
        public decimal Amount { get; set; }

        [SMEStringProperty(3)]
        public string Sku { get; set; }
    }

    public class Moment
    {
        public DateTimeOffset When { get; set; }
    }

    public class Extras
    {
        [SMEObjectProperty]
        public object Payload { get; set; }

        public Colour[] Colours { get; set; }

        public List<Line> Lines { get; set; }
    }

    [XmlRoot("customer", Namespace = ModelTypes.Ns)]
    [SMEResource(CanGet = true, PluralName = "customers")]
    public class Customer
    {
        [SMEStringProperty(5, "Code", IsMandatory = true)]
        public string Code { get; set; }

        [SMECurrencyProperty(11, 2, "Balance")]
        public decimal Balance { get; set; }

        public int Count { get; set; }

        public DateTime Created { get; set; }

        public Colour Colour { get; set; }

        public Address Address { get; set; }

        /// <summary>
        /// Validation accepts one or two items; 0 or 3 fail on minOccurs and maxOccurs.
        /// </summary>
        [SMERelationshipProperty(IsCollection = true, MinOccurs = 1, MaxOccurs = 2)]
        public List<Line> Lines { get; set; }

        /// <summary>
        /// Left out of the metadata entirely.
        /// </summary>
        [XmlIgnore]
        public string Ignored { get; set; }
    }

    [XmlRoot("vip", Namespace = ModelTypes.Ns)]
    public class Vip : Customer
    {
        [XmlElement("level", Namespace = "urn:other")]
        public short Level { get; set; }
    }

    public static class ModelTypes
    {
        public const string Ns = "urn:model-tests";
    }
}
