using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// キャリブレーションシーン
/// </summary>
public class Calibration : MonoBehaviour
{
    /// <summary>
    /// キャリブレーション後の遷移先
    /// </summary>
    public static string nextScene;
    /// <summary>
    /// キャリブレーション済み
    /// </summary>
    public static bool calibrated = false;

    /// <summary>
    /// キャリブレーション完了ボタン
    /// </summary>
    public void OnNext()
    {
        calibrated = true;
        SceneManager.LoadScene(nextScene);
    }
}
