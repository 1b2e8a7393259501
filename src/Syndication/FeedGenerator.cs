/*
 * Holds the Atom generator element: its name, uri and version. The static schema method is the one
 * XmlSchemaProvider names, so the serializer calls it to register the shared Atom schemas and
 * learn this class's schema type.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Sage.Common.Metadata;
namespace Sage.Common.Syndication
{
    /// <summary>
    /// An element which identifies the software used to generate an Atom feed.
    /// </summary>
	[XmlSchemaProvider("_sf_GetSchema")]
	[XmlValue("Name")]
	public class FeedGenerator
	{
		#region Public members

		/// <summary>
		/// Returns the name of the feed generator.
		/// </summary>
		[XmlIgnore]
		public string Name 
		{ 
			// XmlIgnore keeps the name out of attribute serialization; only uri and version are
			// written as attributes, and the class's XmlValue writes the name as the element's text.
			get { return _strName; }
			set { _strName = value; }
		}

		/// <summary>
		/// The Uri of the generator.
		/// </summary>
		[XmlAttribute("uri")]
		public string Uri 
		{ 
			get { return _strUri; }
			set { _strUri = value; }
		}

		/// <summary>
		/// The version of the generator.
		/// </summary>
		[XmlAttribute("version")]
		public string Version 
		{ 
			get { return _strVersion; }
			set { _strVersion = value; }
		}

		/// <summary>
		/// Returns the name of the feed generator.
		/// </summary>
		/// <returns>Name of the generator.</returns>
		public override string ToString()
		{
			// Returns null when no name has been set.
			return Name;
		}
		#endregion // public members

		#region Atom 1.0 schema
		/// <summary>
		/// Common.GetSchema fills the schema set before the generatorType name in the Atom
		/// namespace is returned.
		/// </summary>
		public static XmlQualifiedName _sf_GetSchema(XmlSchemaSet schemas)
		{
			Common.GetSchema(schemas);
			return new XmlQualifiedName("generatorType", "http://www.w3.org/2005/Atom");
		}
		#endregion

		#region Fields
		string _strName;
		string _strVersion;
		string _strUri;
		#endregion // fields

		#region Constructors
		/// <summary>
		/// Default constructor for the FeedGenerator class.
		/// </summary>
		public FeedGenerator() { }
		#endregion // Constructors

	}
}
