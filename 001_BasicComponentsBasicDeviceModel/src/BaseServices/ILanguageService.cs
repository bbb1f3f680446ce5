namespace BasicComponents.BaseServices
{
    /// <summary>
    /// Turns the keys of a language resource into texts of the current language.
    /// </summary>
    public interface ILanguageService
    {
        /// <summary>
        /// Returns the text stored under <paramref name="key"/>.
        /// </summary>
        string GetText(string key);
    }
}
