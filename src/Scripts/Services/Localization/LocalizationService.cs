/*
 * Turns two XML sources into lookup tables: a language list keyed by numeric id, and a string
 * table that gives each key its text and an optional style. LoadGameLanguages has to run before
 * any language selection or code lookup can find a language. Until it runs, SetUILanguageId and
 * SetQueueLanguage fall back to id 1, and language codes come back as "??". The UI and queue
 * language ids are cached in fields and also stored in PlayerPrefs under the user-settings prefix
 * plus the setting type name. Both getters re-read PlayerPrefs on every call. Load rebuilds both
 * tables and then raises the UI-language-changed event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Xml;

public class LocalizationService : ILocalizationService
{
    /// <summary>
    /// Fallback id used whenever a requested language is unknown, has an id of zero or less, or is
    /// not active for the purpose being set.
    /// </summary>
    public static int DEFAULT_LANGUAGE_ENGLISH = 1;

    /// <summary>
    /// Holds this initial value until the setter runs or GetUILanguageId finds a stored PlayerPrefs
    /// value.
    /// </summary>
    private int selectedUILanguageId = DEFAULT_LANGUAGE_ENGLISH;
    private int selectedQueueLanguageId = DEFAULT_LANGUAGE_ENGLISH;
    /// <summary>
    /// Maps a key to its text and is rebuilt by Load. When a key is duplicated, the first entry is
    /// kept.
    /// </summary>
    private Dictionary<string, string> stringTable_ = new Dictionary<string, string>();
    /// <summary>
    /// Maps a language id to its parsed record and is rebuilt by LoadGameLanguages.
    /// </summary>
    private Dictionary<int, GameLanguageData> gameLanguageData_ = new Dictionary<int, GameLanguageData>();
    /// <summary>
    /// Holds only keys whose entry carried a non-empty style attribute.
    /// </summary>
    private Dictionary<string, string> styleTable_ = new Dictionary<string, string>();

    //list of valid character to use when character limitation is in place
    private string charactersAllowedDefault_ = "a-zA-Z";
    /// <summary>
    /// The default sets never change. The localized sets start equal to them and are replaced by
    /// whatever SetQueueLanguage selects.
    /// </summary>
    private string charactersAllowedDefaultUCase_ = "A-Z";
    private string charactersAllowedLocalized_ = "a-zA-Z";
    private string charactersAllowedLocalizedUCase_ = "A-Z";

    private readonly string KEY_PREFIX = UserSettings.USER_SETTING_KEY_PREFIX;

    public override void LoadGameLanguages(byte[] xmlData)
    {
        // Deserialization happens before the table is cleared, so malformed XML throws and leaves
        // the previous languages in place.
        XMLGameLanguage.GameLanguages gl = XMLGameLanguage.Load(xmlData);

        gameLanguageData_.Clear();

        foreach (XMLGameLanguage.GameLanguage g in gl.gameLanguages)
        {
            GameLanguageData data = new GameLanguageData();

            // A non-numeric id throws FormatException. A null id converts to 0, which the setters
            // later treat as not found.
            data.id = Convert.ToInt32(g.id);
            data.Text = g.text;
            data.Code = g.code;
            // Missing optional fields are stored as empty strings so that readers never see null.
            data.Description = (String.IsNullOrEmpty(g.description) ? string.Empty : g.description);
            data.CharactersAllowed = (String.IsNullOrEmpty(g.charactersAllowed) ? string.Empty : g.charactersAllowed);
            data.UCaseCharactersAllowed = (String.IsNullOrEmpty(g.ucaseCharactersAllowed) ? string.Empty : g.ucaseCharactersAllowed);
            data.Active = g.active;
            data.QueueActive = g.queueActive;
            // A second entry with an id already present makes Add throw, leaving only the entries
            // added before it.
            gameLanguageData_.Add(data.id, data);
        }
    }

    public override void Load(byte[] data)
    {
        // Parsing comes first, so bad data throws before the existing tables are cleared.
        XMLStringTable.StringTable tbl = XMLStringTable.Load(data);
                
        stringTable_.Clear();
        styleTable_.Clear();        

        foreach (XMLStringTable.TextEntry entry in tbl.entries)
        {
            // Only the first text for a key is kept; each later duplicate is logged and ignored.
            if(!stringTable_.ContainsKey(entry.key))
            {
                stringTable_.Add(entry.key, entry.value);
            }
            else
            {
                UnityEngine.Debug.LogWarningFormat("Duplicate String Table Key \"{0}\"!", entry.key);
            }
            // Styles are tracked separately from text. If key "a" first appears without a style
            // and again with style "b", the text comes from the first entry and the style from the
            // second.
            if(!string.IsNullOrEmpty(entry.style))
            {
                if(!styleTable_.ContainsKey(entry.key))
                {
                    styleTable_.Add(entry.key, entry.style);
                }
                else
                {
                    UnityEngine.Debug.LogWarningFormat("Duplicate Style Table Key \"{0}\"!", entry.key);
                }
            }
        }

        // notify any external objects that the language has changed
        RaiseOnUILanguageChanged();
    }

    public override bool StringExists(string id)
    {
        // The empty check also keeps null away from ContainsKey, which throws on a null key.
        return !string.IsNullOrEmpty(id) && stringTable_.ContainsKey(id);
    }

    public override bool StyleExists(string id)
    {
        return !string.IsNullOrEmpty(id) && styleTable_.ContainsKey(id);
    }
        
    /// <summary>
    /// Picks one of four fields. The default sets ignore the queue language, and the localized sets
    /// reflect the last SetQueueLanguage call.
    /// </summary>
    public override string GetValidInputCharacters(bool DefaultCharacters = true, bool UCaseOnly = false)
    {
        string returnString;

        if (DefaultCharacters == true)
        {
            if(UCaseOnly == true)
            {
                returnString = charactersAllowedDefaultUCase_;
            }
            else
            {
                returnString = charactersAllowedDefault_;
            }            
        }
        else
        {
            if (UCaseOnly == true)
            {
                returnString = charactersAllowedLocalizedUCase_;
            }
            else
            {
                returnString = charactersAllowedLocalized_;
            }
        }

        return returnString;
    }

    public override string GetLocalizedString(string id)
    {
        string retVal;
        if (StringExists(id))
        {
            retVal = this.stringTable_[id];
        }
        else
        {
            // A missing key renders as code:key, so with UI code "en" and id "menu_play" the
            // result is "en:menu_play". Before languages are loaded it would read "??:menu_play".
            retVal = GetCurrentUILanguageCode() + ":" + id; 
        }
        
        return retVal;
    }

    public override string GetLocalizedStyle(string id, string defaultStyle = "")
    {
        // defaultStyle is returned unchanged when the id is null, empty or has no style.
        string retVal = defaultStyle;
        if (StyleExists(id))
        {
            retVal = this.styleTable_[id];
        }
        return retVal;
    }

    public override int GetUILanguageId()
    {
        // A stored PlayerPrefs value always overrides the cached field, so anything else writing
        // this key changes the result.
        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.UILanguage.ToString()) == true)
        {
            if (selectedUILanguageId != PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.UILanguage.ToString()))
            {
                selectedUILanguageId = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.UILanguage.ToString());
            }
        }

        return this.selectedUILanguageId;
    }
    /// <summary>
    /// Falls back to id 1 when the language is unknown, its id is 0 or less, or Active is false.
    /// The string table is not reloaded here; Load must be called separately.
    /// </summary>
    public override void SetUILanguageId(int languageId)
    {
        bool active = false;

        //Check if the Games Languages list has already been populated and the language Id sent is there
        GameLanguageData languageResults = GetGameLanguageData(languageId);

        // Requiring id above zero rejects entries whose id converted to 0.
        if (languageResults != null && languageResults.id > 0)
        {
            active = languageResults.Active;
        }

        //If the language is not active, default to English
        if (active == false)
        {
            languageId = DEFAULT_LANGUAGE_ENGLISH;
            
            languageResults = GetGameLanguageData(languageId);
        }
        
        Debug.LogFormat("Setting UI Language to: {0}", languageId);

        selectedUILanguageId = languageId;
        // The value is persisted so that GetUILanguageId returns it on later runs.
        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.UILanguage.ToString(), languageId);
    }

    
    public override int GetQueueLanguageId()
    {
        if (PlayerPrefs.HasKey(KEY_PREFIX + UserSettings.Type.QueueLanguage.ToString()) == true)
        {
            if(selectedQueueLanguageId != PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.QueueLanguage.ToString()))
            {
                selectedQueueLanguageId = PlayerPrefs.GetInt(KEY_PREFIX + UserSettings.Type.QueueLanguage.ToString());
            }
        }

        return this.selectedQueueLanguageId;
    }

    /// <summary>
    /// Mirrors SetUILanguageId but checks QueueActive instead of Active. It then copies the chosen
    /// language's allowed-character sets, including for the fallback.
    /// </summary>
    public override void SetQueueLanguage(int languageId)
    {
        bool active = false;

        //Check if the Games Languages list has already been populated and the language Id sent is there
        GameLanguageData languageResults = GetGameLanguageData(languageId);

        if (languageResults != null && languageResults.id > 0)
        {
            active = languageResults.QueueActive;
        }

        //If the language is not active, default to English
        if (active == false)
        {
            languageId = DEFAULT_LANGUAGE_ENGLISH;

            languageResults = GetGameLanguageData(languageId);
        }

        selectedQueueLanguageId = languageId;
        PlayerPrefs.SetInt(KEY_PREFIX + UserSettings.Type.QueueLanguage.ToString(), languageId);

        
        // If the fallback language is also missing, the data is null and the previous character
        // sets stay in place. A language without those attributes sets them to empty strings.
        if (languageResults != null)
        {
            charactersAllowedLocalizedUCase_ = languageResults.UCaseCharactersAllowed;
            charactersAllowedLocalized_ = languageResults.CharactersAllowed;
        }
    }

    /// <summary>
    /// Reads the cached field rather than PlayerPrefs, so it reflects the last set or get call.
    /// </summary>
    public override string GetCurrentUILanguageCode()
    {
        string langCode = "??";

        if (gameLanguageData_.ContainsKey(selectedUILanguageId))
        {
            langCode = gameLanguageData_[selectedUILanguageId].Code;
        }

        return langCode;
    }

    public override string GetLanguageCode(int languageId)
    {
        string langCode = "??";

        if (gameLanguageData_.ContainsKey(languageId))
        {
            langCode = gameLanguageData_[languageId].Code;
        }

        return langCode;
    }

    public override IList<GameLanguageData> GetAllGameLanguageData()
    {
        // The returned list is new, but its GameLanguageData objects are the same instances held
        // in the table.
        return new List<GameLanguageData>(gameLanguageData_.Values);
    }

    public override GameLanguageData GetGameLanguageData(int languageId)
    {
        // Returns null for an unknown id, which both setters check for.
        GameLanguageData langData = null;

        if (gameLanguageData_.ContainsKey(languageId))
        {
            langData = gameLanguageData_[languageId];
        }

        return langData;
    }

    public override void LocalizeXML(XmlDocument doc)
    {
        //find any elements using the localization attribute
        XmlNodeList nodes = doc.SelectNodes("//*[@l10n]");

        // loop over those elements replacing any potentially local text with the localized text if it exists
        foreach (XmlNode node in nodes)
        {
            // get the localized key
            string strKey = node.Attributes["l10n"].Value;

            // check the string table for this node
            string strText = GetLocalizedString(strKey);

            // replace the text if it was found
            if (strText != null)
            {
                // Assigning InnerText replaces all child nodes, so any nested markup inside the
                // element is lost. This step is skipped only when the table stored a null value
                // for the key.
                node.InnerText = strText;
            }
        }
    }
}
