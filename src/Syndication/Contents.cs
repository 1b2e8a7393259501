/*
 * Abstract base for Atom entry content, serialized by XmlSerializer as the Atom "contentType".
 * Text is written as the element's text, Source as an XLink "source" attribute, and MediaType is
 * left out of XML and supplied by each subclass.
 */
using System;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Sage.Common.Syndication
{
	/// <summary>
	/// The content of an Atom entry.
	/// </summary>
	[XmlType(TypeName="contentType", Namespace="http://www.w3.org/2005/Atom")]
	public abstract class Contents
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of Contents.
		/// </summary>
		public Contents()
		{
		}

		/// <summary>
		/// Initializes a new instance of Contents.
		/// </summary>
		/// <param name="text">The content of the content.</param>
		public Contents(string text)
		{
			// Source is not set here and stays null until assigned.
			_strText = text;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the media type of the contents.
		/// </summary>
		[XmlIgnore]
		public abstract MediaType MediaType { get; }

		/// <summary>
		/// Gets and sets the text of the contents.
		/// </summary>
		[XmlText]
		public virtual string Text
		{
			// Virtual, so the accessor XmlSerializer uses may be a subclass override.
			get { return _strText; }
			set { _strText = value; }
		}

		/// <summary>
		/// Gets and sets the reference source of the contents.
		/// </summary>
		[XmlAttribute(AttributeName="source", Namespace=AtomXmlNamespaces.XLink)]
		[SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", Justification = "Variable has a more specific name - 'xlink:source' - than the CLS-compliant variants: 'xlink:scheme', 'xlink:type'.")]
		public string Source
		{
			get { return _strSource; }
			set { _strSource = value; }
		}
        
		#endregion

		#region Methods

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Return", Justification = "The term matches the context of a String.")]
        public override string ToString()
        {
            // Returns null when no text has been set.
            return this.Text;
        }

		#endregion

		#region Member Variables

		private string _strText;
		private string _strSource;

		#endregion
	}
}
