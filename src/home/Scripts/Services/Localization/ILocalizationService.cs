using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Base for localization services. It owns the language-changed event and builds string table file
/// names from language codes.
/// </summary>
public abstract class ILocalizationService : ILoaded<byte[]>
{
    /// <summary>
    /// Starts with an empty handler, so raising it needs no null check.
    /// </summary>
    public event Action OnUILanguageChanged = () => { };
    /// <summary>
    /// {0} takes a language code, e.g. code FR gives "XMLData/StringTable.FR.xml". An unknown id
    /// gives "??" in its place.
    /// </summary>
    protected string stringTableFilePattern_ = "XMLData/StringTable.{0}.xml";

    public string GetStringTableFilename(int languageId)
    {
        return string.Format(stringTableFilePattern_, GetLanguageCode(languageId));
    }

    public string GetStringTableFilename()
    {
        // Uses the current UI language code, which is "??" until game languages are loaded.
        return string.Format(stringTableFilePattern_, GetCurrentUILanguageCode());
    }

    /// <summary>
    /// An exception thrown by a subscriber propagates to whoever called Load.
    /// </summary>
    protected void RaiseOnUILanguageChanged()
    {
        OnUILanguageChanged();
    }

    /// <summary>
    /// Loads StringTable XML Data
    /// </summary>
    /// <param name="data"></param>
    public abstract void Load(byte[] data);
    /// <summary>
    /// Loads GameLanguage XML Data
    /// </summary>
    /// <param name="xmlData"></param>
    public abstract void LoadGameLanguages(byte[] xmlData);
    /// <summary>
    /// Gets the list of characters valid in the selected Language Set
    /// </summary>
    /// <param name="DefaultCharacters">use standard alpha characters or spechial characters?</param>
    /// <param name="UCaseOnly">Only use upper case characters?</param>
    /// <returns></returns>
    public abstract string GetValidInputCharacters(bool DefaultCharacters = true, bool UCaseOnly = false);
    /// <summary>
    /// returns localized text for the requested ID in the currently selected language
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public abstract string GetLocalizedString(string id);
    /// <summary>
    /// returns the string language code
    /// </summary>
    /// <returns>string</returns>
    public abstract string GetCurrentUILanguageCode();
    /// <summary>
    /// returns the string language code
    /// </summary>
    /// <param name="languageId"></param>
    /// <returns></returns>
    public abstract string GetLanguageCode(int languageId);
    /// <summary>
    /// Get all game language data elements
    /// </summary>
    /// <returns>IList<GameLanguageData></returns>
    public abstract IList<GameLanguageData> GetAllGameLanguageData();
    /// <summary>
    /// Gets single game language data element
    /// </summary>
    /// <param name="languageId"></param>
    /// <returns></returns>
    public abstract GameLanguageData GetGameLanguageData(int languageId);
    /// <summary>
    /// returns the current UI Language Id
    /// </summary>
    /// <returns>int</returns>
    public abstract int GetUILanguageId();
    /// <summary>
    /// Sets the current UI selection to the specified language Id
    /// </summary>
    /// <param name="languageId"></param>
    public abstract void SetUILanguageId(int languageId);
    /// <summary>
    /// gets the current Queue language
    /// </summary>
    /// <returns>int</returns>
    public abstract int GetQueueLanguageId();
    /// <summary>
    /// sets the queue language for matchmaking
    /// </summary>
    /// <param name="languageId"></param>
    public abstract void SetQueueLanguage(int languageId);
    /// <summary>
    /// Replaces any XML values that require localization
    /// </summary>
    /// <param name="doc"></param>
    public abstract void LocalizeXML(XmlDocument doc);
    /// <summary>
    /// checks if a specified string is in the current localization dictionary
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public abstract bool StringExists(string id);
    /// <summary>
    /// checks if a specified string exists in the current localized style dictionary
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public abstract bool StyleExists(string id);
    /// <summary>
    /// returns the style if it exists, otherwise returns the default style
    /// </summary>
    /// <param name="id"></param>
    /// <param name="defaultStyle"></param>
    /// <returns></returns>
    public abstract string GetLocalizedStyle(string id, string defaultStyle);
}
