/*
 * Maps each TextEncoding value to a shared .NET Encoding instance, using a dictionary that is
 * filled once in the static constructor before first use.
 */
using System.Collections.Generic;
using System.Text;

namespace Sage.Common.Syndication
{
    public static class TextEncoder
    {
        static TextEncoder()
        {
            _oEncoders[TextEncoding.Default] = Encoding.Default;
            _oEncoders[TextEncoding.Unicode] = Encoding.Unicode;
            _oEncoders[TextEncoding.UTF32] = Encoding.UTF32;
            _oEncoders[TextEncoding.UTF7] = Encoding.UTF7;
            _oEncoders[TextEncoding.UTF8] = Encoding.UTF8;
            _oEncoders[TextEncoding.ASCII] = Encoding.ASCII;
            _oEncoders[TextEncoding.BigEndianUnicode] = Encoding.BigEndianUnicode;
        }

        public static Encoding GetEncoder(TextEncoding encoding)
        {
            // A value with no entry from the static constructor makes the dictionary indexer throw
            // KeyNotFoundException.
            return _oEncoders[encoding];
        }

        private static Dictionary<TextEncoding, Encoding> _oEncoders = new Dictionary<TextEncoding,Encoding>();
    }
}
