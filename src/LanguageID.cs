/// <summary>
/// The languages the strings can come in. The names match the language names of the options
/// (compared ignoring case) and the strings files in Resources/Localization/.
/// </summary>
public enum LanguageID
{
    English = 0,
    German
}
