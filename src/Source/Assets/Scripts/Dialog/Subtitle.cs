/*
 * Serializable subtitle entry: a lookup code and its text in each language.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Subtitle
{
    public string subtitleCode;
    public List<Language> languages;

    [System.Serializable]
    public class Language
    {
        [TextArea]
        public string subtext;
        public LanguageEnum language;
    }
}
