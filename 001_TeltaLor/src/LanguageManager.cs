/*
 * Loads every supported language's key-value texts at start and picks one. Language parses its
 * TextAsset into a dictionary; LanguageManager restores the index saved under the PlayerPrefs key
 * Lang, or opens the Options panel when none is saved. SetLanguage switches the current language,
 * closes the option panels, opens the Video panel the first time, and makes GUIManager and
 * OnLanguageChange subscribers reload their texts.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Language
{

    public int idLanguage;
    public string LanguageName;
    public string LanguageExtension;
    public string CultureInfoString;
    public TextAsset LangFile;

    private Dictionary<string, string> _data;

    public Language()
    {
        _data = new  Dictionary<string, string>(200);
    }

    public void AddEntry(string key, string value)
    {
        // Dictionary.Add throws on a repeated key, so Load must run once per Language and a file
        // must not repeat a key.
        _data.Add(key, value);
    }

    /// <summary>
    /// An unknown key comes back unchanged, so untranslated texts show their key.
    /// </summary>
    public string GetEntry(string key)
    {
        string result;
        if(_data.TryGetValue(key, out result))
        {
            return result;
        }
        else
        {
            return key;
        }
        
    }

    public void Load()
    {
        // Entries are separated by "!%" and split at the first '=', so values may contain '=';
        // only the value is trimmed. Example: "!%Title=A = B \n" gives key "Title" and value "A =
        // B". Entries without '=' are skipped.
        string[] keys = LangFile.text.Split(new string[] { "!%" }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string key in keys)
        {
            string[] pair = key.Split(new char[] { '=' }, 2);
            if(pair.Length == 2)
            {
                AddEntry(pair[0], pair[1].Trim());
            }
        }
    }
}
public class LanguageManager : MonoBehaviour {
    public delegate void LanguageChangeEvent();
    public static event LanguageChangeEvent OnLanguageChange;

    public static LanguageManager _instance = null;
    public static LanguageManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<LanguageManager>();
            return _instance;
        }
    }

    bool init = false;
    static Language _currentLanguage;
    public static Language CurrentLanguage
    {
        get
        {
            return _currentLanguage;
        }
    }

    public List<Language> SupportedLanguages;
    public static int currentID;

    void Start()
    {
        Debug.Log("Start LanguageManager");
        DontDestroyOnLoad(this);
        if (SupportedLanguages.Count < 1)
        {
            Debug.LogError("Attention, aucun fichier de langue n'est disponible!!!!");
            return;
        }

        foreach (Language l in SupportedLanguages)
        {
            l.Load();
        }
        
        currentID = 0;
        _currentLanguage = SupportedLanguages[0];

        if (PlayerPrefs.HasKey("Lang"))
        {
            Debug.Log("Has Lang param");
            // init is set before SetLanguage so it does not open Video itself; the next lines open
            // it instead.
            init = true;
            currentID = PlayerPrefs.GetInt("Lang");
            _currentLanguage = SupportedLanguages[currentID];
            SetLanguage(currentID);
            GUIManager.Instance.DisplayPanel("Video");
        }   
        else
        {
            GUIManager.Instance.DisplayPanel("Options");
        }
    }

    void Update()
    {

    }

    public void SetLanguage(int i)
    {
        // Indices at or above Count are ignored with no change at all.
        if (i < SupportedLanguages.Count)
        {
            _currentLanguage = SupportedLanguages[i];
            currentID = i;
            PlayerPrefs.SetInt("Lang", i);
            GUIManager.Instance.ClosePanel("Options");
            GUIManager.Instance.ClosePanel("SmallOptions");
            if (!init)
            {
                GUIManager.Instance.DisplayPanel("Video");
                init = true;
            }
            GUIManager.Instance.ReLoadKey();
            if(OnLanguageChange != null)
            {
                OnLanguageChange();
            }
        }
    }
    public void SetLanguage(string id)
    {
        int index;
        // Non-numeric text is ignored; "2" selects index 2.
        if (!int.TryParse(id, out index))
        {
            return;
        }
        SetLanguage(index);
    }
}
