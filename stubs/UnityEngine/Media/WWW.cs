// Stand-in for Unity's WWW, WWWForm and AssetBundle (a bundle file here is a text file naming its assets, one a line).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWWForm
    {
        internal byte[] data => new byte[0];
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Web.Response response;
        private readonly int frame = Time.frameCount;

        // The request is made at once, and `yield return www` goes on next frame.
        public WWW(string url)
        {
            response = Web.Request("GET", url, null, null);
        }

        public override bool keepWaiting => Time.frameCount == frame;

        public string text => response.code == 0 ? "" : System.Text.Encoding.UTF8.GetString(response.data);

        public void Dispose()
        {
        }
    }

    public class AssetBundle : Object
    {
        private List<string> assetNames;

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            List<string> names = new List<string>();
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length > 0)
                {
                    names.Add(line.Trim());
                }
            }
            return new AssetBundle { assetNames = names, name = Path.GetFileName(path) };
        }

        // A new asset of T named `name` when the bundle lists it (by full name or by file name without extension).
        public T LoadAsset<T>(string name) where T : Object
        {
            foreach (string n in assetNames)
            {
                if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(n), name, StringComparison.OrdinalIgnoreCase))
                {
                    if (typeof(T) == typeof(GameObject))
                    {
                        return Engine.NewPrefab(name) as T;
                    }
                    T asset = (T)Activator.CreateInstance(typeof(T), true);
                    asset.name = name;
                    return asset;
                }
            }
            return null;
        }
    }
}
