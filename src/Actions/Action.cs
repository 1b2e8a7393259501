/*
 * Abstract base for processing steps read from XML as a tree. Load passes each attribute to
 * OnLoadAttribute and hands non-empty elements to ActionLoader to build child steps. Process runs
 * the begin hook, the action's own work, each child's full Process and then the end hook, all
 * against the same source and target, so children run depth-first between a parent's work and its
 * end. SetMetadata only forwards to OnSetMetadata, for subclasses that need property metadata
 * before Process.
 */
using System;
using System.Linq;
using System.Xml;
using Sage.Common.Metadata.Model;
using Sage.Common.Metadata;

namespace Sage.Common.Actions
{
  /// <summary>
  /// Represents an action that will be performed on a target object when combined with a source object.
  /// </summary>
  public abstract class Action
  {
    protected Action()
    {
      // Ids come from one static counter shared by all subclasses: the first action created gets
      // 1, the next 2, and so on.
      _iId = _iNextId = _iNextId + 1;
    }
    
    /// <summary>
    /// Gets a collection of child <see cref="Action"/>s. This value will be null if no children actions exist.
    /// </summary>
    public Actions Children { get { return _oChildren; } }
    
    /// <remarks>
    /// unique Id of the action
    /// </remarks>
    public int Id { get { return _iId; } }
    
    /// <summary>
    /// Loads info into the action, typically from an XML format.
    /// </summary>
    /// <remarks>
    /// All actions derived from this class should override this method and 
    /// call the implementation of this method to load child actions and 
    /// attributes into the action. If overridden, first call this 
    /// implementation of this method before calling any logic your action 
    /// requires.
    /// </remarks>
    public virtual void Load(XmlReader reader)
    {
      // Read before attributes are visited, since moving to them takes the reader off the element
      // node.
      bool isEmptyElement = reader.IsEmptyElement;
      
      OnLoadAttributes(reader);
      
      if (!isEmptyElement)
      {
        OnLoadChildren(reader);
      }
      else
      {
        // Empty elements get one shared static collection instead of null.
        _oChildren = _oEmptyChildren;
      }
    }

    /// <remarks>
    /// IM Profiler should get validation messages collected by <see cref="Action"/>s and 
    /// call this method to execute them.
    /// </remarks>
    public void Process(ISourceObjectActionBuilder source, IObjectActionBuilder target)
    {
      // Subclasses rely on this order: OnProcess runs before any child, OnEndProcess after all of
      // them.
      OnBeginProcess(source, target);
      OnProcess(source, target);
      OnProcessChildren(source, target);
      OnEndProcess(source, target);
    }
    
    /// <remarks>
    /// Validation <see cref="Action"/>s will typically need metadata for proper validation,
    /// so before calling <see cref="Process"/> IM Profiler should call this method to give 
    /// the action the metadata it needs.
    /// </remarks>
    public void SetMetadata(ISMERuntimeObjectProperty metaData)
    {
      OnSetMetadata(metaData);
    }
    
    /// <remarks>
    /// This method will iterate all attributes and call <see cref="OnLoadAttribute"/>.
    /// Override <see cref="OnLoadAttribute"/> to process attributes.
    /// </remarks>
    protected virtual void OnLoadAttributes(XmlReader reader)
    {
      if (reader.MoveToFirstAttribute())
      {
        do
        {
          // Attributes are passed by local name, so namespace prefixes are dropped.
          OnLoadAttribute(reader.LocalName, reader.Value);
        }
        while (reader.MoveToNextAttribute());
      }
    }

    protected virtual void OnLoadAttribute(string name, string value)
    {
    }
    
    /// <remarks>
    /// <see cref="ActionLoader.Load"/> will also pass the stream to child actions.
    /// </remarks>
    protected virtual void OnLoadChildren(XmlReader reader)
    {
      // Replaces any children from an earlier Load.
      _oChildren = ActionLoader.Load(reader);
    }
    
    protected virtual void OnBeginProcess(ISourceObjectActionBuilder source, IObjectActionBuilder target)
    {    
    }

    protected virtual void OnProcess(ISourceObjectActionBuilder source, IObjectActionBuilder target)
    {    
    }

    protected virtual void OnEndProcess(ISourceObjectActionBuilder source, IObjectActionBuilder target)
    {    
    }
    
    protected virtual void OnProcessChildren(ISourceObjectActionBuilder source, IObjectActionBuilder target)
    {
      // Still null when Load never ran, so an unloaded action runs only its own hooks.
      if (_oChildren != null)
      {
        foreach (Action child in _oChildren)
        {
          child.Process(source, target);
        }
      }
    }

    protected virtual void OnSetMetadata(ISMERuntimeObjectProperty metaData)
    {
    }

    /// <summary>
    /// Created once with a null argument and reused for every empty element.
    /// </summary>
    private static Actions _oEmptyChildren = new Actions(null);
    private static int _iNextId;
    private Actions _oChildren;
    private int _iId;
  }
}
