/*
 * Loads BGPreset additively, fades in, and spawns the user configuration prefab. When the
 * configuration is closed, it marks the app as initialized and fades out to SetupGoggle. The scene
 * that follows SetupGoggle depends on the thumb controller mode and on whether calibration has
 * been done.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UserCofingLauncher : MonoBehaviour
{
    [SerializeField]
    GameObject userConfigPrefab;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // ユーザーコンフィグの前面にBGPresetを出す
        SceneManager.LoadScene("BGPreset", LoadSceneMode.Additive);

        ScreenFadeManager.Instance.FadeIn(0.5f, Color.white, null);

        UserConfig config = Instantiate(userConfigPrefab).GetComponent<UserConfig>();
        // This callback is what closing the configuration triggers, and it drives the scene
        // change.
        config.onCloseConfigEvent = OnCloseUserConfig;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnCloseUserConfig()
    {
        PlayerPrefs.SetInt(GlobalConfig.Keys.INITIALIZED, 1);
        ScreenFadeManager.Instance.FadeOut(0.5f, Color.white, () =>
        {
            // In Move mode without calibration, the route is SetupGoggle, then Calibration, then
            // the title's Top scene. In every other case SetupGoggle leads straight to Top or Top
            // (Elf).
            if(GlobalConfig.Config.GetConfigByThumbCon() == GlobalConfig.Config.ThumbCon.Move
                && !Calibration.calibrated)
            {
                SetupGoggle.nextScene = "Calibration";

                // キャリブレーションのあとの遷移先
                Calibration.nextScene =
                    (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim) ?
                    "Top (Elf)" : "Top";
            }
            else
            {
                SetupGoggle.nextScene =
                    (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim) ?
                    "Top (Elf)" : "Top";
            }

            SceneManager.LoadScene("SetupGoggle");
        });
    }
}
