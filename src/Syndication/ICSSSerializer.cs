namespace Sage.Common.Syndication
{
    public interface ICSSSerializer : ITextSerializer
    {
    }
}
