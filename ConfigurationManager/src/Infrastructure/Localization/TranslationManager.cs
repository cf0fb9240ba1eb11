using CommonLib;

namespace ConfigurationManager.Infrastructure.Localization
{
    /// <summary>
    /// Texts of the tool's language, looked up by their IDS_ key in CommonLib's language table.
    /// </summary>
    public class TranslationManager
    {
        public static TranslationManager Instance { get; } = new TranslationManager();

        public object Translate(string key)
        {
            return Language.GetInstance().GetText(key);
        }
    }
}
