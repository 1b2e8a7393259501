/*
 * Helpers shared by the syndication and metadata parts: the framework namespaces and schemas.
 */
using System;
using System.IO;
using System.Xml.Schema;
using Sage.Common.Syndication.Properties;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Helpers shared by the syndication and metadata parts.
    /// </summary>
    public static class Common
    {
        private static readonly string[] _oFrameworkNamespaces = new string[]
        {
            NamespaceStrings.AtomNamespace,
            NamespaceStrings.OpenSearchNamespace,
            NamespaceStrings.SDataNamespace,
            NamespaceStrings.SDataHttpNamespace,
            NamespaceStrings.SDataSyncNamespace,
            Sage.Common.Metadata.SMEPropertyAttribute.SMENamespace,
            "http://schemas.vendor.example/sdata/2008/1",
            Discovery.Service.AppNamespace,
            "http://www.w3.org/XML/1998/namespace",
            XmlSchema.InstanceNamespace
        };

        /// <summary>
        /// Returns true when the namespace belongs to the framework's own schemas
        /// (Atom, OpenSearch, SData, SME, XML).
        /// </summary>
        public static bool IsFrameworkNamespace(string ns)
        {
            return ns != null && Array.IndexOf(_oFrameworkNamespaces, ns) >= 0;
        }

        /// <summary>
        /// Adds the framework's schemas to the set; a schema whose namespace the set already holds
        /// is left out, so callers may pass the same set again.
        /// </summary>
        public static void GetSchema(XmlSchemaSet schemas)
        {
            foreach (string xsd in new string[] { Resources.atom_xsd, Resources.sdatahttp_xsd, Resources.sdata_xsd })
            {
                XmlSchema schema = XmlSchema.Read(new StringReader(xsd), null);
                if (!schemas.Contains(schema.TargetNamespace))
                    schemas.Add(schema);
            }
        }
    }
}
