/*
 * An object whose property values are reached by name at run time rather than through compiled
 * members; DynamicPropertyHolder reads and writes them.
 */
namespace Sage.Common.Metadata
{
    public interface IDynamicObject
    {
        object this[string propertyName] { get; set; }
    }
}
