/*
 * Tests for metadata built from CLR types and from compiled XML schemas: names, namespaces,
 * property order, inheritance through BaseType, facet validation with its exact error text,
 * display formatting and schema generation. MetadataManager.GetMetadata takes either a Type or a
 * qualified type name with an XmlSchemaSet. Compile wraps schema fragments in a schema whose
 * target and default namespace are both ModelTypes.Ns, so a fragment can name its own types
 * without a prefix. GetSchema returns the element text and fills the dictionary it is given with
 * related type definitions keyed by name; the tests inspect those entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using Sage.Common.Metadata;
using Sage.Common.Metadata.Model;
using Xunit;

namespace Sage.Common.Tests.Metadata
{
    public class ModelMetadataTests
    {
        /// <summary>
        /// Bound to the sme prefix in Compile, so fragments can carry sme: attributes such as
        /// label, isMandatory or relationship.
        /// </summary>
        private const string Sme = "http://schemas.sage.com/sdata/sme/2007";

        [Fact]
        public void MetadataOfAClassHasItsNamesPropertiesAndBase()
        {
            // Vip's base metadata is reached through BaseType and cast to the object metadata
            // describing Customer.
            ISMERuntimeObjectProperty vip = MetadataManager.GetMetadata(typeof(Vip));
            ISMERuntimeObjectProperty customer = (ISMERuntimeObjectProperty)vip.BaseType;

            // A second request for the same type returns the very same instance.
            Assert.Same(vip, MetadataManager.GetMetadata(typeof(Vip)));
            // Name and namespace come from Vip's XmlRoot attribute rather than the CLR class name.
            Assert.Equal(new[] { "vip", ModelTypes.Ns }, new[] { vip.Name, vip.Namespace });
            // Vip's own Properties hold only its single declared member, named and namespaced by
            // its XmlElement attribute.
            Assert.Equal(new[] { "level", "urn:other" }, new[] { Assert.Single(vip.Properties).Name, vip["level"].Namespace });
            // Inherited members stay on the base, in declaration order; Ignored is absent because
            // of XmlIgnore.
            Assert.Equal(new[] { "Code", "Balance", "Count", "Created", "Colour", "Address", "Lines" }, customer.Properties.Select(p => p.Name));
            // Count has no SME attribute, so integer metadata is inferred from its int type; name
            // lookup here and below ignores case ("count", "CODE").
            Assert.IsType<SMEIntegerPropertyAttribute>(customer["count"]);
            // Vip resolves Code through its base, keeping the 5 from SMEStringProperty(5, ...).
            Assert.Equal(5, ((ISMEStringProperty)vip["CODE"]).MaximumLength);
            // A slash steps into nested object metadata, and the label comes from the
            // SMECityProperty attribute; an unknown last segment gives null rather than throwing.
            Assert.Equal("City", vip["address/city"].Label);
            Assert.Null(vip["address/zip"]);
            Assert.True(customer.ResourceInformation.CanGet);
            // IsCollection comes from the SMERelationshipProperty attribute on Lines.
            Assert.True(((ISMERuntimeObjectProperty)customer["Lines"]).RelationshipInformation.IsCollection);
        }

        /// <summary>
        /// Each row pairs a value with the facet it breaks: "abcdef" has 6 characters against 5,
        /// 12.345 has 3 fraction digits against 2, and 123456.0 has 6 digits against a total of 5.
        /// </summary>
        [Theory]
        [InlineData("abcdef", "code", "maxLength")]
        [InlineData(null, "code", "isMandatory")]
        [InlineData("no dashes", "id", "formatMask")]
        [InlineData("not-a-guid", "id", "formatMask")]
        [InlineData(3, "blob", "length")]
        [InlineData("12345", "zip", "pattern")]
        [InlineData(12.345, "price", "fractionDigits")]
        [InlineData(123456.0, "price", "totalDigits")]
        public void ValidatingABadValueThrowsTheFacet(object value, string name, string facet)
        {
            ISMEProperty property = Property(name);
            // An int row stands for a byte array of that length, so 3 gives 3 bytes against the
            // blob's maximum of 2.
            if (value is int)
            {
                value = new byte[(int)value];
            }

            ArgumentException error = Assert.Throws<ArgumentException>(() => property.Validate(value));
            // The message names both the property and the failing facet, which is the only way
            // these tests tell the failures apart.
            Assert.Equal(string.Format("Validation of '{0}' failed on facet '{1}'.", name, facet), error.Message);
        }

        /// <summary>
        /// Rows sit inside or exactly on the limits: 2 bytes equals the maximum of 2, and 123.45
        /// uses all 5 digits with 2 after the point.
        /// </summary>
        [Theory]
        [InlineData("ab", "code")]
        [InlineData("6f9619ff-8b86-d011-b42d-00cf4fc964ff", "id")]
        [InlineData(2, "blob")]
        [InlineData("SW1A 1AA", "zip")]
        [InlineData(123.45, "price")]
        public void ValidatingAGoodValuePasses(object value, string name)
        {
            Property(name).Validate(value is int ? new byte[(int)value] : value);
        }

        /// <summary>
        /// Names that are not listed, such as zip, get a postcode attribute; Decimal(5, 2) means
        /// five digits in total with two of them after the point.
        /// </summary>
        private static ISMEProperty Property(string name)
        {
            switch (name)
            {
                case "code": return new SMEStringPropertyAttribute(5) { Name = name, IsMandatory = true };
                case "id": return new SMEGuidPropertyAttribute { Name = name };
                case "blob": return new SMEByteArrayPropertyAttribute { Name = name, MaximumLength = 2 };
                case "price": return new SMEDecimalPropertyAttribute(5, 2) { Name = name };
                default: return new SMEPostCodePropertyAttribute { Name = name };
            }
        }

        /// <summary>
        /// Validating a Vip also checks the members it inherits: Code's maxLength of 5 and Lines'
        /// bounds of 1 to 2 items, so 0 or 3 lines fail while 1 passes. A null message means no
        /// exception is expected.
        /// </summary>
        [Theory]
        [InlineData("ok", 1, null)]
        [InlineData("toolong", 1, "Validation of 'Code' failed on facet 'maxLength'.")]
        [InlineData("ok", 0, "Validation of 'Lines' failed on facet 'minOccurs'.")]
        [InlineData("ok", 3, "Validation of 'Lines' failed on facet 'maxOccurs'.")]
        public void ValidatingAnObjectChecksItsPropertiesAndBase(string code, int lines, string message)
        {
            // Builds exactly `lines` empty Line items.
            Vip vip = new Vip { Code = code, Lines = Enumerable.Range(0, lines).Select(i => new Line()).ToList() };
            ISMEProperty metadata = MetadataManager.GetMetadata(typeof(Vip));

            if (message == null)
            {
                metadata.Validate(vip);
            }
            else
            {
                Assert.Equal(message, Assert.Throws<ArgumentException>(() => metadata.Validate(vip)).Message);
            }
        }

        /// <summary>
        /// Each row: XSD type name, inclusive minimum and maximum as schema literals, then a value
        /// inside the range, one below and one above, each typed to match that XSD type.
        /// </summary>
        public static IEnumerable<object[]> Ranges()
        {
            yield return new object[] { "int", "1", "10", 5, 0, 11 };
            yield return new object[] { "long", "1", "10", 5L, 0L, 11L };
            yield return new object[] { "short", "1", "10", (short)5, (short)0, (short)11 };
            yield return new object[] { "double", "1", "10", 5d, 0.5d, 10.5d };
            yield return new object[] { "float", "1", "10", 5f, 0.5f, 10.5f };
            yield return new object[] { "dateTime", "2000-01-01T00:00:00", "2000-01-10T00:00:00", new DateTime(2000, 1, 5), new DateTime(1999, 12, 31), new DateTime(2000, 1, 11) };
        }

        [Theory]
        [MemberData(nameof(Ranges))]
        public void RangesAreLoadedCheckedAndWritten(string type, string minimum, string maximum, object good, object low, object high)
        {
            // One complex type whose single element v has a simple type restricted by both bounds.
            XmlSchemaSet set = Compile(
                "<xs:complexType name='" + type + "-range'><xs:sequence><xs:element name='v' type='v-" + type + "'/></xs:sequence></xs:complexType>" +
                "<xs:simpleType name='v-" + type + "'><xs:restriction base='xs:" + type + "'><xs:minInclusive value='" + minimum + "'/>" +
                "<xs:maxInclusive value='" + maximum + "'/></xs:restriction></xs:simpleType>");
            ISMEProperty property = MetadataManager.GetMetadata(new XmlQualifiedName(type + "-range", ModelTypes.Ns), set)["v"];
            Dictionary<string, string> related = new Dictionary<string, string>();
            // Called only so that it fills related, under the key v--type, for the final check.
            property.GetSchema(related);

            property.Validate(good);
            Assert.Equal("Validation of 'v' failed on facet 'minInclusive'.", Assert.Throws<ArgumentException>(() => property.Validate(low)).Message);
            Assert.Equal("Validation of 'v' failed on facet 'maxInclusive'.", Assert.Throws<ArgumentException>(() => property.Validate(high)).Message);
            // The written facets repeat the literals as given, so the dateTime bounds must come
            // out in the same text form.
            Assert.Contains("<xs:minInclusive value=\"" + minimum + "\"/><xs:maxInclusive value=\"" + maximum + "\"/>", related["v--type"]);
        }

        [Fact]
        public void ValidatingAnObjectChecksEachItemOfItsCollections()
        {
            Customer customer = new Customer { Code = "ok", Lines = new List<Line> { new Line { Sku = "abc" } } };
            ISMEProperty metadata = MetadataManager.GetMetadata(typeof(Customer));

            metadata.Validate(customer);
            // "abcd" has 4 characters against Sku's maximum of 3, so this second item alone fails.
            customer.Lines.Add(new Line { Sku = "abcd" });
            Assert.Equal("Validation of 'Sku' failed on facet 'maxLength'.", Assert.Throws<ArgumentException>(() => metadata.Validate(customer)).Message);
            // Without a relationship attribute too.
            Assert.Throws<ArgumentException>(() => MetadataManager.GetMetadata(typeof(Extras)).Validate(new Extras { Lines = customer.Lines }));
        }

        [Fact]
        public void ValueTypeMissingFromTheTypeTableGetsStringMetadata()
        {
            // DateTimeOffset gets string metadata as a fallback instead of an error.
            Assert.IsType<SMEStringPropertyAttribute>(MetadataManager.GetMetadata(typeof(Moment))["When"]);
        }

        [Fact]
        public void ObjectPropertyIsAnyTypeInTheSchema()
        {
            // A member marked SMEObjectProperty is written as xs:anyType.
            string element = MetadataManager.GetMetadata(typeof(Extras))["Payload"].GetSchema(new Dictionary<string, string>());

            Assert.StartsWith("<xs:element name=\"Payload\" type=\"xs:anyType\"", element);
        }

        [Fact]
        public void EnumArrayIsTypedByItsEnumInTheSchema()
        {
            Dictionary<string, string> related = new Dictionary<string, string>();
            // The element is typed by the enum's shared type, Colour--enum, not by a type of its
            // own for the array.
            string element = MetadataManager.GetMetadata(typeof(Extras))["Colours"].GetSchema(related);

            Assert.StartsWith("<xs:element name=\"Colours\" type=\"Colour--enum\"", element);
            Assert.Contains("<xs:enumeration value=\"Green\" />", related["Colour--enum"]);
        }

        /// <summary>
        /// Rows: 12.345 rounds up to 12.35, null gives an empty string, 1.5 pads to "1.500" with 3
        /// places, 7.4 with 0 places gives "7", and the percentage adds "%" after two places.
        /// </summary>
        public static IEnumerable<object[]> Formats()
        {
            yield return new object[] { new SMECurrencyPropertyAttribute(), 12.345m, "12.35" };
            yield return new object[] { new SMECurrencyPropertyAttribute(), null, "" };
            yield return new object[] { new SMEDecimalPropertyAttribute(10, 3), 1.5, "1.500" };
            yield return new object[] { new SMEDecimalPropertyAttribute(9, 0), 7.4m, "7" };
            yield return new object[] { new SMEPercentagePropertyAttribute("Rate"), 12.5m, "12.50%" };
            yield return new object[] { new SMEYNPropertyAttribute(), true, "Yes" };
            yield return new object[] { new SMEBoolPropertyAttribute(), false, "False" };
            yield return new object[] { new SMEGuidPropertyAttribute(), Guid.Empty, "00000000-0000-0000-0000-000000000000" };
            yield return new object[] { new SMEEnumPropertyAttribute(), Colour.Green, "Green" };
        }

        [Theory]
        [MemberData(nameof(Formats))]
        public void FormatGivesTheDisplayText(ISMEProperty property, object value, string expected)
        {
            // The invariant culture fixes the decimal separator as a point.
            Assert.Equal(expected, property.Format(value, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void SchemaOfAClassCompilesWithItsRelatedTypes()
        {
            Dictionary<string, string> related = new Dictionary<string, string>();
            // The class maps to a customer--type element; related then has one entry per class,
            // per restricted member type (Code--type), per enum (Colour--enum) and per collection
            // list (Line--list under Line).
            string element = MetadataManager.GetMetadata(typeof(Customer)).GetSchema(related);

            Assert.Equal("<xs:element name=\"customer\" type=\"customer--type\"/>", element);
            Assert.Contains("<xs:element name=\"Code\" type=\"Code--type\" sme:label=\"Code\"", related["customer"]);
            Assert.Contains("<xs:maxLength value=\"5\"/>", related["Code--type"]);
            Assert.Contains("<xs:fractionDigits value=\"2\"/>", related["Balance--type"]);
            Assert.Contains("<xs:enumeration value=\"Green\" />", related["Colour--enum"]);
            Assert.Contains("<xs:maxLength value=\"20\"/>", related["city--type"]);
            Assert.Contains("<xs:complexType name=\"Line--list\">", related["Line"]);

            // Compiling all the related fragments together shows that their cross references
            // resolve; Compile throws otherwise.
            XmlSchemaSet set = Compile(string.Concat(related.Values));
            Assert.True(set.GlobalTypes.Contains(new XmlQualifiedName("customer--type", ModelTypes.Ns)));
        }

        [Fact]
        public void MetadataLoadsFromASchemaWithFacetsAndSmeAttributes()
        {
            XmlSchemaSet set = Compile(
                "<xs:complexType name='product'><xs:sequence>" +
                "<xs:element name='code' type='code' sme:label='Code' sme:isMandatory='true' sme:averageLength='3'/>" +
                "<xs:element name='price' type='price' sme:canSort='true'/><xs:element name='whole' type='whole'/>" +
                "<xs:element name='supplier' type='supplier' sme:relationship='reference' sme:canGet='true'/>" +
                "<xs:element ref='maker'/><xs:element name='blob' type='blob'/>" +
                "</xs:sequence><xs:attribute name='id' type='xs:int'/></xs:complexType>" +
                "<xs:complexType name='special'><xs:complexContent><xs:extension base='product'><xs:sequence>" +
                "<xs:element name='yn' type='xs:boolean'/></xs:sequence></xs:extension></xs:complexContent></xs:complexType>" +
                "<xs:element name='maker' type='supplier' sme:relationship='reference'/>" +
                "<xs:simpleType name='blob'><xs:restriction base='xs:hexBinary'><xs:maxLength value='2'/></xs:restriction></xs:simpleType>" +
                "<xs:complexType name='supplier'><xs:sequence><xs:element name='name' type='xs:string'/></xs:sequence></xs:complexType>" +
                "<xs:simpleType name='code'><xs:restriction base='xs:string'><xs:maxLength value='4'/><xs:pattern value='[A-Z]+'/></xs:restriction></xs:simpleType>" +
                "<xs:simpleType name='price'><xs:restriction base='xs:decimal'><xs:totalDigits value='8'/><xs:fractionDigits value='3'/><xs:maxInclusive value='100'/></xs:restriction></xs:simpleType>" +
                "<xs:simpleType name='whole'><xs:restriction base='xs:decimal'><xs:totalDigits value='5'/><xs:fractionDigits value='0'/></xs:restriction></xs:simpleType>");

            // special extends product, so its own Properties hold only yn and product is reached
            // through BaseType.
            ISMERuntimeObjectProperty special = MetadataManager.GetMetadata(new XmlQualifiedName("special", ModelTypes.Ns), set);
            ISMERuntimeObjectProperty product = (ISMERuntimeObjectProperty)special.BaseType;
            ISMEStringProperty code = (ISMEStringProperty)special["CODE"];
            ISMEDecimalProperty price = (ISMEDecimalProperty)product["price"];
            ISMERuntimeObjectProperty supplier = (ISMERuntimeObjectProperty)product["supplier"];

            Assert.Equal(new[] { "yn" }, special.Properties.Select(p => p.Name));
            // Attribute id comes first, then the elements in sequence order; maker comes from the
            // element ref and takes the referenced element's name.
            Assert.Equal(new[] { "id", "code", "price", "whole", "supplier", "maker", "blob" }, product.Properties.Select(p => p.Name));
            Assert.True(product["id"].IsAttribute);
            Assert.Equal(new object[] { 4, "[A-Z]+", "Code", true, 3 }, new object[] { code.MaximumLength, code.Pattern, code.Label, code.IsMandatory, code.AverageLength });
            // totalDigits maps to Length, fractionDigits to DecimalPlaces and maxInclusive to
            // Maximum as a decimal.
            Assert.Equal(new object[] { 8, 3, 100m, true }, new object[] { price.Length, price.DecimalPlaces, price.Maximum, price.CanSort });
            Assert.Equal(RelationshipType.Reference, supplier.RelationshipInformation.Relationship);
            Assert.True(supplier.RelationshipInformation.CanGet);
            // maker's relationship comes from the sme:relationship on the global element it refers
            // to.
            Assert.Equal(RelationshipType.Reference, ((ISMERuntimeObjectProperty)product["maker"]).RelationshipInformation.Relationship);
            Assert.IsType<SMEStringPropertyAttribute>(supplier["name"]);
            // "ab" is lowercase, so it fails [A-Z]+ even though it is within the length of 4.
            Assert.Equal("Validation of 'code' failed on facet 'pattern'.", Assert.Throws<ArgumentException>(() => code.Validate("ab")).Message);
            Assert.Equal("Validation of 'price' failed on facet 'maxInclusive'.", Assert.Throws<ArgumentException>(() => price.Validate(101m)).Message);
            // fractionDigits 0 rejects 7.4; the regenerated schema below keeps that 0 facet.
            Assert.Equal("Validation of 'whole' failed on facet 'fractionDigits'.", Assert.Throws<ArgumentException>(() => product["whole"].Validate(7.4m)).Message);
            Dictionary<string, string> related = new Dictionary<string, string>();
            product["whole"].GetSchema(related);
            Assert.Contains("<xs:fractionDigits value=\"0\"/>", related["whole--type"]);
            product["blob"].GetSchema(related);
            Assert.Contains("<xs:maxLength value=\"2\"/>", related["blob--type"]);
        }

        /// <summary>
        /// XmlSchema.Read with no handler throws on malformed text, and Compile throws if the
        /// fragments do not form a valid schema.
        /// </summary>
        private static XmlSchemaSet Compile(string body)
        {
            XmlSchemaSet set = new XmlSchemaSet();
            set.Add(XmlSchema.Read(new StringReader(
                "<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns:sme='" + Sme + "' xmlns='" + ModelTypes.Ns +
                "' targetNamespace='" + ModelTypes.Ns + "' elementFormDefault='qualified'>" + body + "</xs:schema>"), null));
            set.Compile();
            return set;
        }
    }
}
