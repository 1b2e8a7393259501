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
        /// <summary>The Atom namespace.</summary>
        public const string AtomNamespace = "http://www.w3.org/2005/Atom";
        /// <summary>The SData namespace.</summary>
        public const string SDataNamespace = "http://schemas.sage.com/sdata/2008/1";
        /// <summary>The SData http namespace.</summary>
        public const string SDataHttpNamespace = "http://schemas.sage.com/sdata/http/2008/1";
        /// <summary>The SData synchronisation namespace.</summary>
        public const string SDataSyncNamespace = "http://schemas.sage.com/sdata/sync/2008/1";
        /// <summary>The namespace of digests, the synchronisation one.</summary>
        public const string SDataDigestNamespace = SDataSyncNamespace;
        /// <summary>The OpenSearch namespace.</summary>
        public const string OpenSearchNamespace = "http://a9.com/-/spec/opensearch/1.1/";
        /// <summary>The simple list extensions namespace.</summary>
        public const string SimpleListNamespace = "http://www.microsoft.com/schemas/rss/core/2005";
    }
}
