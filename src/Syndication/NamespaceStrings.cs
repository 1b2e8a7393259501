/*
 * The namespace URIs of the Atom envelope and its SData extensions.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// Namespace URIs used by feeds and entries.
    /// </summary>
    public static class NamespaceStrings
    {
        public const string AtomNamespace = "http://www.w3.org/2005/Atom";
        public const string SDataNamespace = "http://schemas.sage.com/sdata/2008/1";
        public const string SDataHttpNamespace = "http://schemas.sage.com/sdata/http/2008/1";
        public const string SDataSyncNamespace = "http://schemas.sage.com/sdata/sync/2008/1";
        public const string SDataDigestNamespace = SDataSyncNamespace;
        public const string OpenSearchNamespace = "http://a9.com/-/spec/opensearch/1.1/";
        public const string SimpleListNamespace = "http://www.microsoft.com/schemas/rss/core/2005";
    }
}
