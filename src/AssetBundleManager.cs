/*
 * Downloads asset bundles from a base URL into persistentDataPath/AssetBundles and loads assets
 * from those cached files. GetAssetBundleBytes finds the names that have no cached file and asks
 * for their sizes with HEAD requests. Its AssetBundleInfo array is what DownloadAssetBundle takes:
 * that method fetches each bundle with GET, writes it to disk and reports progress through the
 * callback. Both run as coroutines on Util.Instance, so their callbacks arrive on later frames.
 * The base URL is joined to a bundle name by plain concatenation, so it needs its trailing
 * separator.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// アセットバンドルのダウンロードとキャッシュ
/// </summary>
public static class AssetBundleManager
{
    public delegate void OnGetBytes(AssetBundleInfo[] assetBundleInfo, string error);
    /// <summary>
    /// For each bundle this is called once before its request with bytes 0, then once after it with
    /// bytes set to the data length, or with an error instead; a last call has isComplete true.
    /// </summary>
    public delegate void OnDownload(ulong bytes, ulong byteSize, int fileIndex, bool isComplete, string error);

    public static bool Initialized { get; private set; }
    public static string AssetBundleDirectoryURL { get; set; }

    /// <summary>
    /// Keyed by bundle name; it also holds a null from a failed LoadFromFile, so that failure is
    /// returned again without retrying until ClearCache.
    /// </summary>
    private static Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

    public static void Initialize(string url, int version)
    {
        // キャッシュはファイルの有無で見るのでバージョンは使わない
        AssetBundleDirectoryURL = url;
        Initialized = true;
    }

    /// <summary>
    /// キャッシュにないアセットバンドルのサイズを調べる
    /// </summary>
    public static void GetAssetBundleBytes(string[] names, OnGetBytes callback)
    {
        Util.Instance.StartCoroutine(GettingBytes(names, callback));
    }

    /// <summary>
    /// アセットバンドルをダウンロードしてキャッシュに保存する
    /// </summary>
    public static void DownloadAssetBundle(AssetBundleInfo[] assetBundleInfo, OnDownload callback)
    {
        Util.Instance.StartCoroutine(Downloading(assetBundleInfo, callback));
    }

    /// <summary>
    /// キャッシュのアセットバンドルからアセットを読み込む (ない場合はnull)
    /// </summary>
    public static T GetAsset<T>(string bundleName, string assetName) where T : Object
    {
        AssetBundle bundle;
        if (!loadedBundles.TryGetValue(bundleName, out bundle))
        {
            string path = GetCachePath(bundleName);
            if (!File.Exists(path))
            {
                return null;
            }
            bundle = AssetBundle.LoadFromFile(path);
            loadedBundles[bundleName] = bundle;
        }

        if (bundle == null)
        {
            return null;
        }
        return bundle.LoadAsset<T>(assetName);
    }

    /// <summary>
    /// キャッシュしたアセットバンドルを削除する
    /// </summary>
    public static void ClearCache()
    {
        loadedBundles.Clear();
        // An empty name makes GetCachePath give the AssetBundles folder itself, so the recursive
        // delete removes every cached bundle.
        string directory = GetCachePath(string.Empty);
        if (Directory.Exists(directory))
        {
            Directory.Delete(directory, true);
        }
    }

    private static IEnumerator GettingBytes(string[] names, OnGetBytes callback)
    {
        List<AssetBundleInfo> infoList = new List<AssetBundleInfo>();
        string error = null;

        foreach (string name in names)
        {
            // Only missing files get a HEAD request; cached names are left out of the result, so
            // if all are cached the callback gets an empty array and a null error.
            if (File.Exists(GetCachePath(name)))
            {
                continue;
            }

            UnityWebRequest request = UnityWebRequest.Head(AssetBundleDirectoryURL + name);
            yield return request.Send();

            // サイズが取れなくても一覧には入れ、ダウンロード時に失敗させる
            AssetBundleInfo info = new AssetBundleInfo(name);
            string length = request.GetResponseHeader("Content-Length");
            string requestError = GetError(request);
            if (requestError != null || string.IsNullOrEmpty(length))
            {
                // The loop goes on to later names, and error keeps only the last failure's
                // message.
                error = requestError ?? "Content-Length がありません : " + name;
            }
            else
            {
                // A header that is not a plain unsigned number makes ulong.Parse throw, which
                // stops the coroutine before the callback runs.
                info.size = ulong.Parse(length);
            }
            infoList.Add(info);
        }

        callback(infoList.ToArray(), error);
    }

    private static IEnumerator Downloading(AssetBundleInfo[] assetBundleInfo, OnDownload callback)
    {
        for (int i = 0; i < assetBundleInfo.Length; i++)
        {
            AssetBundleInfo info = assetBundleInfo[i];
            UnityWebRequest request = UnityWebRequest.Get(AssetBundleDirectoryURL + info.name);
            callback(0, info.size, i, false, null);
            yield return request.Send();

            string error = GetError(request);
            if (error != null)
            {
                callback(0, info.size, i, false, error);
                // Bundles written before the failure stay on disk, so a later GetAssetBundleBytes
                // skips them.
                yield break;
            }

            byte[] data = request.downloadHandler.data;
            string path = GetCachePath(info.name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            callback((ulong)data.Length, info.size, i, false, null);
        }

        // With an empty array this final call has fileIndex -1.
        callback(0, 0, assetBundleInfo.Length - 1, true, null);
    }

    private static string GetError(UnityWebRequest request)
    {
        if (request.isNetworkError)
        {
            return request.error;
        }
        // Any other code counts as an error, including other 2xx codes.
        if (request.responseCode != 200)
        {
            return "HTTP " + request.responseCode;
        }
        return null;
    }

    private static string GetCachePath(string bundleName)
    {
        // A name such as "chara/a" gives a nested path, which is why Downloading creates the
        // directory before writing.
        return Path.Combine(Application.persistentDataPath, "AssetBundles", bundleName);
    }
}
