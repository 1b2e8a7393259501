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

        public SMERelationshipPropertyAttribute()
        {
        }

        public SMERelationshipPropertyAttribute(string label, RelationshipType relationship)
            : base(label)
        {
            _eRelationship = relationship;
        }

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

        public RelationshipType Relationship
        {
            get { return _eRelationship; }
            set { _eRelationship = value; }
        }

        public bool IncludeByDefault
        {
            get { return _bIncludeByDefault; }
            set { _bIncludeByDefault = value; }
        }

        public bool CanGet
        {
            get { return _bCanGet; }
            set { _bCanGet = value; }
        }

        public bool CanPost
        {
            get { return _bCanPost; }
            set { _bCanPost = value; }
        }

        public bool CanPut
        {
            get { return _bCanPut; }
            set { _bCanPut = value; }
        }

        public bool CanDelete
        {
            get { return _bCanDelete; }
            set { _bCanDelete = value; }
        }

        public bool CanPagePrevious
        {
            get { return _bCanPagePrevious; }
            set { _bCanPagePrevious = value; }
        }

        public bool CanPageNext
        {
            get { return _bCanPageNext; }
            set { _bCanPageNext = value; }
        }

        public bool CanPageIndex
        {
            get { return _bCanPageIndex; }
            set { _bCanPageIndex = value; }
        }

        public bool IsCollection
        {
            get { return _bIsCollection; }
            set { _bIsCollection = value; }
        }

        public int MinOccurs
        {
            get { return _iMinOccurs; }
            set { _iMinOccurs = value; }
        }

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

        protected override int GetDefaultAverageLength()
        {
            return 0;
        }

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
