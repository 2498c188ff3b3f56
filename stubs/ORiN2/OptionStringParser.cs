// Stand-in for the ORiN2 SDK's option string parser (ORiN2.CAO.Provider.Utility), which is not
// served by any registry. It parses "Key=Value,Key=Value": keys are case-insensitive, values trimmed.
using System;
using System.Collections.Generic;

namespace ORiN2.CAO.Provider.Utility
{
    public class OptionStringParser
    {
        private readonly Dictionary<string, string> options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public OptionStringParser(string option)
        {
            foreach (string item in (option ?? "").Split(','))
            {
                int pos = item.IndexOf('=');
                string key = (pos < 0 ? item : item.Substring(0, pos)).Trim();
                if (key.Length != 0)
                {
                    options[key] = pos < 0 ? "" : item.Substring(pos + 1).Trim();
                }
            }
        }

        public bool ContainsKey(string key)
        {
            return options.ContainsKey(key);
        }

        /// <summary>The value of the key, or null when the option string does not hold it.</summary>
        public string GetOption(string key)
        {
            string value;
            return options.TryGetValue(key, out value) ? value : null;
        }

        public string this[string key]
        {
            get { return GetOption(key); }
        }
    }
}
