/*
 * Parsed language record filled by LocalizationService.LoadGameLanguages. An id of 0 counts as not
 * found when a language is selected, and that loader leaves paths empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameLanguageData
{
    public int id = 0;
    public string Text;
    public string Code;
    public string Description;
    public Dictionary<LocalizationType, string> paths = new Dictionary<LocalizationType, string>();
    public string CharactersAllowed;
    public string UCaseCharactersAllowed;
    public bool Active;
    public bool QueueActive;
    
}
