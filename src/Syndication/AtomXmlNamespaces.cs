/*
 * Namespaces of the attributes used inside Atom elements.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// Namespaces of attributes used inside Atom elements.
    /// </summary>
    public static class AtomXmlNamespaces
    {
        /// <summary>The XLink namespace.</summary>
        public const string XLink = "http://www.w3.org/1999/xlink";
    }
}
