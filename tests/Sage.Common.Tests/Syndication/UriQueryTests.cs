/*
 * Tests UriQueryParser on query strings. Names are looked up case-insensitively and values are
 * percent-decoded. Arguments named as complex may hold quoted separators. Other separators can be
 * used, and a dictionary passed in gets new entries added and later names overwritten.
 */
using System.Collections.Generic;
using Sage.Common.Syndication;
using Xunit;

namespace Sage.Common.Tests.Syndication
{
    public class UriQueryTests
    {
        [Fact]
        public void PlainValuesAreDecodedUnderCaseInsensitiveNames()
        {
            // Traced: the leading "&" adds nothing, "c" with no "=" maps to "", "=skipped" has an
            // empty name and is dropped, and "d=e=f" keeps only "e", so 4 entries remain.
            Dictionary<string, string> args = UriQueryParser.Parse("&a=1&B=x%20y&c&=skipped&d=e=f");

            Assert.Equal(4, args.Count);
            Assert.Equal("1", args["A"]);
            Assert.Equal("x y", args["b"]);
            Assert.Equal("", args["c"]);
            Assert.Equal("e", args["d"]);
            Assert.Empty(UriQueryParser.Parse(""));
        }

        [Fact]
        public void ComplexArgumentsKeepQuotedSeparators()
        {
            Dictionary<string, string> args = UriQueryParser.Parse(
                "line=1&file=\"a&b=\\\"c\\\"\"&start=2&end=\"open", new string[] { "file", "end" });

            Assert.Equal("1", args["line"]);
            Assert.Equal("a&b=\"c\"", args["file"]);
            Assert.Equal("2", args["start"]);
            Assert.Equal("open", args["end"]);

            // "profile" ends in "file" but is not a complex name, so it parses as usual.
            args = UriQueryParser.Parse("profile=x&file=y", new string[] { "file" });
            Assert.Equal(new[] { "x", "y" }, new[] { args["profile"], args["file"] });
            Assert.Equal(2, args.Count);
        }

        [Fact]
        public void OtherSeparatorsAndFillersAddToTheDictionary()
        {
            Dictionary<string, string> args = UriQueryParser.Parse("a=1;b=2", ";");
            // The complex name c is unquoted here, so its value stops at ";" and "y" becomes a
            // name with an empty value.
            UriQueryParser.Parse(args, "c=x;y", new string[] { "c" }, ";");
            UriQueryParser.Parse(args, "a=3", "&");
            // The later "a=3" overwrites a's earlier value, and a null query adds nothing.
            UriQueryParser.Parse(args, null);

            Assert.Equal(new[] { "3", "2", "x" }, new[] { args["a"], args["b"], args["c"] });
            Assert.Equal("", args["y"]);
        }
    }
}
