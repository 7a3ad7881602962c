// The languages of the subtitles.
public enum LanguageEnum
{
    English
}
