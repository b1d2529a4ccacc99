/*
 * Reads one value from an INI-style file, scanning every line again on each call. A bracketed line
 * sets the current section, and the first key=value line whose section and key match, ignoring
 * case, gives its trimmed value.
 */
using System;
using System.IO;

namespace rewrini
{
    public class INIFile
    {
        public string path;

        public INIFile(string INIPath)
        {
            path = INIPath;
        }

        //Read a value as GetPrivateProfileString does: "" when the file, section or key is absent
        public string Read(string Section, string Key)
        {
            if (!File.Exists(path)) return "";
            // This stays null until the first header, so a key above any header matches only when
            // Section is null.
            string section = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                // With eq > 0, a line that starts with '=' or has no '=' is never taken as a key.
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (eq > 0 && string.Equals(section, Section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, eq).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(eq + 1).Trim();
            }
            return "";
        }
    }
}
