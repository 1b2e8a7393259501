/*
 * Resolves a slash-separated property path against a type by reflection, recording for each step
 * the PropertyInfo, the bare name and any numeric index. It also declares the interfaces for
 * builders that emit IL to read values from a source object, format them and set them on a target.
 * A PropertyDetails is built once per path and then read through its arrays and Last* accessors.
 * The builder interfaces share the IILGenerator passed to Initialise and exposed as IL.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using Sage.Utilities.DynamicCode;
using Sage.Utilities.Globalization;

namespace Sage.Common.Actions
{
  public class PropertyDetails
  {
    public const string PropertySeparator = "/";
    public const string IndexOperatorBegin = "(";
    public const string IndexOperatorEnd = ")";

    private string _strObjectName;
    private PropertyInfo[] _oInfoPath;
    private string[] _oNamePath;
    private int[] _oArgumentPath;

    /// <summary>
    /// Walks the path one segment at a time, looking each name up on the type returned by the
    /// previous property. For "Lines(2)/Product/Code" this gives NamePath [Lines, Product, Code],
    /// ArgumentPath [2, Int32.MaxValue, Int32.MaxValue] and ObjectName "Lines/Product". The index
    /// does not change the type: Product is looked up on the declared type of Lines itself, not on
    /// an element type.
    /// </summary>
    public PropertyDetails(Type type, string name)
    {
      var info = new List<PropertyInfo>();
      var names = new List<string>();
      var args = new List<int>();

      Type last = type;
      _strObjectName = String.Empty;
      string[] parts = GetParts(name);
      int count = parts.Length;
      for (int i = 0; i < count; ++i)
      {
        string part = parts[i];
        string propertyName;
        args.Add(PropertyDetails.GetArgument(part, out propertyName));
        names.Add(propertyName);

        // ObjectName gathers every segment but the last, so a single-segment path leaves it empty.
        if ( i != (count - 1) ) // Is not last?
        {
          if ( i > 0 )
          {
            _strObjectName += "/";
          }
          _strObjectName += propertyName;
        }

        PropertyInfo p = GetProperty(last, propertyName);
        // An unknown segment throws ArgumentException naming the segment and the type it was
        // sought on. This includes the empty name produced by an empty path or a doubled slash.
        if ( p == null )
        {
          throw new ArgumentException(String.Format(Sage.Common.Syndication.Properties.Resources.ErrorPropertyNotFound, names[names.Count-1], last.FullName));
        }

        info.Add(p);

        last = p.PropertyType;
      }

      _oArgumentPath = args.ToArray();
      _oInfoPath = info.ToArray();
      _oNamePath = names.ToArray();
    }

    public static string[] GetParts(string name)
    {
      return name.Split(PropertySeparator[0]);
    }

    /// <summary>
    /// Returns Int32.MaxValue when there is no "(", meaning no index; for "Lines(2)" it returns 2
    /// and sets propertyName to "Lines". Without a ")" end_i is -1 and Substring throws, a
    /// non-numeric index makes Int32.Parse throw FormatException, and text after ")" is dropped.
    /// </summary>
    public static int GetArgument(string name, out string propertyName)
    {
      int start_i = name.IndexOf(IndexOperatorBegin);
      if ( start_i == -1 )
      {
        propertyName = name;
        return Int32.MaxValue;
      }
      int end_i = name.IndexOf(IndexOperatorEnd, start_i);

      int idx = Int32.Parse(name.Substring(start_i+1, end_i - start_i - 1));
      propertyName = name.Substring(0, start_i);
      return idx;
    }

    public string ObjectName
    {
      get{ return _strObjectName; }
    }

    public PropertyInfo[] InfoPath
    {
      get{ return _oInfoPath; }
    }

    public string[] NamePath
    {
      get{ return _oNamePath; }
    }

    public int[] ArgumentPath
    {
      get{ return _oArgumentPath; }
    }

    public string LastName
    {
      get{ return _oNamePath[_oNamePath.Length-1]; }
    }

    public int LastArgument
    {
      get{ return _oArgumentPath[_oArgumentPath.Length-1]; }
    }

    public MethodInfo LastGetMethod
    {
      get{ return _oInfoPath[_oInfoPath.Length-1].GetGetMethod(); }
    }

    public MethodInfo LastSetMethod
    {
      get{ return _oInfoPath[_oInfoPath.Length-1].GetSetMethod(); }
    }

    public PropertyInfo LastInfo
    {
      get{ return _oInfoPath[_oInfoPath.Length-1]; }
    }

    /// <summary>
    /// Search for a property looking in base classes as well.
    /// </summary>
    private PropertyInfo GetProperty(Type type, string name)
    {
      // Using DeclaredOnly at each level returns the declaration nearest the derived type. It also
      // avoids the AmbiguousMatchException that Type.GetProperty can throw when a derived class
      // hides a base property with new. Interfaces have no BaseType, so properties inherited from
      // other interfaces are not found.
      PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
      if ( property == null )
      {
        for ( Type b = type.BaseType; b != null; b = b.BaseType )
        {
          property = b.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
          if ( property != null )
          {
            break;
          }
        }
      }

      return property;
    }
  }

  public interface IActionBuilder
  {
    IILGenerator IL{ get; }

    void Initialise(IILGenerator il);
    void Finalise();

    LocalBuilder GetTempLocal(string name, Type type);
  }

  public interface IActionBuilderEnvironment
  {
    object this[string name]{ get; set; }
    bool Contains(string name);
  }

  public interface IActionProcessor
  {
    void Process(object source, object target, object context);
  }

  public interface IObjectActionBuilder : IActionBuilder
  {
    void Initialise(IILGenerator il, Type type);
    LocalBuilder CheckIfNull(string property);
    void PushInstance();
  }

  public interface ISourceObjectActionBuilder : IObjectActionBuilder, IActionBuilder
  {
    Type PushValue(string property);
    Type CallMethod(string name, string[] args, bool[] argIsProperty);
  }

  public interface ITargetExpressionBuilder : IActionBuilder
  {
    Type PushEnvironmentVariable(string name);

    void FormatValue(Type type, string name);

    ITranslationProvider TranslationProvider { get; set; }
  }

  public interface ITargetObjectActionBuilder : IObjectActionBuilder, IActionBuilder
  {
    void SetValue(Action action, Type type, string property);
  }
}
