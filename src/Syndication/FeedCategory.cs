/*
 * Holds a feed category as three XML attributes, term, scheme and label, and tells XmlSerializer
 * its schema type through a provider method. The provider adds the shared schemas to the set and
 * names the type categoryType in the Atom namespace. The term-only and default constructors leave
 * the other attributes null, and XmlSerializer omits null attribute strings.
 */
namespace Sage.Common.Syndication
{
    using System.Xml;
    using System.Xml.Serialization;
    using System.Xml.Schema;

    /// <summary>
    /// Class to hold categories for contributors.
    /// </summary>
    [XmlSchemaProvider("_sf_GetSchema")]
    public class FeedCategory
    {
        #region Member data

        /// <summary>
        /// Plain backing fields for the three attributes, with no validation on set.
        /// </summary>
        private string _strTerm;
        private string _strScheme;
        private string _strLabel;

        #endregion

        /// <summary>
        /// Default constructor for the <see cref="FeedCategory"/> class.
        /// </summary>
        public FeedCategory()
        {
        }

        /// <summary>
        /// Constructor for the <see cref="FeedCategory"/> class.
        /// </summary>
        /// <param name="scheme">The category Scheme.</param>
        /// <param name="term">The category term.</param>
        /// <param name="label">The display label for the category.</param>
        public FeedCategory(string scheme, string term, string label)
        {
            // Goes through the property setters, which only store the values.
            this.Scheme = scheme;
            this.Term = term;
            this.Label = label;
        }

        /// <summary>
        /// Constructor for the <see cref="FeedCategory"/> class.
        /// </summary>
        /// <param name="term">The category term.</param>
        public FeedCategory(string term)
        {
            // Scheme and Label stay null here, so only the term attribute is written.
            this.Term = term;
        }

        /// <summary>
        /// Gets or sets the term.
        /// </summary>
        [XmlAttribute("term")]
        public string Term
        {
            get { return _strTerm; }
            set { _strTerm = value; }
        }

        /// <summary>
        /// Gets or sets the scheme.
        /// </summary>
        [XmlAttribute("scheme")]
        public string Scheme
        {
            get { return _strScheme; }
            set { _strScheme = value; }
        }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        [XmlAttribute("label")]
        public string Label
        {
            get { return _strLabel; }
            set { _strLabel = value; }
        }

        /// <summary>
        /// Return the full (namespace-qualified) Xml type name for this class.
        /// </summary>
        /// <returns>The full (namespace-qualified) Xml type name for this class.</returns>
        public static XmlQualifiedName _sf_GetSchema(XmlSchemaSet schemas)
        {
            // Registers the common schema definitions in the set before the qualified type name is
            // returned, so XmlSerializer can resolve categoryType from that set.
            Common.GetSchema(schemas);
            // This name must match the complex type defined in the schemas just added.
            return new XmlQualifiedName("categoryType", NamespaceStrings.AtomNamespace);
        }
    }
}
