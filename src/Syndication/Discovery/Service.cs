/*
 * Describes an AtomPub service document as a list of workspaces, which XmlSerializer writes as
 * repeated workspace elements. Because of the XmlSchemaProvider attribute, schema export calls
 * _sf_GetSchema. That method first loads the shared schemas through Common.GetSchema and then
 * names the service type in the Atom namespace.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

using Sage.Common.Syndication.Discovery;

namespace Sage.Common.Syndication.Discovery
{
   #region Service

   /// <summary>
   /// Represents metadata description of an AtomPub service document.
   /// </summary>
   [XmlRoot("service", Namespace = "http://www.w3.org/2005/Atom")]
   [XmlSchemaProvider("_sf_GetSchema")]
   public class Service
   {
      /// <summary>
      /// The Atom publishing protocol XML namespace prefix.
      /// </summary>
      internal const string AppPrefix = "";

      /// <summary>
      /// The Atom publishing protocol XML namespace.
      /// </summary>
      internal const string AppNamespace = "http://www.w3.org/2007/app";

      /// <summary>
      /// Stays null until set through the constructor or the Workspaces property. The array is held
      /// as passed, so later changes the caller makes to its elements show through.
      /// </summary>
      private Workspace[] _oWorkspaces;

      /// <summary>
      /// Initializes a new instance of <see cref="Service" />.
      /// </summary>
      /// <param name="workspaces">The available workspace for service.</param>
      public Service(Workspace[] workspaces)
      {
         _oWorkspaces = workspaces;
      }

      /// <summary>
      /// Initializes a new instance of <see cref="Service" />.
      /// </summary>
      public Service() { }

      /// <summary>
      /// Gets or sets a set of available <see cref="Workspace" /> for this service instance.
      /// </summary>
      [XmlElement("workspace")]
      public Workspace[] Workspaces
      {
         get { return _oWorkspaces; }
         set { _oWorkspaces = value; }
      }

      /// <summary>
      /// Gets the metadata schema.
      /// </summary>
      /// <param name="schemas">The schema.</param>
      /// <returns>The schema.</returns>
      public static XmlQualifiedName _sf_GetSchema(XmlSchemaSet schemas)
      {
         // Must run first so the returned type name resolves in the schema set that the serializer
         // passed in.
         Common.GetSchema(schemas);
         return new XmlQualifiedName("service", "http://www.w3.org/2005/Atom");
      }
   }
   #endregion
}
