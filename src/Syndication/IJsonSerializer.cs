namespace Sage.Common.Syndication
{
    public interface IJsonSerializer : ITextSerializer
    {
    }
}
