/*
 * The diagnoses element of an entry, holding one diagnosis element per reported problem.
 */
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// The diagnoses reported for an entry.
    /// </summary>
    [XmlType(TypeName = "diagnoses", Namespace = NamespaceStrings.SDataNamespace)]
    public class Diagnoses
    {
        private Diagnosis[] _oItems;

        /// <summary>Gets or sets the diagnoses.</summary>
        [XmlElement("diagnosis")]
        public Diagnosis[] Items
        {
            get { return _oItems; }
            set { _oItems = value; }
        }
    }
}
