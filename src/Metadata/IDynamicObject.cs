/*
 * An object whose property values are reached by name at run time rather than through compiled
 * members; DynamicPropertyHolder reads and writes them.
 */
namespace Sage.Common.Metadata
{
    /// <summary>
    /// An object whose property values are read and written by name.
    /// </summary>
    public interface IDynamicObject
    {
        /// <summary>
        /// Gets or sets the value of the named property.
        /// </summary>
        object this[string propertyName] { get; set; }
    }
}
