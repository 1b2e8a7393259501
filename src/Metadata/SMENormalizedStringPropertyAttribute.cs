/*
 * Attribute for normalised string properties; its four constructors only forward an optional
 * maximum length and label to SMEStringPropertyAttribute, and the class adds the
 * ISMENormalizedStringProperty interface.
 */
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    public class SMENormalizedStringPropertyAttribute : SMEStringPropertyAttribute, global::Sage.Common.Metadata.Model.ISMENormalizedStringProperty
    {
        public SMENormalizedStringPropertyAttribute(int maxLength, string label) : base(maxLength, label) { }
        public SMENormalizedStringPropertyAttribute(int maxLength) : base(maxLength) { }
        public SMENormalizedStringPropertyAttribute(string label) : base(label) { }
        public SMENormalizedStringPropertyAttribute() { }
        
    }
}
