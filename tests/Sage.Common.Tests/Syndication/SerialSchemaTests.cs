/*
 * Checks the XmlSchemaProvider of several syndication types. For each type it finds the static
 * method named in the attribute, calls it twice on one schema set, compiles the set, and expects
 * the returned qualified name among the global types or elements.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Sage.Common.Syndication;
using Sage.Common.Syndication.Discovery;
using Xunit;

namespace Sage.Common.Tests.Syndication
{
    public class SerialSchemaTests
    {
        [Theory]
        [InlineData(typeof(FeedEntry))]
        [InlineData(typeof(FeedLink))]
        [InlineData(typeof(FeedCategory))]
        [InlineData(typeof(FeedGenerator))]
        [InlineData(typeof(Service))]
        [InlineData(typeof(Workspace))]
        public void SchemaProviderFillsASetHoldingItsName(Type type)
        {
            string method = type.GetCustomAttribute<XmlSchemaProviderAttribute>().MethodName;
            MethodInfo provider = type.GetMethod(method, BindingFlags.Public | BindingFlags.Static);
            XmlSchemaSet schemas = new XmlSchemaSet();

            XmlQualifiedName name = (XmlQualifiedName)provider.Invoke(null, new object[] { schemas });
            // A second call on the same set must not add anything that would make Compile fail.
            provider.Invoke(null, new object[] { schemas });
            schemas.Compile();

            Assert.True(schemas.GlobalTypes.Contains(name) || schemas.GlobalElements.Contains(name), name.ToString());
        }
    }
}
