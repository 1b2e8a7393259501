/*
 * Base for array-valued properties with one maximum length, read from an XSD maxLength or length
 * facet or from a length or maxLength attribute in the SME namespace, and written back as an xs
 * maxLength facet. Subclasses check values against MaximumLength; zero means no limit and no facet.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace Sage.Common.Metadata
{
  /// <summary>
  /// Represents an array value.
  /// </summary>
  public abstract class SMEArrayPropertyAttribute : SMEPropertyAttribute, Model.ISMEArrayProperty
  {
    protected SMEArrayPropertyAttribute()
      : this(string.Empty)
    {
    }

    protected SMEArrayPropertyAttribute(string label)
      : base(label)
    {
    }
    
    public int MaximumLength
    {
      get { return _iMaxLength; }
      set { _iMaxLength = value; }
    }

    protected override void OnLoadFacet(XmlSchemaFacet facet)
    {
      base.OnLoadFacet(facet);

      XmlSchemaMaxLengthFacet oMaxLengthFacet = facet as XmlSchemaMaxLengthFacet;

      if (oMaxLengthFacet != null)
      {
        // int.TryParse writes 0 on failure, so an unparsable facet value clears any earlier limit.
        int.TryParse(oMaxLengthFacet.Value, out _iMaxLength);
      }
      else
      {
        XmlSchemaLengthFacet oLengthFacet = facet as XmlSchemaLengthFacet;

        if (oLengthFacet != null)
          int.TryParse(oLengthFacet.Value, out _iMaxLength);
      }
    }

    protected override void OnLoadUnhandledAttribute(XmlAttribute attribute)
    {
      base.OnLoadUnhandledAttribute(attribute);

      if (attribute.NamespaceURI == SMENamespace)
      {
        switch (attribute.LocalName)
        {
          // Both attribute names set the same limit; whichever is read last wins.
          case "length":
          case "maxLength" :
            int.TryParse(attribute.Value, out _iMaxLength);
            break;
        }
      }
    }

    protected override bool HasFacets
    {
      get
      {
        return base.HasFacets || (MaximumLength > 0);
      }
    }

    protected override void OnGetSchemaFacets(StringBuilder builder)
    {
      base.OnGetSchemaFacets(builder);

      // The limit is an upper bound, as the subclasses check it, so it is emitted as a maxLength facet.
      if (MaximumLength > 0)
      {
        builder.AppendFormat("<{0} {1}=\"{2}\"/>", 
          TypeInfoHelper.FormatXS("maxLength"),
          "value",
          MaximumLength.ToString());
      }
    }

    protected override int GetDefaultAverageLength()
    {
      // Half the maximum, capped at 128: a limit of 100 gives 50, 300 gives 128, and 0 gives 0.
      return Math.Min(128, this.MaximumLength / 2);
    }

    private int _iMaxLength;
  }
}
