/*
 * Maps source strings to their translations: StringLocalizator holds a serialized list of
 * LocalizedString entries and looks them up by original text, lowercased with all whitespace
 * removed. LocalizationJSON wraps the same list type, and each Translation pairs a text with a
 * language tag.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;


public class StringLocalizator : ScriptableObject {
  public List<LocalizedString> list;

  private Dictionary<string, LocalizedString> _dict;
  /// <summary>
  /// Built on first access and then reused, so entries added to list later are missing until
  /// UpdateDictionary rebuilds it; Add throws on duplicate normalized keys, e.g. "Play Again" and
  /// "play again" both become "playagain".
  /// </summary>
  public Dictionary<string, LocalizedString> dict {
    get {
      if (_dict == null) {
        _dict = new Dictionary<string, LocalizedString>(this.list.Count);
        foreach (LocalizedString l in this.list) {
          dict.Add(Regex.Replace(l.original.ToLower(), @"\s+", String.Empty), l);
        }
      }
      return _dict;
    }
  }

  public void UpdateDictionary() {
    _dict = new Dictionary<string, LocalizedString>(this.list.Count);
    foreach (LocalizedString l in this.list) {
      string result = Regex.Replace(l.original.ToLower(), @"\s+", String.Empty);
      if (result.Length > 100) {
        result.Remove(100, result.Length - 100);
      }
      _dict.Add(result, l);
    }
  }
}

[Serializable]
public class LocalizationJSON {
  public List<LocalizedString> list;
  public LocalizationJSON(List<LocalizedString> list) {
    this.list = list;
  }
}

[Serializable]
public class LocalizedString {
  public string original;
  public List<Translation> translations;

  public bool showTranslations;

  public void SetDefaults() {
    if (translations.Count == 0) {
    }
  }
}

[Serializable]
public class Translation {
  public string text;
  public string lang;
}
