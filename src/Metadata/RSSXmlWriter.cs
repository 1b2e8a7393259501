/*
 * Sets up an object-to-XML writer for the RSS format, with constant element names for the rss
 * root, channel and items. It names RuntimeRSSXmlWriter as the runtime writer and caches that
 * type's WriteListInfo method once by reflection. Assigning Namespaces stores the manager and then
 * calls AddNamespace.
 */
namespace Sage.Common.Metadata
{
    using System;
    using System.Reflection;
    using System.Xml;
    using System.Xml.XPath;

    public class RSSXmlWriter : ObjectXmlWriter
    {
        internal const String Root = "rss"; // root element to rss.
        internal const String Version = "version"; //rss version.
        internal const String Channel = "channel";  // channel element name.
        internal const String Title = "title"; // title element name.
        internal const String Description = "description"; // description element name.
        internal const String Docs = "docs"; // docs element name.
        internal const String Item = "item"; // item element name.
        internal const String Link = "link"; // link element name.
        internal const String LastBuildDate = "lastBuildDate"; // last build date element name.
        internal const String Author = "author"; // author element name.
        internal const String PubDate = "pubDate"; // publish date element name.

        private static MethodInfo _oWriteListInfo;

        /// <summary>
        /// Runs once before the type is first used; GetMethod returns null if RuntimeRSSXmlWriter
        /// has no public WriteListInfo method.
        /// </summary>
        static RSSXmlWriter()
        {
            Type oType = typeof(RuntimeRSSXmlWriter);
            _oWriteListInfo = oType.GetMethod("WriteListInfo");            
        }

        public RSSXmlWriter()
        {}

        public override XmlNamespaceManager Namespaces
        {
            get { return base.Namespaces; }
            set {
                // Stored first, so AddNamespace reads the newly assigned manager, not the previous
                // one.
                base.Namespaces = value;
                AddNamespace();
            }
        }
    
        protected override Type BaseRuntimeWriter
        {
            get { return typeof(RuntimeRSSXmlWriter); }
        }

        private void AddNamespace()
        {
            XmlNamespaceManager oManager = Namespaces;
        }
    }
}
