/*
 * Content whose media type is always HTML; the text passed to the constructor is kept by the base
 * Contents class.
 */
namespace Sage.Common.Syndication
{
    /// <summary>
    /// Contains HTML serializable content.
    /// </summary>
    public class HTMLContents : Contents
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the HTMLContents class.
        /// </summary>
        public HTMLContents()
        {
        }

        /// <summary>
        /// Initializes a new instance of the HTMLContents class.
        /// </summary>
        /// <param name="text"></param>
        public HTMLContents(string text) : base(text)
        {
        }
        #endregion // Constructors

        #region Public Members

        /// <summary>
        /// Overridden to always return the correct media type.
        /// </summary>
        public override MediaType MediaType 
        {
            // Always MediaType.Html, whatever text the content holds.
            get { return MediaType.Html; }
        }
        #endregion // Public Members
    }
}
