/*
 * Marks a class as a resource and records what it supports: the operations, paging, ETags, its
 * path and names, batching mode and role. The settings load from SME attributes of a schema type
 * and are written back as sme: attributes.
 */
using System;
using System.Text;
using System.Xml;

using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Marks a class as a resource and records the operations, paging and naming it supports.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class SMEResourceAttribute : Attribute, ISMEResource
    {
        private bool _bCanGet;
        private bool _bCanPost;
        private bool _bCanPut;
        private bool _bCanDelete;
        private bool _bCanSearch;
        private string _strPath;
        private string _strPluralName;
        private string _strLabel;
        private bool _bCanPagePrevious;
        private bool _bCanPageNext;
        private bool _bCanPageIndex;
        private bool _bSupportsETag;
        private bool _bHasUuid;
        private SyncModesType _eBatchingMode = SyncModesType.None;
        private RoleType _eRole = RoleType.resourceKind;

        /// <summary>
        /// Initializes a new instance of the <see cref="SMEResourceAttribute"/> class.
        /// </summary>
        public SMEResourceAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SMEResourceAttribute"/> class with the settings of another resource.
        /// </summary>
        /// <param name="source">The resource whose settings are copied.</param>
        public SMEResourceAttribute(ISMEResource source)
        {
            _bCanGet = source.CanGet;
            _bCanPost = source.CanPost;
            _bCanPut = source.CanPut;
            _bCanDelete = source.CanDelete;
            _bCanSearch = source.CanSearch;
            _strPath = source.Path;
            _strPluralName = source.PluralName;
            _strLabel = source.Label;
            _bCanPagePrevious = source.CanPagePrevious;
            _bCanPageNext = source.CanPageNext;
            _bCanPageIndex = source.CanPageIndex;
            _bSupportsETag = source.SupportsETag;
            _bHasUuid = source.HasUuid;
            _eBatchingMode = source.BatchingMode;
            _eRole = source.Role;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the resource can be read.
        /// </summary>
        public bool CanGet
        {
            get { return _bCanGet; }
            set { _bCanGet = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether new resources can be posted.
        /// </summary>
        public bool CanPost
        {
            get { return _bCanPost; }
            set { _bCanPost = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the resource can be updated.
        /// </summary>
        public bool CanPut
        {
            get { return _bCanPut; }
            set { _bCanPut = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the resource can be deleted.
        /// </summary>
        public bool CanDelete
        {
            get { return _bCanDelete; }
            set { _bCanDelete = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the resource can be searched.
        /// </summary>
        public bool CanSearch
        {
            get { return _bCanSearch; }
            set { _bCanSearch = value; }
        }

        /// <summary>
        /// Gets or sets the canonical application path to the resource.
        /// </summary>
        public string Path
        {
            get { return _strPath; }
            set { _strPath = value; }
        }

        /// <summary>
        /// Gets or sets the plural name of the resource.
        /// </summary>
        public string PluralName
        {
            get { return _strPluralName; }
            set { _strPluralName = value; }
        }

        /// <summary>
        /// Gets or sets the label of the resource.
        /// </summary>
        public string Label
        {
            get { return _strLabel; }
            set { _strLabel = value; }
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
        /// Gets or sets a value indicating whether the resource supports ETags.
        /// </summary>
        public bool SupportsETag
        {
            get { return _bSupportsETag; }
            set { _bSupportsETag = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the resource has a UUID.
        /// </summary>
        public bool HasUuid
        {
            get { return _bHasUuid; }
            set { _bHasUuid = value; }
        }

        /// <summary>
        /// Gets or sets the batching modes of the resource; None by default.
        /// </summary>
        public SyncModesType BatchingMode
        {
            get { return _eBatchingMode; }
            set { _eBatchingMode = value; }
        }

        /// <summary>
        /// Gets or sets the role of the resource; resourceKind by default.
        /// </summary>
        public RoleType Role
        {
            get { return _eRole; }
            set { _eRole = value; }
        }

        /// <summary>
        /// The sme: attributes of a resource element: its role and the settings that are set.
        /// </summary>
        public static string GetSchemaAttributes(ISMEResource resource)
        {
            StringBuilder xsd = new StringBuilder();
            SMEPropertyAttribute.AppendSME(xsd, "role", resource.Role.ToString());
            SMEPropertyAttribute.AppendSME(xsd, "path", resource.Path);
            SMEPropertyAttribute.AppendSME(xsd, "pluralName", resource.PluralName);
            SMEPropertyAttribute.AppendSME(xsd, "label", resource.Label);
            SMEPropertyAttribute.AppendSME(xsd, "canGet", resource.CanGet);
            SMEPropertyAttribute.AppendSME(xsd, "canPost", resource.CanPost);
            SMEPropertyAttribute.AppendSME(xsd, "canPut", resource.CanPut);
            SMEPropertyAttribute.AppendSME(xsd, "canDelete", resource.CanDelete);
            SMEPropertyAttribute.AppendSME(xsd, "canSearch", resource.CanSearch);
            SMEPropertyAttribute.AppendSME(xsd, "canPagePrevious", resource.CanPagePrevious);
            SMEPropertyAttribute.AppendSME(xsd, "canPageNext", resource.CanPageNext);
            SMEPropertyAttribute.AppendSME(xsd, "canPageIndex", resource.CanPageIndex);
            SMEPropertyAttribute.AppendSME(xsd, "supportsETag", resource.SupportsETag);
            SMEPropertyAttribute.AppendSME(xsd, "hasUuid", resource.HasUuid);
            if (resource.BatchingMode != SyncModesType.None)
            {
                SMEPropertyAttribute.AppendSME(xsd, "batchingMode", resource.BatchingMode.ToString());
            }
            return xsd.ToString().TrimStart();
        }

        /// <summary>
        /// Loads an SME attribute into the setting it names; other attributes are ignored.
        /// </summary>
        public void LoadUnhandledAttribute(XmlAttribute attribute)
        {
            if (attribute.NamespaceURI != SMEPropertyAttribute.SMENamespace)
            {
                return;
            }

            string value = attribute.Value;
            switch (attribute.LocalName)
            {
                case "canGet": CanGet = XmlConvert.ToBoolean(value); break;
                case "canPost": CanPost = XmlConvert.ToBoolean(value); break;
                case "canPut": CanPut = XmlConvert.ToBoolean(value); break;
                case "canDelete": CanDelete = XmlConvert.ToBoolean(value); break;
                case "canSearch": CanSearch = XmlConvert.ToBoolean(value); break;
                case "path": Path = value; break;
                case "pluralName": PluralName = value; break;
                case "label": Label = value; break;
                case "canPagePrevious": CanPagePrevious = XmlConvert.ToBoolean(value); break;
                case "canPageNext": CanPageNext = XmlConvert.ToBoolean(value); break;
                case "canPageIndex": CanPageIndex = XmlConvert.ToBoolean(value); break;
                case "supportsETag": SupportsETag = XmlConvert.ToBoolean(value); break;
                case "hasUuid": HasUuid = XmlConvert.ToBoolean(value); break;
                case "batchingMode": BatchingMode = (SyncModesType)Enum.Parse(typeof(SyncModesType), value, true); break;
                case "role": Role = (RoleType)Enum.Parse(typeof(RoleType), value, true); break;
            }
        }
    }
}
