// Stand-in for the maker's Sage.Utilities.Globalization library: translates texts that generated code shows.
namespace Sage.Utilities.Globalization
{
    public interface ITranslationProvider
    {
        /// <summary>
        /// Returns the translation of <paramref name="text"/>, or null to keep it as it is.
        /// </summary>
        string TranslateString(string text);
    }
}
