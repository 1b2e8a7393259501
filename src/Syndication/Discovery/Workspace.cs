using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Sage.Common.Syndication.Discovery
{
  /// <summary>
  /// Represents a service document sub container for web resource collections
  /// </summary>
  [XmlType("workspaceType", Namespace = "http://www.w3.org/2005/Atom")]
  [XmlSchemaProvider("_sf_GetSchema")]
  public class Workspace
  {
    string _strTitle;
    Collection[] _oCollections;

    /// <summary>
    /// Initializes a new instance of the workspace class
    /// </summary>
    /// <param name="title">Title</param>
    /// <param name="collections">Collections</param>
    public Workspace(string title, Collection[] collections)
    {
      _strTitle = title;
      _oCollections = collections;
    }

    /// <summary>
    /// Initializes a new instance of the Workspace class
    /// </summary>
    public Workspace() { }

    /// <summary>
    /// Local title representing the general purpose or analogy for the service category
    /// </summary>
    [XmlElement("title")]
    public string Title
    {
      get { return _strTitle; }
      set { _strTitle = value; }
    }

    /// <summary>
    /// Web resource collections
    /// </summary>
    [XmlElement("collection")]
    public Collection[] Collections
    {
      get { return _oCollections; }
      set { _oCollections = value; }
    }

    /// <summary>
    /// Static method for providing importable XSD schema information to importers
    /// </summary>
    /// <param name="schemas">Schema Set</param>
    /// <returns>XmlQualified type name</returns>
    public static XmlQualifiedName _sf_GetSchema(XmlSchemaSet schemas)
    {
       Common.GetSchema(schemas);

       return new XmlQualifiedName("workspaceType", "http://www.w3.org/2005/Atom");
    }
  }
}
