/*
 * One diagnosis reported for an entry: its severity, codes, message and the payload path concerned.
 */
using System.Xml.Serialization;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// A diagnosis reported for an entry.
    /// </summary>
    [XmlType(TypeName = "diagnosis", Namespace = NamespaceStrings.SDataNamespace)]
    public class Diagnosis
    {
        private string _strSeverity;
        private string _strSDataCode;
        private string _strApplicationCode;
        private string _strMessage;
        private string _strPayloadPath;

        /// <summary>Gets or sets the severity.</summary>
        [XmlElement("severity")]
        public string Severity
        {
            get { return _strSeverity; }
            set { _strSeverity = value; }
        }

        /// <summary>Gets or sets the SData error code.</summary>
        [XmlElement("sdataCode")]
        public string SDataCode
        {
            get { return _strSDataCode; }
            set { _strSDataCode = value; }
        }

        /// <summary>Gets or sets the application's error code.</summary>
        [XmlElement("applicationCode")]
        public string ApplicationCode
        {
            get { return _strApplicationCode; }
            set { _strApplicationCode = value; }
        }

        /// <summary>Gets or sets the message.</summary>
        [XmlElement("message")]
        public string Message
        {
            get { return _strMessage; }
            set { _strMessage = value; }
        }

        /// <summary>Gets or sets the path of the payload element concerned.</summary>
        [XmlElement("payloadPath")]
        public string PayloadPath
        {
            get { return _strPayloadPath; }
            set { _strPayloadPath = value; }
        }
    }
}
