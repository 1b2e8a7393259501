/*
 * A collection of a discovery workspace: its title and href.
 */
using System.Xml.Serialization;
using Sage.Common.Metadata;

namespace Sage.Common.Syndication.Discovery
{
  /// <summary>
  /// Represents a web resource collection of a workspace
  /// </summary>
  public class Collection
  {
    string _strTitle;
    string _strHref;

    /// <summary>
    /// Title of the collection
    /// </summary>
    [XmlElement("title")]
    [SMEStringProperty(Namespace = "http://www.w3.org/2005/Atom")]
    public string Title
    {
      get { return _strTitle; }
      set { _strTitle = value; }
    }

    /// <summary>
    /// Location of the collection
    /// </summary>
    [XmlAttribute("href")]
    public string Href
    {
      get { return _strHref; }
      set { _strHref = value; }
    }
  }
}
