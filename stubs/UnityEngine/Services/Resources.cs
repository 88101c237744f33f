// Stand-in for Unity's Resources, TextAsset and AudioClip (files under the Resources folder; clips from WAV headers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // Only the length in seconds is kept; channels, frequency and stream are dropped,
            // while Unity keeps them on the clip.
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }

        // Length in seconds from the "fmt " byte rate and the "data" size; null if not a WAV.
        internal static AudioClip FromWav(string name, byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE")
            {
                return null;
            }
            int byteRate = 0;
            for (int p = 12; p + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, p, 4);
                int size = BitConverter.ToInt32(b, p + 4);
                if (id == "fmt " && p + 20 <= b.Length)
                {
                    byteRate = BitConverter.ToInt32(b, p + 16);
                }
                else if (id == "data" && byteRate > 0)
                {
                    return new AudioClip { name = name, length = (float)size / byteRate };
                }
                p += 8 + size + (size & 1);
            }
            return null;
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string Root
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
                return string.IsNullOrEmpty(root) ? Path.Combine(AppContext.BaseDirectory, "Resources") : root;
            }
        }

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (loaded.TryGetValue(key, out Object cached) && cached != null)
            {
                return (T)cached;
            }
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) != name)
                {
                    continue;
                }
                // Only TextAsset and AudioClip are built; any other T gives null here, where Unity
                // would load a matching asset of that type.
                Object asset = null;
                if (typeof(T) == typeof(TextAsset))
                {
                    asset = new TextAsset(File.ReadAllText(f)) { name = name };
                }
                else if (typeof(T) == typeof(AudioClip))
                {
                    asset = AudioClip.FromWav(name, File.ReadAllBytes(f));
                }
                if (asset != null)
                {
                    loaded[key] = asset;
                    return (T)asset;
                }
            }
            return null;
        }
    }
}
