/*
 * Postcode metadata attribute that keeps the string attribute's length and label handling, sets
 * Pattern to DefaultPattern, and supplies its own average length and schema type name. Every
 * constructor chains to the two-argument one, so the pattern is always set; omitted arguments
 * become a maximum length of 9 and a null label.
 */
using System.Collections.Generic;
using System.Xml.Schema;
using Sage.Common.Syndication;
using Sage.Common.Metadata.Model;
using Sage.Utilities;

namespace Sage.Common.Metadata
{
  public class SMEPostCodePropertyAttribute : SMEStringPropertyAttribute, ISMEPostCodeProperty
  {
    public const int DefaultMaxLength = 9;
    // DefaultPattern matches 6 to 8 characters.
    public const int DefaultAverageLength = 7;
    /// <summary>
    /// Needs exactly one space between the outward and inward parts, so "A1 1AA" matches and
    /// "A11AA" does not.
    /// </summary>
    public const string DefaultPattern = "(GIR 0AA|[A-PR-UWYZ]([0-9]{1,2}|([A-HK-Y][0-9]|[A-HK-Y][0-9]([0-9]|[ABEHMNPRV-Y]))|[0-9][A-HJKS-UW]) [0-9][ABD-HJLNP-UW-Z]{2})";

    public SMEPostCodePropertyAttribute(int maxLength, string label)
      : base(maxLength, label)
    {
      this.Pattern = DefaultPattern;
    }

    public SMEPostCodePropertyAttribute(int maxLength)
      : this(maxLength, null)
    {
    }

    public SMEPostCodePropertyAttribute(string label)
      : this(DefaultMaxLength, label)
    {
    }

    public SMEPostCodePropertyAttribute()
      : this(DefaultMaxLength)
    {
    }

    protected override int GetDefaultAverageLength()
    {
      return DefaultAverageLength;
    }

    protected override string GetSchemaXSDType(IDictionary<string, string> relatedTypes)
    {
      return Sage.Common.Syndication.Properties.Resources.PostCodeType + "--type";
    }

    protected override bool HasFacets
    {
      get
      {
        return true;
      }
    }
  }
}
