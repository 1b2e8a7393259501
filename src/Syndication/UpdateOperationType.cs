/*
 * The operations an entry stands for in an update.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// The operation an entry stands for in an update.
    /// </summary>
    public enum UpdateOperationType
    {
        Insert,
        Update,
        Delete
    }
}
