/*
 * Shows the attentions object at once when the saved flag marks a finished download; otherwise it
 * clears the bundle cache and downloads again, setting the flag only on success.
 */
using UnityEngine;

/// <summary>
/// 起動シーン: データのダウンロード後に注意画面を出す
/// </summary>
public class Launcher : MonoBehaviour
{
    private const string DOWNLOADED_KEY = "a_new_ab_dl_system_flag";

    [SerializeField]
    private AssetBundleDownloader downloader = null;
    [SerializeField]
    private GameObject attentions = null;

    private void Start()
    {
        GlobalConfig.Config.UpdateTimeZone();
        downloader.Initialize();

        if (PlayerPrefs.GetInt(DOWNLOADED_KEY) == 1)
        {
            attentions.SetActive(true);
            return;
        }

        // フラグがない (初回、またはキャッシュ削除後) ときはキャッシュを消してダウンロードし直す
        AssetBundleManager.ClearCache();
        downloader.ChcekAssetBundleBytes();
        // On failure nothing is shown and the flag stays unset, so the next start downloads again.
        downloader.StartDownload((bool isSuccess) =>
        {
            if (isSuccess)
            {
                PlayerPrefs.SetInt(DOWNLOADED_KEY, 1);
                attentions.SetActive(true);
            }
        });
    }
}
