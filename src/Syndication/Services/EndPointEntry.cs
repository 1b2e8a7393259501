/*
 * An entry describing one endpoint: the application and data set it serves and its kind.
 */
using System.Xml.Serialization;

namespace Sage.Common.Syndication.Services
{
    /// <summary>
    /// An endpoint of an endpoint feed.
    /// </summary>
    [XmlType(TypeName = "endPoint")]
    public class EndPointEntry : FeedEntry
    {
        private string _strEndPointType;
        private string _strApplicationName;
        private string _strDataSetName;

        /// <summary>Gets or sets the kind of endpoint.</summary>
        [XmlElement("endPointType")]
        public string EndPointType
        {
            get { return _strEndPointType; }
            set { SetProperty("endPointType", ref _strEndPointType, value); }
        }

        /// <summary>Gets or sets the application the endpoint serves.</summary>
        [XmlElement("applicationName")]
        public string ApplicationName
        {
            get { return _strApplicationName; }
            set { SetProperty("applicationName", ref _strApplicationName, value); }
        }

        /// <summary>Gets or sets the data set the endpoint serves.</summary>
        [XmlElement("dataSetName")]
        public string DataSetName
        {
            get { return _strDataSetName; }
            set { SetProperty("dataSetName", ref _strDataSetName, value); }
        }
    }
}
