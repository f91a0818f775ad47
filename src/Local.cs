/*
 * Maps scene UI texts and arbitrary strings to translations loaded from a JSON asset, keyed by a
 * normalised form of the source text. Init must run first: it records every active Text whose
 * content is not a number, sets the shared instance, builds the localizator dictionary and picks
 * the starting language. Localize reads that shared instance and currentLang, and LocalizeAll
 * rewrites each recorded Text from its stored original. SwitchLang steps currentLang to the next
 * enum value, relocalizes and then raises onLangSwitch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Text.RegularExpressions;

public class Local : MonoBehaviour
{
    /// <summary>
    /// Pairs a Text with the string it held when Init ran, so every relocalization starts from the
    /// source text rather than from an earlier translation.
    /// </summary>
    private class StringBinding
    {
        public Text text;
        public string original;

        /// <summary>
        /// The result follows currentLang through Localize(original), and it is uppercased, since
        /// that overload uppercases by default.
        /// </summary>
        public void Translate(Language lang)
        {
            text.text = Localize(original);
        }
    }

    /// <summary>
    /// Member names are compared as strings with each translation's lang field in Localize, so
    /// renaming a member breaks its lookups; SwitchLang also relies on members keeping their
    /// default values, 0 up to the count minus 1.
    /// </summary>
    public enum Language
    {
        en,
        es,
        fr,
        ru,
        zhHans,
        zhHant,
        ko,
        ja,
        pt,
        de,
        it,
        esLatin,
        ptBrazil,
        dan,
        greek,
        finnish,
        indonesian,
        malay,
        swidish,
        thai,
        turkish,
        vietnamese,
        frenchCanada,
        german
    }

    [System.Serializable]
    public class LanguageSwitchEventhandler : UnityEvent<Language> { }

    [SerializeField]
    LanguageSwitchEventhandler onLangSwitch;

    public Language debugLang;
    static Local m_instance;

    public TextAsset jsonData;

    StringLocalizator m_localizator;

    static List<StringBinding> allTexts;

    public static Language currentLang {
        get;
        set;
    }

    /// <summary>
    /// Every case overwrites the starting value; system languages with no case of their own, and
    /// Unknown, fall to English.
    /// </summary>
    public static Local.Language GetSystemLanguage()
    {
        string language = string.Empty;

        Language lang = currentLang;

        switch (Application.systemLanguage)
        {
            case SystemLanguage.Turkish:
                lang = Language.turkish;
                break;
            case SystemLanguage.Thai:
                lang = Language.thai;
                break;
            case SystemLanguage.Indonesian:
                lang = Language.indonesian;
                break;
            case SystemLanguage.Greek:
                lang = Language.greek;
                break;
            case SystemLanguage.Finnish:
                lang = Language.finnish;
                break;
            case SystemLanguage.Vietnamese:
                lang = Language.vietnamese;
                break;
            case SystemLanguage.Dutch:
                lang = Language.de;
                break;
            case SystemLanguage.English:
                lang = Language.en;
                break;
            case SystemLanguage.French: 
                lang = language == "CA" ? Language.frenchCanada : Language.fr;
                break;
            case SystemLanguage.German:
                lang = Language.german;
                break;
            case SystemLanguage.Italian:
                lang = Local.Language.it;
                break;
            case SystemLanguage.Japanese:
                lang = Language.ja;
                break;
            case SystemLanguage.Korean:
                lang = Language.ko;
                break;
            case SystemLanguage.Portuguese:
                lang = language == "PT" ? Language.pt : Language.ptBrazil;
                break;
            case SystemLanguage.Russian:
                lang = Language.ru;
                break;
            case SystemLanguage.Spanish:
                lang = Language.es;
                break;
            // Ukrainian shares the Russian translations.
            case SystemLanguage.Ukrainian:
                lang = Language.ru;
                break;
            case SystemLanguage.ChineseSimplified:
                lang = Language.zhHans;
                break;
            case SystemLanguage.ChineseTraditional:
                lang = Language.zhHant;
                break;
            case SystemLanguage.Chinese:
                if (language == "Hans") {
                    lang = Language.zhHans;
                }
                else if (language == "Hant") {
                    lang = Language.zhHant;
                }
                else if(language == "HK") {
                    lang = Language.zhHant;
                }
                else {
                    lang = Language.zhHans;
                }
                break;
            case SystemLanguage.Unknown:
                lang = Language.en;
                break;
            default:
                lang = Language.en;
                break;
        }

		return lang;
    }
	
	public void Init()
    {
        // Only the active Text objects present at this moment are bound; texts created later are
        // not updated by LocalizeAll.
        var texts = FindObjectsOfType<Text>();

        allTexts = new List<StringBinding>(texts.Length);
        for (int i = 0; i < texts.Length;i++) {
            float unused;
            // Texts that parse as a float, such as "0" or "12.5", are treated as numbers and left
            // out of the bindings.
            if (!float.TryParse(texts[i].text,out unused)) {
                allTexts.Add(new StringBinding() { original = texts[i].text, text = texts[i] });
            }
        }

        m_instance = this;

        if (m_localizator == null)
        {
            // jsonData must be assigned; the parsed list goes to the localizator, and
            // UpdateDictionary builds the dict that Localize reads.
            LocalizationJSON json = JsonUtility.FromJson<LocalizationJSON>(jsonData.ToString());

            if (m_localizator == null)
            {
                m_localizator = ScriptableObject.CreateInstance<StringLocalizator>();
            }
            m_localizator.list = json.list;
            m_localizator.UpdateDictionary();
        }

        // In the editor the inspector's debugLang wins, so a language can be tested without
        // changing the device locale.
        if (Application.isEditor) {
            currentLang = debugLang;
        }
        else {
            currentLang = GetSystemLanguage();
        }
    }

    public static void SwitchLang()
    {
        var list = System.Enum.GetValues(typeof(Language));
        // With 24 members, german (23) equals Length - 1 and wraps to en (0); any lower value
        // steps up by one, for example ru (3) to zhHans (4).
        if ((int)currentLang < list.Length - 1)
        {
            currentLang = currentLang + 1;
        }
        else {
            currentLang = (Language)list.GetValue(0);
        }
        // Bound texts are rewritten before listeners are notified, so handlers see the new
        // language already applied; m_instance is read here, so Init must have run.
        LocalizeAll();

        m_instance.onLangSwitch.Invoke(currentLang);
    }

    public static string Localize(string original)
    {
        return Localize(original, currentLang);
    }

    public static string Localize(string original,bool uppercase) {
        return Localize(original, currentLang, uppercase);
    }

    public static void LocalizeAll()
    {
        // While the component is disabled, bound texts keep whatever content they have.
        if (!m_instance.enabled) {
            return;
        }
        foreach (var text in allTexts)
        {
            text.Translate(currentLang);
        }
    }

    public static string Localize(string original, Language lang, bool uppercase = true)
    {
        // A disabled component returns the input unchanged, skipping the uppercase step that the
        // other returns apply.
        if (!m_instance.enabled) {
            return original;
        }
        var dict = m_instance.m_localizator.dict;

        // Keys ignore case and all whitespace: "Tap to Play" and "TAP TO  PLAY" both become
        // "taptoplay".
        var filteredStr = Regex.Replace(original.ToLower(), @"\s+", string.Empty);

        if (dict.ContainsKey(filteredStr))
        {
            // Translations are matched by enum name, so entries must use lang values such as
            // "zhHans" or "esLatin".
            var translation = dict[filteredStr].translations.Find((t) => t.lang == lang.ToString());

            if (translation != null)
            {
                return uppercase ? translation.text.ToUpper() : translation.text;
            }
            else {
                // Missing translations are logged only in the editor; in builds the fallback below
                // is returned without notice.
                if (Application.isEditor) {
                    Debug.LogWarning(string.Format("String \"{0}\" does not have translation for language: {1}. Check localizator.", dict[filteredStr].original, lang));
                }
            }
        }
        else
        {
            if (Application.isEditor) {
                Debug.LogWarning(string.Format("String \"{0}\" is not specified. Check localizator.", filteredStr));
            }
        }
        // Fallback for a missing key or language: the original text, uppercased unless uppercase
        // is false.
        return uppercase ? original.ToUpper() : original;
    }
}
