/*
 * Marks a property as object-valued; it reports zero as its default average length and accepts any
 * value in validation.
 */
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
	public class SMEObjectPropertyAttribute : SMEPropertyAttribute, ISMEObjectProperty
	{
      public SMEObjectPropertyAttribute()
      {
      }

      public SMEObjectPropertyAttribute(string label)
         : base(label)
      {
      }

      protected override int GetDefaultAverageLength()
      {
         return 0;
      }

      protected override void OnValidate(object value)
      {
      }
	}
}
