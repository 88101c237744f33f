// Stand-in for Unity's PlayerPrefs (ints kept in a file under persistentDataPath, written on each change).
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Only ints are kept; Unity's PlayerPrefs also holds floats and strings and has Save, HasKey
    /// and DeleteAll.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string file;

        static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                {
                    Reload();
                }
                return values;
            }
        }

        internal static void Reload()
        {
            values = new Dictionary<string, int>();
            file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (!File.Exists(file))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                int tab = line.LastIndexOf('\t');
                if (tab > 0 && int.TryParse(line.Substring(tab + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
                {
                    values[line.Substring(0, tab)] = v;
                }
            }
        }

        static void Write()
        {
            var lines = new List<string>();
            foreach (var kv in values)
            {
                lines.Add(kv.Key + "\t" + kv.Value.ToString(CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(file + ".tmp", lines);
            File.Move(file + ".tmp", file, true);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Write();
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Write();
            }
        }
    }
}
