namespace Sage.Common.Syndication
{
    /// <summary>
    /// Namespaces of attributes used inside Atom elements.
    /// </summary>
    public static class AtomXmlNamespaces
    {
        public const string XLink = "http://www.w3.org/1999/xlink";
    }
}
