// Stand-in for Lean Localization: a LeanLocalization component holds the phrases of the current language;
// LeanLocalizedTextMeshPro shows its phrase in its text while enabled.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        /// <summary>Phrase name to its text in the current language; the scene fills it.</summary>
        public Dictionary<string, string> Phrases = new Dictionary<string, string>();

        public void SetPhrase(string name, string text) { Phrases[name] = text; }

        /// <summary>The text of the first enabled LeanLocalization in the scene, or fallback (null) when missing.</summary>
        public static string GetTranslationText(string name, string fallback = null)
        {
            foreach (var l in FindObjectsOfType<LeanLocalization>())
                if (l.enabled) return name != null && l.Phrases.TryGetValue(name, out var text) ? text : fallback;
            return fallback;
        }
    }

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LeanLocalizedTextMeshPro : MonoBehaviour
    {
        public string TranslationName;

        void OnEnable() { UpdateTranslation(); }
        void Update() { UpdateTranslation(); }

        public void UpdateTranslation()
        {
            var text = LeanLocalization.GetTranslationText(TranslationName);
            var target = GetComponent<TextMeshProUGUI>();
            if (text != null && target != null) target.text = text;
        }
    }
}
