// Stand-in for I2 Localization (I2.Loc): languages and terms read from the terms file Resources/I2Languages (JSON), looked up by the current language.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace I2.Loc
{
    // One terms file: {"languages":[...],"terms":{"term":["text in language 0", ...]}}.
    public class LanguageSourceData
    {
        internal readonly List<string> languages = new List<string>();
        internal readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>();

        internal static LanguageSourceData Load(string resourceName)
        {
            var data = new LanguageSourceData();
            var asset = Resources.Load<TextAsset>(resourceName);
            if (asset == null) { Debug.LogError("I2 Localization: no terms file " + resourceName); return data; }
            var json = JObject.Parse(asset.text);
            data.languages.AddRange(json["languages"].Select(t => (string)t));
            foreach (var p in (JObject)json["terms"])
                data.terms[p.Key] = p.Value.Select(t => (string)t).ToArray();
            return data;
        }
    }

    public static class LocalizationManager
    {
        static LanguageSourceData source;
        static string currentLanguage;

        static LanguageSourceData Source => source ?? (source = LanguageSourceData.Load("I2Languages"));

        /// <summary>
        /// SkipDisabled is ignored: every language in the terms file is listed, because this stub
        /// has no disabled languages.
        /// </summary>
        public static List<string> GetAllLanguages(bool SkipDisabled = true) => new List<string>(Source.languages);

        // Setting a known language switches to it and re-localizes every Localize component.
        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                {
                    string system = Application.systemLanguage.ToString();
                    currentLanguage = Source.languages.Contains(system) ? system : Source.languages.FirstOrDefault() ?? "";
                }
                return currentLanguage;
            }
            set
            {
                string lang = Source.languages.FirstOrDefault(l => string.Equals(l, value, StringComparison.OrdinalIgnoreCase));
                if (lang == null || lang == CurrentLanguage) return;
                currentLanguage = lang;
                foreach (var loc in UnityEngine.Object.FindObjectsOfType<Localize>()) loc.OnLocalize(true);
            }
        }

        // The term's text in the current language, or null when the term is unknown.
        public static string GetTranslation(string Term)
        {
            string[] texts;
            if (string.IsNullOrEmpty(Term) || !Source.terms.TryGetValue(Term, out texts)) return null;
            int i = Source.languages.IndexOf(CurrentLanguage);
            return i >= 0 && i < texts.Length ? texts[i] : null;
        }
    }

    public class Localize : MonoBehaviour
    {
        string mTerm;

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize(true);
        }

        void OnEnable() { OnLocalize(); }

        // Writes the term's translation into the text mesh on this object.
        public void OnLocalize(bool Force = false)
        {
            // Force is ignored, so the text is rewritten on every call, even when the language has
            // not changed since the last one.
            if (string.IsNullOrEmpty(mTerm)) return;
            string text = LocalizationManager.GetTranslation(mTerm);
            if (text == null) return;
            var tk2d = GetComponent<tk2dTextMesh>();
            if (tk2d != null) { tk2d.text = text; tk2d.Commit(); }
            var tmp = GetComponent<TMPro.TMP_Text>();
            if (tmp != null) tmp.text = text;
        }
    }
}
