/*
 * Shows a download screen that fetches the asset bundles listed for the active app title after the
 * user confirms the total size. Initialize reads a comma-separated list of bundle names from a
 * Resources text asset chosen by the title, and points AssetBundleManager at a URL built from the
 * base directory, the title number and the version. ChcekAssetBundleBytes asks the manager for the
 * bundle sizes, stores the returned info and adds the sizes into totalBytes, raising isChecking
 * until its callback runs. StartDownload runs the Downloading coroutine, which reads that info, so
 * the check has to be started first. The coroutine waits for the check, shows a confirmation
 * alert, and drives the progress bar and counters from the download callback until it reports
 * completion or an error.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AssetBundleDownloader : MonoBehaviour
{
    /// <summary>
    /// Receives true when the download finished, was skipped by the debug flag or had nothing to
    /// fetch, and false on an error or an empty name list.
    /// </summary>
    public delegate void OnComplete (bool isSuccess);
         
    [Header("UI Contens")]
    [SerializeField] private GameObject body;
    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Image progressBar;
    [SerializeField] private Text progressPer;
    [SerializeField] private Text progressTask;
    [SerializeField] private Text downloadState;
    [SerializeField] private Text tipsText;
    [SerializeField] private GameObject progressObj;
    [SerializeField] private GameObject completeObj;
    [SerializeField] private GameObject tipsObj;
    [SerializeField] private Transform appLogo;
    [SerializeField] private string editorVersion = "1.0.0";

    [Header("DEBUG")]
    [SerializeField] private bool skipDownload = false;

    /// <summary>
    /// Base address; Initialize appends "&lt;title number&gt;/&lt;version&gt;/Android/" to it.
    /// </summary>
    private string directoryURL = "https://assets.example/apps/viewer/abs/";

    /// <summary>
    /// Filled by Initialize; StartDownload and ChcekAssetBundleBytes both read it, so Initialize
    /// must run first.
    /// </summary>
    private string[] bundleNames;
    private AssetBundleInfo[] assetBundleInfo = null;
    /// <summary>
    /// Sum of the sizes reported by the check callback, used as the denominator of the progress
    /// percentage and in the confirmation text.
    /// </summary>
    private ulong totalBytes = 0;
    /// <summary>
    /// True from the start of the size request until its callback runs; Downloading polls it every
    /// frame.
    /// </summary>
    private bool isChecking = false;

    public void Initialize ()
    { 
        string labelPath = "ABLabels/";
        // A title not listed here leaves labelPath as "ABLabels/".
        switch (AppBuildSettings.ActiveTitle)
        {
            case AppBuildSettings.AppTitleList.SagiriCasual:
                labelPath += "SagiriCasual";
                break;
            case AppBuildSettings.AppTitleList.SagiriSwim:
                labelPath += "SagiriSwim";
                break;
            case AppBuildSettings.AppTitleList.ElfSwim:
                labelPath += "Elf";
                break;
        }

        string content = Resources.Load<TextAsset>(labelPath).text;

        // Strips platform newline sequences so a name list wrapped across lines joins up before it
        // is split on commas.
        content = content.Replace(System.Environment.NewLine, string.Empty);
        bundleNames = content.Split(',');

        string uniVersion =  UniVersionManager.GetVersion();
        // The title's enum value becomes a path segment; for a value of 2 the directory is the
        // base URL plus "2/" + version + "/Android/".
        string title = ((int) AppBuildSettings.ActiveTitle).ToString() + "/";

        string directory = directoryURL + title + uniVersion + "/Android/";
        // The first call initializes the manager with the directory; later calls only swap the URL
        // when the computed directory differs from the manager's current one.
        if (!AssetBundleManager.Initialized)
        {
            AssetBundleManager.Initialize(directory, 1);
        }
        else
        {
            if (directory != AssetBundleManager.AssetBundleDirectoryURL && directoryURL != string.Empty)
            {
                Debug.Log("AssetBundleDirectory URL更新");
                AssetBundleManager.AssetBundleDirectoryURL = directory;
            }
        }
    }


    public void StartDownload (OnComplete onComplete)
    { 
        // Debug path: hides the screen and reports success without touching the network.
        if (skipDownload)
        {
            Close ();
            onComplete(true);
            return;
        }

        if (bundleNames.Length <= 0)
        {
            Debug.LogError ("アセットバンドル名が設定されていません。");
            onComplete(false);
            return;
        }
        StartCoroutine (Downloading (onComplete));
    }

    public void ChcekAssetBundleBytes ()
    { 
        Debug.Log("ダウンロードチェック");
        isChecking = true;
        // The callback fires later, so totalBytes and assetBundleInfo are only valid once
        // isChecking is false again.
        AssetBundleManager.GetAssetBundleBytes (bundleNames, (AssetBundleInfo[] abInfo, string e) => {
            assetBundleInfo = abInfo;

            foreach (AssetBundleInfo item in abInfo) {
                this.totalBytes += item.size;
            }

            Debug.Log("バイツ : " + this.totalBytes);
            isChecking = false;
            Debug.Log ("aaa : " + abInfo.Length + " vs " + bundleNames.Length); 
        }); 
    }

    private IEnumerator Downloading (OnComplete onComplete)
    {
        // Starts from the "checking" state, with the tips text showing and the progress and
        // complete panels hidden.
        Show();

        if (progressObj.activeSelf)
        {
            progressObj.SetActive(false);
        }

        if (completeObj.activeSelf)
        {
            completeObj.SetActive(false);
        }

        if (!tipsObj.activeSelf)
        {
            tipsObj.SetActive(true);
        }

        tipsText.text = "必要なデータをチェックしています...";
        progressBar.fillAmount = 0;
        progressPer.text = "0%";
        progressTask.text = "0/0";

        // Yields one frame at a time until the size callback clears isChecking.
        while (isChecking)
        {
            yield return null;
        }

        // An empty info array means nothing needs downloading, so the screen closes and success is
        // reported at once.
        if (assetBundleInfo.Length > 0)
        {
            // The alert callback starts the download whatever value isPositive holds.
            AlertManager.Instance.ShowConfirmationAlert(Util.GetByteFormat(totalBytes) + "のデータをダウンロードします。\nモバイル回線の場合は通信料にご注意ください。", "ダウンロード",
            (bool isPositive) =>
            {
                // The logo slides to local Y 135 over 0.5 seconds, and the progress panel appears
                // only after that.
                appLogo.DOLocalMoveY(135f, 0.5f).OnComplete(() => {

                    // These locals are captured by the progress callback and persist across all of
                    // its calls for this download.
                    ulong downloadedBytes = 0;
                    ulong prevBytes = 0;

                    if (!progressObj.activeSelf)
                    {
                        progressObj.SetActive(true);
                    }

                    if (completeObj.activeSelf)
                    {
                        completeObj.SetActive(false);
                    }

                    if (tipsObj.activeSelf)
                    {
                        tipsObj.SetActive(false);
                    }

                    AssetBundleManager.DownloadAssetBundle(assetBundleInfo, (ulong bytes, ulong byteSize, int fileIndex, bool isComplete, string error) =>
                    {
                        // On an error, failure is reported and the tips text shows the failure
                        // message instead of the progress bar.
                        if (!string.IsNullOrEmpty(error))
                        {
                            onComplete(false);
                            progressObj.SetActive(false);
                            completeObj.SetActive(false);
                            tipsObj.SetActive(true);
                            tipsText.text = "データのダウロードに失敗しました。";
                        } 
                        else if (isComplete)
                        {
                            progressObj.SetActive(false);
                            completeObj.SetActive(true);
                            tipsObj.SetActive(false);

                            // The complete panel stays up for 2 seconds before the screen closes
                            // and success is reported.
                            Util.Instance.WaitTime(2f, () => {
                                Close();
                                onComplete(true);
                            });

                        }
                        else
                        {
                            // The reported bytes fall when a new file starts, so the baseline
                            // resets; for example, 300 then 800 adds 300 then 500, and a next file
                            // reporting 100 adds 100.
                            if (prevBytes > bytes)
                            {
                                prevBytes = 0;
                            }

                            downloadedBytes += (bytes - prevBytes);

                            // For example, 500 of 2000 bytes gives 0.25, shown as "25%".
                            float percent = (float) downloadedBytes / totalBytes;

                            progressBar.fillAmount = percent;
                            // The cast truncates, so 0.999 shows as 99%.
                            int per = (int) (percent * 100);
                            progressPer.text = per + "%";
                            int bundleCount = assetBundleInfo.Length;
                            // fileIndex is zero-based; index 0 of 3 bundles shows as "1/3".
                            int current = fileIndex + 1;
                            progressTask.text = current + "/" + bundleCount;

                            prevBytes = bytes;
                        }
                    });
                });
            });
        }
        else
        {
            Close();
            onComplete(true);
        }

        // This runs once the alert is up or the empty case has been handled; it does not wait for
        // the download to finish.
        Debug.Log("ダウンロードが必要なファイルの合計ファイルサイズ : " + totalBytes);
    }

    private void Show ()
    {
        // Resets to transparent before activating, so every opening fades in over 0.25 seconds.
        canvasGroup.alpha = 0;
        body.SetActive (true);
        DOTween.To (() => canvasGroup.alpha, (float alpha) => canvasGroup.alpha = alpha, 1f, 0.25f);
    }

    private void Close ()
    {
        canvasGroup.alpha = 1;
        // The body is deactivated only when the 0.25-second fade-out ends.
        DOTween.To (() => canvasGroup.alpha, (float alpha) => canvasGroup.alpha = alpha, 0f, 0.25f).OnComplete (() => body.SetActive (false));
    }
}
