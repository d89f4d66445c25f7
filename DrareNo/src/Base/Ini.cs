/*
 * Reads and updates single keys in sectioned key=value text files. Each pass walks the lines, and
 * bracketed lines switch the current section. Section names and keys are compared
 * case-insensitively after trimming. ReadValue returns the first matching value, or null when the
 * file or the key is absent. WriteValue loads every line, replaces or inserts one line, and writes
 * the whole file back.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DrareNo.Base
{
    /// <summary>
    /// Reads and writes values of "[section]" / "key=value" files.
    /// </summary>
    public static class Ini
    {
        public static string ReadValue(string path, string section, string key)
        {
            if (!File.Exists(path))
                return null;
            // Lines before any header belong to section "", so asking for section "" reads them.
            var current = "";
            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2);
                else if (current.Equals(section, StringComparison.OrdinalIgnoreCase))
                {
                    var index = line.IndexOf('=');
                    // index > 0 requires a non-empty key, so lines such as "=x" or lines without
                    // '=' are skipped.
                    if (index > 0 && line.Substring(0, index).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                        return line.Substring(index + 1).Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the key in its section, adding the section or the key when missing; creates the
        /// file when it does not exist.
        /// </summary>
        public static void WriteValue(string path, string section, string key, string value)
        {
            var lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            var current = "";
            // Holds the position after the last line seen in the section, with -1 meaning no such
            // section; a new key is inserted there. With repeated sections, the last one counts.
            var sectionEnd = -1;
            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i].Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2);
                    if (current.Equals(section, StringComparison.OrdinalIgnoreCase))
                        sectionEnd = i + 1;
                    continue;
                }
                if (!current.Equals(section, StringComparison.OrdinalIgnoreCase))
                    continue;
                sectionEnd = i + 1;
                var index = line.IndexOf('=');
                if (index > 0 && line.Substring(0, index).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
                {
                    // The line is rebuilt from the given key and value, so its original spacing
                    // and key case are lost.
                    lines[i] = $"{key}={value}";
                    File.WriteAllLines(path, lines);
                    return;
                }
            }
            if (sectionEnd < 0)
            {
                // A missing section is appended at the end, and the key follows it.
                lines.Add($"[{section}]");
                sectionEnd = lines.Count;
            }
            lines.Insert(sectionEnd, $"{key}={value}");
            File.WriteAllLines(path, lines);
        }
    }
}
