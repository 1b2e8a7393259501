// Stand-in for the maker's utility library (Sage.Common): culture-invariant conversion of XML text to CLR values.
using System;
using System.Globalization;

namespace Sage.Common
{
    public static class ConvertEx
    {
        /// <summary>
        /// Converts text written by the XML writers to <paramref name="type"/> (numbers, bool as true/false/1/0,
        /// W3C date-times, Guid, TimeSpan, char, Uri, enums and their nullable forms).
        /// </summary>
        public static object ChangeType(string value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(bool))
                return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(DateTime))
                return W3CDateTime.Parse(value).DateTime;
            if (type == typeof(Guid))
                return Guid.Parse(value);
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(value, CultureInfo.InvariantCulture);
            if (type == typeof(char))
                return value[0];
            if (type == typeof(Uri))
                return new Uri(value, UriKind.RelativeOrAbsolute);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
