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

        public SMEResourceAttribute()
        {
        }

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

        public bool CanSearch
        {
            get { return _bCanSearch; }
            set { _bCanSearch = value; }
        }

        public string Path
        {
            get { return _strPath; }
            set { _strPath = value; }
        }

        public string PluralName
        {
            get { return _strPluralName; }
            set { _strPluralName = value; }
        }

        public string Label
        {
            get { return _strLabel; }
            set { _strLabel = value; }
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

        public bool SupportsETag
        {
            get { return _bSupportsETag; }
            set { _bSupportsETag = value; }
        }

        public bool HasUuid
        {
            get { return _bHasUuid; }
            set { _bHasUuid = value; }
        }

        public SyncModesType BatchingMode
        {
            get { return _eBatchingMode; }
            set { _eBatchingMode = value; }
        }

        public RoleType Role
        {
            get { return _eRole; }
            set { _eRole = value; }
        }

        /// <summary>
        /// The sme: attributes of a resource element, or an empty string.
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
