/*
 * Marks a property as a relationship to another resource (a nested object or a collection) and
 * records what the relationship allows. The settings load from SME attributes of a schema element
 * and are written back as sme: attributes.
 */
using System;
using System.Text;
using System.Xml;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Marks a property as a relationship to another resource, a nested object or a collection, and records what the relationship allows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class SMERelationshipPropertyAttribute : SMEPropertyAttribute, ISMERelationshipProperty
    {
        private RelationshipType _eRelationship = RelationshipType.Association;
        private bool _bIncludeByDefault;
        private bool _bCanGet;
        private bool _bCanPost;
        private bool _bCanPut;
        private bool _bCanDelete;
        private bool _bCanPagePrevious;
        private bool _bCanPageNext;
        private bool _bCanPageIndex;
        private bool _bIsCollection;
        private int _iMinOccurs;
        private int _iMaxOccurs;

        /// <summary>
        /// Initializes a new instance of the <see cref="SMERelationshipPropertyAttribute"/> class with an association relationship.
        /// </summary>
        public SMERelationshipPropertyAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SMERelationshipPropertyAttribute"/> class.
        /// </summary>
        /// <param name="label">The label for the property.</param>
        /// <param name="relationship">The kind of relationship.</param>
        public SMERelationshipPropertyAttribute(string label, RelationshipType relationship)
            : base(label)
        {
            _eRelationship = relationship;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SMERelationshipPropertyAttribute"/> class with the settings of another relationship property.
        /// </summary>
        /// <param name="source">The relationship property whose settings are copied.</param>
        public SMERelationshipPropertyAttribute(ISMERelationshipProperty source)
            : base(source)
        {
            _eRelationship = source.Relationship;
            _bIncludeByDefault = source.IncludeByDefault;
            _bCanGet = source.CanGet;
            _bCanPost = source.CanPost;
            _bCanPut = source.CanPut;
            _bCanDelete = source.CanDelete;
            _bCanPagePrevious = source.CanPagePrevious;
            _bCanPageNext = source.CanPageNext;
            _bCanPageIndex = source.CanPageIndex;
            _bIsCollection = source.IsCollection;
            _iMinOccurs = source.MinOccurs;
            _iMaxOccurs = source.MaxOccurs;
        }

        /// <summary>
        /// Gets or sets the kind of relationship; Association by default.
        /// </summary>
        public RelationshipType Relationship
        {
            get { return _eRelationship; }
            set { _eRelationship = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the relationship is included with the resource by default.
        /// </summary>
        public bool IncludeByDefault
        {
            get { return _bIncludeByDefault; }
            set { _bIncludeByDefault = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the related resources can be read.
        /// </summary>
        public bool CanGet
        {
            get { return _bCanGet; }
            set { _bCanGet = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether related resources can be posted.
        /// </summary>
        public bool CanPost
        {
            get { return _bCanPost; }
            set { _bCanPost = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the related resources can be updated.
        /// </summary>
        public bool CanPut
        {
            get { return _bCanPut; }
            set { _bCanPut = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the related resources can be deleted.
        /// </summary>
        public bool CanDelete
        {
            get { return _bCanDelete; }
            set { _bCanDelete = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether previous paging is supported.
        /// </summary>
        public bool CanPagePrevious
        {
            get { return _bCanPagePrevious; }
            set { _bCanPagePrevious = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether next paging is supported.
        /// </summary>
        public bool CanPageNext
        {
            get { return _bCanPageNext; }
            set { _bCanPageNext = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether index paging is supported.
        /// </summary>
        public bool CanPageIndex
        {
            get { return _bCanPageIndex; }
            set { _bCanPageIndex = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the relationship is a collection rather than a single member.
        /// </summary>
        public bool IsCollection
        {
            get { return _bIsCollection; }
            set { _bIsCollection = value; }
        }

        /// <summary>
        /// Gets or sets the minimum number of related members expected.
        /// </summary>
        public int MinOccurs
        {
            get { return _iMinOccurs; }
            set { _iMinOccurs = value; }
        }

        /// <summary>
        /// Gets or sets the maximum number of related members expected.
        /// </summary>
        public int MaxOccurs
        {
            get { return _iMaxOccurs; }
            set { _iMaxOccurs = value; }
        }

        /// <summary>
        /// True for the SME attribute names that make a schema element a relationship.
        /// </summary>
        public static bool IsRelationshipAttribute(string localName)
        {
            return localName == "relationship" || localName == "isCollection" || localName == "includeByDefault";
        }

        /// <summary>
        /// The sme: attributes of a relationship element, or an empty string.
        /// </summary>
        public static string GetSchemaAttributes(ISMERelationshipProperty relationship, ISMEResource resource)
        {
            if (relationship == null)
            {
                return string.Empty;
            }

            StringBuilder xsd = new StringBuilder();
            AppendSME(xsd, "relationship", relationship.Relationship.ToString());
            AppendSME(xsd, "includeByDefault", relationship.IncludeByDefault);
            AppendSME(xsd, "canGet", relationship.CanGet);
            AppendSME(xsd, "canPost", relationship.CanPost);
            AppendSME(xsd, "canPut", relationship.CanPut);
            AppendSME(xsd, "canDelete", relationship.CanDelete);
            AppendSME(xsd, "canPagePrevious", relationship.CanPagePrevious);
            AppendSME(xsd, "canPageNext", relationship.CanPageNext);
            AppendSME(xsd, "canPageIndex", relationship.CanPageIndex);
            AppendSME(xsd, "isCollection", relationship.IsCollection);
            AppendSME(xsd, "minOccurs", relationship.MinOccurs);
            AppendSME(xsd, "maxOccurs", relationship.MaxOccurs);
            return xsd.ToString().TrimStart();
        }

        /// <summary>
        /// Returns a default average length of zero.
        /// </summary>
        /// <returns>Zero.</returns>
        protected override int GetDefaultAverageLength()
        {
            return 0;
        }

        /// <summary>
        /// Loads the shared settings, then the SME attributes that set the relationship settings.
        /// </summary>
        /// <param name="attribute">The attribute to load.</param>
        protected override void OnLoadUnhandledAttribute(XmlAttribute attribute)
        {
            base.OnLoadUnhandledAttribute(attribute);
            if (attribute.NamespaceURI != SMENamespace)
            {
                return;
            }

            string value = attribute.Value;
            switch (attribute.LocalName)
            {
                case "relationship": Relationship = (RelationshipType)Enum.Parse(typeof(RelationshipType), value, true); break;
                case "includeByDefault": IncludeByDefault = XmlConvert.ToBoolean(value); break;
                case "canGet": CanGet = XmlConvert.ToBoolean(value); break;
                case "canPost": CanPost = XmlConvert.ToBoolean(value); break;
                case "canPut": CanPut = XmlConvert.ToBoolean(value); break;
                case "canDelete": CanDelete = XmlConvert.ToBoolean(value); break;
                case "canPagePrevious": CanPagePrevious = XmlConvert.ToBoolean(value); break;
                case "canPageNext": CanPageNext = XmlConvert.ToBoolean(value); break;
                case "canPageIndex": CanPageIndex = XmlConvert.ToBoolean(value); break;
                case "isCollection": IsCollection = XmlConvert.ToBoolean(value); break;
                case "minOccurs": MinOccurs = XmlConvert.ToInt32(value); break;
                case "maxOccurs": MaxOccurs = XmlConvert.ToInt32(value); break;
            }
        }
    }
}
