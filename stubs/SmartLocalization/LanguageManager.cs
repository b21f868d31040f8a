// Stand-in for Smart Localization's LanguageManager: the scene's localization manager (created on
// first use) with the product's string table, read from Resources/SmartLocalizationLanguage/Language
// (a JSON object of key to text).
using System.Collections.Generic;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        private static LanguageManager s_Instance;

        private readonly Dictionary<string, string> m_Texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                }
                return s_Instance;
            }
        }

        private void Awake()
        {
            var file = StandIn.AssetLoader.Find("SmartLocalizationLanguage/Language");
            if (file == null)
            {
                Debug.LogError("LanguageManager: no language file in Resources/SmartLocalizationLanguage");
                return;
            }
            foreach (var kv in JsonNode.Parse(File.ReadAllText(file)).AsObject())
            {
                m_Texts[kv.Key] = kv.Value.GetValue<string>();
            }
        }

        /// <summary>The text of the key in the loaded language; null (with an error) for an unknown key.</summary>
        public string GetTextValue(string key)
        {
            if (m_Texts.TryGetValue(key, out var text))
            {
                return text;
            }
            Debug.LogError("LanguageManager: no text for key " + key);
            return null;
        }
    }
}
