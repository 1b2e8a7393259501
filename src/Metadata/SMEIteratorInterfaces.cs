/*
 * Contracts for turning objects into XML and back under metadata control. IObjectXmlWriter offers
 * eight Serialize overloads built from three independent choices: write into the current element
 * or open a new element with explicit namespace, prefix and name; pass ISerializationSettings or
 * not; pass an InclusionNode tree or not. WriteNamespaces is a separate call for the namespace
 * declarations. IObjectXmlReader mirrors this with four Deserialize overloads that start at the
 * object's node, optionally move to a named element, optionally take settings, and return the
 * object read. ConditionType's values 0, 1 and 2 are alternatives, not bit flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using Sage.Common.Syndication;
using Sage.Utilities;

namespace Sage.Common.Metadata
{
  /// <summary>
  /// XML writer of an object using metadata.
  /// </summary>
  public interface IObjectXmlWriter
  {
    /// <summary>
    /// Serialize a class instance to the current element on the writer.
    /// </summary>
    /// <param name="writer">The XmlWriter opened on the destination</param>
    /// <param name="component">The the class instance to serialize.</param>
    void Serialize(XmlWriter writer, object component);

    /// <summary>
    /// Serialize a class instance to the current element on the writer.
    /// </summary>
    /// <param name="writer">The XmlWriter opened on the destination</param>
    /// <param name="component">The the class instance to serialize.</param>
    /// <param name="inclusionTree">Optional inclusion tree.</param>
    void Serialize(XmlWriter writer, object component, InclusionNode inclusionTree);

    /// <summary>
    /// Serialize a class instance as a new element node.
    /// </summary>
    /// <param name="writer">The XmlWriter opened on the destination</param>
    /// <param name="component">The the class instance to serialize.</param>
    /// <param name="xmlns">The namespace for the new element node as a URI - bypasses the Namespaces library.</param>
    /// <param name="prefix">The prefix for the new element node - bypasses the Namespaces library.</param>
    /// <param name="name">The name for the new Element node.</param>
    void Serialize(XmlWriter writer, object component, string xmlns, string prefix, string name);

    /// <summary>
    /// Serialize a class instance as a new element node.
    /// </summary>
    /// <param name="writer">The XmlWriter opened on the destination</param>
    /// <param name="component">The the class instance to serialize.</param>
    /// <param name="xmlns">The namespace for the new element node as a URI - bypasses the Namespaces library.</param>
    /// <param name="prefix">The prefix for the new element node - bypasses the Namespaces library.</param>
    /// <param name="name">The name for the new Element node.</param>
    /// <param name="inclusionTree">Optional inclusion tree.</param>
    void Serialize(XmlWriter writer, object component, string xmlns, string prefix, string name, InclusionNode inclusionTree);

    /// <summary>
    /// Serialize a class instance to the current element on the writer.
    /// </summary>
    /// <param name="writer">The XmlWriter opened on the destination</param>
    /// <param name="component">The the class instance to serialize.</param>
    /// <param name="settings">SerializationSettings.</param>
    void Serialize(XmlWriter writer, object component, ISerializationSettings settings);

    /// <summary>
    /// Serialize a class instance to the current element on the writer.
    /// </summary>
    /// <param name="writer">The XmlWriter opened on the destination</param>
    /// <param name="component">The the class instance to serialize.</param>
    /// <param name="settings">SerializationSettings.</param>
    /// <param name="inclusionTree">Optional inclusion tree.</param>
    void Serialize(XmlWriter writer, object component, ISerializationSettings settings, InclusionNode inclusionTree);

    /// <summary>
    /// Serialize a class instance as a new element node.
    /// </summary>
    /// <param name="writer">The XmlWriter opened on the destination</param>
    /// <param name="component">The the class instance to serialize.</param>
    /// <param name="xmlns">The namespace for the new element node as a URI - bypasses the Namespaces library.</param>
    /// <param name="prefix">The prefix for the new element node - bypasses the Namespaces library.</param>
    /// <param name="name">The name for the new Element node.</param>
    /// <param name="settings">SerializationSettings.</param>
    void Serialize(XmlWriter writer, object component, string xmlns, string prefix, string name, ISerializationSettings settings);

    /// <summary>
    /// Serialize a class instance as a new element node.
    /// </summary>
    /// <param name="writer">The XmlWriter opened on the destination</param>
    /// <param name="component">The the class instance to serialize.</param>
    /// <param name="xmlns">The namespace for the new element node as a URI - bypasses the Namespaces library.</param>
    /// <param name="prefix">The prefix for the new element node - bypasses the Namespaces library.</param>
    /// <param name="name">The name for the new Element node.</param>
    /// <param name="settings">SerializationSettings.</param>
    /// <param name="inclusionTree">Optional inclusion tree.</param>
    void Serialize(XmlWriter writer, object component, string xmlns, string prefix, string name, ISerializationSettings settings, InclusionNode inclusionTree);

    /// <summary>
    /// Serialise all relevant namespaces.
    /// </summary>
    /// <param name="writer">The XmlWriter opened on the destination.</param>
    void WriteNamespaces(XmlWriter writer);
  }

  /// <summary>
  /// Reader protocol for reading classes using the metadata.
  /// </summary>
  public interface IObjectXmlReader
  {
    /// <summary>
    /// Read an object from the XmlReader.
    /// </summary>
    /// <param name="reader">The reader at the top of the object node.</param>
    /// <param name="component">The object that was replaced.</param>
    object Deserialize(XmlReader reader, object component);

    /// <summary>
    /// Read an object from the XmlReader.
    /// </summary>
    /// <param name="reader">The reader at the top of the object node.</param>
    /// <param name="component">The object that was replaced.</param>
    /// <param name="name">The element name to move to.</param>
    object Deserialize(XmlReader reader, object component, string name);

    /// <summary>
    /// Read an object from the XmlReader.
    /// </summary>
    /// <param name="reader">The reader at the top of the object node.</param>
    /// <param name="component">The object that was replaced.</param>
    /// <param name="settings">SerializationSettings.</param>
    object Deserialize(XmlReader reader, object component, ISerializationSettings settings);

    /// <summary>
    /// Read an object from the XmlReader.
    /// </summary>
    /// <param name="reader">The reader at the top of the object node.</param>
    /// <param name="component">The object that was replaced.</param>
    /// <param name="name">The element name to move to.</param>
    /// <param name="settings">SerializationSettings.</param>
    object Deserialize(XmlReader reader, object component, string name, ISerializationSettings settings);
  }

  /// <summary>
  /// Permits containment of IList structures referenced internally e.g. in inherited entities.
  /// </summary>
  public interface IContainedList
  {
    /// <summary>
    /// List contained.
    /// </summary>
    IList List{ get; }
  }

  /// <summary>
  /// Lets a caller ask an object, by property name, whether that property has changed. Only names
  /// are passed, so the implementer decides how names map to members and what an unknown name
  /// returns. Nothing here clears the modified state; that is left to the implementing type.
  /// </summary>
  public interface IPropertyContainer
  {
    /// <summary>
    /// The name is a plain string, so a renamed property silently stops matching callers that still
    /// pass the old name, and the compiler cannot catch the mismatch.
    /// </summary>
    bool IsModified(string name);
  }

  /// <summary>
  /// Simplification interface to permit validation of current propert type loaded in from XML metadata.
  /// </summary>
  public interface ITypeValidator
  {
    /// <summary>
    /// Validate returns nothing, so an implementation can only reject an instance by throwing or
    /// recording state; callers cannot branch on a result. metaData is the runtime object
    /// description from the Model namespace. It gives the validator the object's Properties array
    /// and name indexer to check the instance against.
    /// </summary>
    void Validate(object instance, Model.ISMERuntimeObjectProperty metaData);
  }

  /// <summary>
  /// Defines the conditions to use for writing property payloads during a serialization of an object.
  /// </summary>
  public enum ConditionType
  {
    /// <summary>
    /// Will always serialize.
    /// </summary>
    Always = 0x000,

    /// <summary>
    /// Will serialise if the object's level is nested.
    /// </summary>
    NestedOnly = 0x001,

    /// <summary>
    /// Will serialize if the object has a payload or if it is nested.
    /// </summary>
    Payload = 0x002,
  }
}
