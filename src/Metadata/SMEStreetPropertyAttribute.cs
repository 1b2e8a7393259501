/*
 * Describes a street text property for schema and serialization metadata. It defaults to a maximum
 * length of 64 and an average length of 32, and names its XSD type as the StreetType resource plus
 * "--type", with facets.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Properties = Sage.Common.Syndication.Properties;
using Sage.Common.Metadata.Model;
using Sage.Common.Syndication;

namespace Sage.Common.Metadata
{
	/// <summary>
	/// SMEStreetProperty metadata
	/// </summary>
	public class SMEStreetPropertyAttribute : SMEStringPropertyAttribute, ISMEStreetProperty
	{
		public const int DefaultMaxLength = 64;
		public const int DefaultAverageLength = 32;
		
		public SMEStreetPropertyAttribute(int maxLength, String label)
			: base(maxLength, label)
		{
		}

		public SMEStreetPropertyAttribute(int maxLength)
			: base(maxLength)
		{
		}

		/// <summary>
		/// A label with no length uses DefaultMaxLength, 64.
		/// </summary>
		public SMEStreetPropertyAttribute(String label)
			: this(DefaultMaxLength, label)
		{
		}

		public SMEStreetPropertyAttribute()
			: this(DefaultMaxLength)
		{
		}


		protected override int GetDefaultAverageLength()
		{
			return DefaultAverageLength;
		}

		protected override string GetSchemaXSDType(IDictionary<string, string> relatedTypes)
		{
            // The type name is the StreetType resource followed by "--type"; relatedTypes is not
            // read.
            return Properties.Resources.StreetType + "--type";
		}
		/// <summary>
		/// True, so the schema type for this property carries facets.
		/// </summary>
		protected override bool HasFacets
		{
			get
			{
				return true;
			}
		}
	}
}
