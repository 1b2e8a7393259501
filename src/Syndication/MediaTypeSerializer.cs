/*
 * Chooses a serializer implementation for a media type, and keeps the media type a serializer
 * instance was made for. Text and XML have dedicated classes, and HTML and JSON share one. Every
 * other value falls through to a feed serializer that is told which type it is writing.
 */
using System;

namespace Sage.Common.Syndication
{
    /// <summary>
    /// Factory for getting the right serializer for the right Uri
    /// </summary>
    public abstract class MediaTypeSerializer : IMediaTypeSerializer
    {
        #region Members

        private MediaType _eMediaType;

        #endregion

        #region Constructors

        /// <summary>
        /// Without an argument, the serializer is set up for Atom.
        /// </summary>
        protected MediaTypeSerializer()
            : this(MediaType.Atom)
        {
        }

        protected MediaTypeSerializer(MediaType mediaType)
        {
            this._eMediaType = mediaType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the media type.
        /// </summary>
        /// <value>The type of the media.</value>
        public MediaType MediaType 
        {
            get
            {
                return this._eMediaType;
            }
            set
            {
                this._eMediaType = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Create an instance of the correct serializer based upon the media type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static IMediaTypeSerializer CreateInstance(MediaType type)
        {
            switch (type)
            {
                case MediaType.Text:
                    return new TextSerializer();
                case MediaType.Html:
                // JSON shares the HTML serializer rather than having its own class.
                case MediaType.JSON:
                    return new HtmlSerializer();
                case MediaType.Xml:
                    return new XmlSerializer();
                // Any other type, including Atom, goes to FeedSerializer with the requested type
                // passed on.
                default:
                    return new FeedSerializer(type);
            }
        }

        #endregion
    }
}
