using System.Collections.Generic;
using UnityEngine;

namespace Dordevel
{
    /// <summary>
    /// Texts for keys from Resources/Localization (one "key=text" a line). Most callers pass text
    /// that is already Chinese, so a key without an entry comes back unchanged.
    /// </summary>
    public static class Localizator
    {
        private static Dictionary<string, string> texts;

        public static string localized(string key)
        {
            if (texts == null)
            {
                texts = Load();
            }
            string text;
            return texts.TryGetValue(key, out text) ? text : key;
        }

        private static Dictionary<string, string> Load()
        {
            var result = new Dictionary<string, string>();
            foreach (var line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator <= 0)
                {
                    continue;
                }
                result[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r');
            }
            return result;
        }
    }
}
