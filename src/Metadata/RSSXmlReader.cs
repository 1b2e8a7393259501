/*
 * Defines a reader type whose only member is an empty public constructor, so all of its behaviour
 * comes from ObjectXmlReader.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Xml.Serialization;

namespace Sage.Common.Metadata
{
    /// <summary>
    /// The empty constructor implicitly calls ObjectXmlReader's parameterless constructor, so that
    /// base constructor must exist and be accessible.
    /// </summary>
    public class RSSXmlReader : ObjectXmlReader
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RSSXmlReader"/> class.
        /// </summary>
        public RSSXmlReader()
        {
        }

        #endregion
    }
}
