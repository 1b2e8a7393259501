/*
 * The metadata interface of byte-array properties written as base64Binary.
 */
using Sage.Common.Metadata.Model;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// Marks metadata of a byte-array property written as XSD base64Binary.
    /// </summary>
    public interface ISMEBase64BinaryProperty : ISMEArrayProperty
    {
    }
}
