// Stand-in for the maker's utility library (Sage.Common): a date-time in the W3C profile of ISO 8601.
using System;
using System.Xml;

namespace Sage.Common
{
    public struct W3CDateTime
    {
        private readonly DateTime _oDateTime;

        public W3CDateTime(DateTime dateTime)
        {
            _oDateTime = dateTime;
        }

        public DateTime DateTime
        {
            get { return _oDateTime; }
        }

        /// <summary>
        /// Parses a date (yyyy-MM-dd) or a date-time with an optional fraction and offset; a time with an
        /// offset comes back as local time, one marked Z as UTC.
        /// </summary>
        public static W3CDateTime Parse(string s)
        {
            return new W3CDateTime(XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.RoundtripKind));
        }
    }
}
