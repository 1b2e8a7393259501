namespace Sage.Common.Syndication
{
    public interface IXSLTSerializer : ITextSerializer
    {
    }
}
