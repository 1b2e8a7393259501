namespace Sage.Common.Syndication
{
    public class HtmlSerializer : TextSerializer
    {
        public HtmlSerializer() : base(MediaType.Html) { }
    }
}
