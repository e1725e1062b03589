using System;
using System.IO;

namespace Nordemex.Lexicon
{
    /// <summary>
    /// Reads values from an INI file: "[section]" headers and "key=value" lines, names compared
    /// without regard to case; a missing file, section or key gives "".
    /// </summary>
    public class IniFile
    {
        private string m_Path;

        public IniFile(string path)
        {
            m_Path = path;
        }

        public string ReadValue(string section, string key)
        {
            if (!File.Exists(m_Path))
                return "";
            bool inSection = false;
            foreach (string raw in File.ReadAllLines(m_Path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                else if (inSection && line.IndexOf('=') > 0
                    && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return "";
        }
    }
}
