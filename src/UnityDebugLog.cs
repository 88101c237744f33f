/*
 * Turns off all Debug.Log output at application start, before the first scene loads.
 */
using UnityEngine;

public class UnityDebugLog : MonoBehaviour
{
    /// <summary>
    /// Debug.Log出力制御
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void DebugLogSetting()
    {
        Debug.unityLogger.logEnabled = false;
    }
}
