/*
 * Turns XR on only when the VR mode is Both, fades in from white over 0.5 seconds, and OnNext
 * loads nextScene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

/// <summary>
/// ゴーグル装着シーン
/// </summary>
public class SetupGoggle : MonoBehaviour
{
    /// <summary>
    /// 装着後の遷移先
    /// </summary>
    public static string nextScene;

    private void Start()
    {
        // VRモード設定の反映
        XRSettings.enabled = GlobalConfig.Config.GetConfigByVRMode() == GlobalConfig.Config.VRMode.Both;

        ScreenFadeManager.Instance.FadeIn(0.5f, Color.white, null);
    }

    /// <summary>
    /// 装着完了ボタン
    /// </summary>
    public void OnNext()
    {
        SceneManager.LoadScene(nextScene);
    }
}
