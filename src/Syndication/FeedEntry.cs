/*
 * Holds one feed entry for XML serialization. It carries the standard Atom elements,
 * synchronisation attributes that are written only under a payload condition, and HTTP status
 * details in their own namespace. It also records which properties were changed, by
 * case-insensitive name, in a dictionary created on first use and maintained by SetProperty,
 * SetPropertyChanged and ResetChangedProperties. IsModified answers from those records, except
 * that an entry with an empty UUID counts every property as modified. ContainsPayload reports
 * whether anything has been recorded at all.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Net;
using System.Collections.Generic;

using Sage.Common.Metadata;

namespace Sage.Common.Syndication
{
    [XmlRoot("entry", Namespace = "http://www.w3.org/2005/Atom")]
    [XmlGroupDerived("payload", "http://schemas.sage.com/sdata/2008/1", typeof(FeedEntry))]
    [XmlSchemaProvider("_sf_GetSchema")]
    [XmlNested(typeof(FeedEntry))]
    public class FeedEntry : IPropertyContainer
    {
        #region Members

        private string _id;
        private string _strTitle;
        private DateTime _published;
        private DateTime _updated;
        private string _strSummary;
        private Contents _oContents;
        private FeedAuthor _oAuthor;
        private FeedLinkCollection _oLinks;
        private string _strSource;
        private FeedCategory[] _oCategories;
        private UpdateOperationType? _eUpdateOperation;

        private string _strKey;
        private Guid _oUUID;
        private string _strDescriptor;
        private bool _isDeleted;
        private bool _deleteMissing;
        private SyncState _oSyncState;
        private string _strHttpMethod;
        private HttpStatusCode _eHttpStatusCode;
        private string _strHttpMessage;
        private string _strHttpLocation;
        private string _strHttpETag;
        private string _strHttpIfMatch;
        private Diagnoses _oDiagnoses;
        /// <summary>
        /// Created on first write, so a fresh entry has no dictionary; every reader treats a null
        /// dictionary as nothing changed.
        /// </summary>
        private Dictionary<string, bool> _oChangedProperties;

        #endregion

        #region Constructors
        /// <summary>
        /// Gives an empty title, a null id and no content.
        /// </summary>
        public FeedEntry()
            : this(String.Empty, null)
        { }

        public FeedEntry(string title, Contents contents)
            : this(null, title, contents)
        { }

        public FeedEntry(string id, string title, Contents contents)
        {
            _id = id;
            _strTitle = title;
            _oContents = contents;
            // Links has no setter, so the collection created here is the only one the entry ever
            // has.
            _oLinks = new FeedLinkCollection();
            // Unused matches the DefaultValue declared on HttpStatusCode.
            _eHttpStatusCode = HttpStatusCode.Unused;

            // Author starts as an empty object, so it is non-null on a new entry.
            _oAuthor = new FeedAuthor();
        }

        #endregion

        #region Properties

        [XmlElement("id")]
		public string Id
        {
			get { return _id; }
			set { _id = value; }
		}

		[XmlElement("title")]
        [DefaultValue("")]
		public string Title
        {
			get { return _strTitle; }
			set { _strTitle = value; }
		}

        [DefaultValue(null)]
		[XmlElement("summary")]
		public string Summary
        {
			get { return _strSummary; }
			set { _strSummary = value; }
		}

		[XmlElement("updated")]
		public virtual DateTime Updated
        {
			get { return _updated; }
			set { _updated = value; }
		}

		[XmlElement("published")]
        public virtual DateTime Published
        {
			get { return _published; }
			set { _published = value; }
		}

        [DefaultValue(null)]
        [XmlElement("content")]
        public Contents Content
        {
			get { return _oContents; }
			set { _oContents = value; }
		}

		[XmlElement("author")]
		public FeedAuthor Author
        {
			get { return _oAuthor; }
			set { _oAuthor = value; }
		}

		[XmlElement("link")]
		public FeedLinkCollection Links
        {
			get { return _oLinks; }
		}

		[XmlElement("source")]
        [DefaultValue(null)]
        public string Source
        {
			get { return _strSource; }
			set { _strSource = value; }
		}

		[XmlElement("category")]
        public FeedCategory[] Categories
        {
			get { return _oCategories; }
			set { _oCategories = value; }
		}

		[XmlElement("updateOperation")]
        [XmlIgnore]
		public UpdateOperationType? UpdateOperation
        {
			get { return _eUpdateOperation; }
			set { _eUpdateOperation = value; }
		}

        /// <summary>
        /// Key, descriptor, url, uuid, isDeleted and deleteMissing are attributes, each marked to
        /// be included only under the payload condition.
        /// </summary>
        [XmlAttribute("key")]
        [XmlConditionalInclude(ConditionType.Payload)]
        public string Key
        {
            get { return _strKey; }
            set { _strKey = value; }
        }

        [XmlAttribute("descriptor")]
        [XmlConditionalInclude(ConditionType.Payload)]
        public string Descriptor
        {
            get { return _strDescriptor; }
            set { _strDescriptor = value; }
        }

        /// <summary>
        /// A second name for Id: reading or writing the url attribute reads or writes the same
        /// field.
        /// </summary>
        [XmlConditionalInclude(ConditionType.Payload)]
        [XmlAttribute("url")]
        public string Uri
        {
            get
            {
                return Id;
            }
            set
            {
                Id = value;
            }
        }

        [XmlConditionalInclude(ConditionType.Payload)]
        [XmlAttribute("uuid")]
        public Guid UUID
        {
            get { return _oUUID; }
            set { _oUUID = value; }
        }

        [XmlAttribute("isDeleted")]
        [XmlConditionalInclude(ConditionType.Payload)]
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; }
        }

        [XmlAttribute("deleteMissing")]
        [XmlConditionalInclude(ConditionType.Payload)]
        public bool DeleteMissing
        {
            get { return _deleteMissing; }
            set { _deleteMissing = value; }
        }

        [XmlElement("syncState")]
        public SyncState SyncState
        {
            get { return _oSyncState; }
            set { _oSyncState = value; }
        }

        /// <summary>
        /// HTTP details use a namespace separate from the Atom elements; their null string defaults
        /// match the declared DefaultValue.
        /// </summary>
        [XmlElement("httpMethod", Namespace = "http://schemas.sage.com/sdata/http/2008/1")]
        [DefaultValue(null)]
        public string HttpMethod
        {
            get { return _strHttpMethod; }
            set { _strHttpMethod = value; }
        }

        [XmlElement("httpStatus", Namespace = "http://schemas.sage.com/sdata/http/2008/1")]
        [DefaultValue(HttpStatusCode.Unused)]
        public HttpStatusCode HttpStatusCode
        {
            get { return _eHttpStatusCode; }
            set { _eHttpStatusCode = value; }
        }

        [XmlElement("httpMessage", Namespace = "http://schemas.sage.com/sdata/http/2008/1")]
        [DefaultValue(null)]
        public string HttpMessage
        {
            get { return _strHttpMessage; }
            set { _strHttpMessage = value; }
        }

        [XmlElement("location", Namespace = "http://schemas.sage.com/sdata/http/2008/1")]
        [DefaultValue(null)]
        public string HttpLocation
        {
            get { return _strHttpLocation; }
            set { _strHttpLocation = value; }
        }

        [XmlElement("etag", Namespace = "http://schemas.sage.com/sdata/http/2008/1")]
        [DefaultValue(null)]
        public string HttpETag
        {
            get { return _strHttpETag; }
            set { _strHttpETag = value; }
        }

        [XmlElement("ifMatch", Namespace = "http://schemas.sage.com/sdata/http/2008/1")]
        [DefaultValue(null)]
        public string HttpIfMatch
        {
            get { return _strHttpIfMatch; }
            set { _strHttpIfMatch = value; }
        }

        [XmlElement("diagnoses", Namespace = "http://schemas.sage.com/sdata/2008/1")]
        public Diagnoses Diagnoses
        {
            get { return _oDiagnoses; }
            set { _oDiagnoses = value; }
        }
        
		#endregion

        #region Methods

        /// <summary>
        /// Meant for subclass setters. It writes through the ref to the backing field, marks the
        /// name changed, then calls the OnPropertyChanged hook, in that order so the hook sees the
        /// new value.
        /// </summary>
        protected void SetProperty<T>(string propertyName, ref T currentValue, T newValue)
        {
            currentValue = newValue;
            if (_oChangedProperties == null)
            {
				_oChangedProperties = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
			}
			
			_oChangedProperties[propertyName] = true;
            OnPropertyChanged(propertyName);
		}

        /// <summary>
        /// Returns every recorded name, including ones later flagged false through
        /// SetPropertyChanged; an entry with no records yields an empty array rather than null.
        /// </summary>
        public string[] GetChangedProperties()
        {
			if (_oChangedProperties == null)
            {
				return new string[0];
			}

			string[] names = new string[_oChangedProperties.Keys.Count];
			_oChangedProperties.Keys.CopyTo(names, 0);
			return names;
		}

        /// <summary>
        /// A name never recorded counts as unchanged; the lookup ignores case.
        /// </summary>
        public virtual bool IsPropertyChanged(string propertyName)
        {
			if (_oChangedProperties == null)
            {
				return false;
			}

			bool isChanged;
			if (_oChangedProperties.TryGetValue(propertyName, out isChanged))
            {
				return isChanged;
			}

			return false;
		}

        /// <summary>
        /// Can record false as well as true; a false entry still occupies a key and so still counts
        /// toward ContainsPayload.
        /// </summary>
        public virtual void SetPropertyChanged(string propertyName, bool changed)
        {
			if (_oChangedProperties == null)
            {
				_oChangedProperties = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);
			}

			_oChangedProperties[propertyName] = changed;
		}

        /// <summary>
        /// True once any name has been recorded, whatever its flag.
        /// </summary>
        [XmlIgnore]
        public virtual bool ContainsPayload
        {
			get 
            {
				return (_oChangedProperties != null && _oChangedProperties.Count > 0);
			}
		}

        /// <summary>
        /// Clears the records but keeps the dictionary, so ContainsPayload returns to false.
        /// </summary>
        public void ResetChangedProperties()
        {
			if (_oChangedProperties != null)
            {
				_oChangedProperties.Clear();
			}
		}

        /// <summary>
        /// Empty hook that SetProperty calls after each recorded change; subclasses override it to
        /// react.
        /// </summary>
        protected virtual void OnPropertyChanged(string name)
        { }

        /// <summary>
        /// Schema provider named by the XmlSchemaProvider attribute: passes the schema set to
        /// Common.GetSchema and returns the qualified name entry in the sdata namespace.
        /// </summary>
        public static XmlQualifiedName _sf_GetSchema(XmlSchemaSet schemas)
        {
            Common.GetSchema( schemas);
            return new XmlQualifiedName("entry", "http://schemas.sage.com/sdata/2008/1");
        }

        #endregion

        #region IPropertyContainer Members

        bool IPropertyContainer.IsModified(string name)
        {
            // An entry without a UUID counts as new, so every property reports modified regardless
            // of the change records.
            if (UUID == Guid.Empty)
            {
                return true;
            }
            return this.IsPropertyChanged(name);
        }
        #endregion
    }
}
