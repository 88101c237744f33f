/*
 * Plays the opening notice screen as a chain of DOTween fades that shows three notice images in
 * turn, then either loads the initial configuration scene on top or reveals the start button. The
 * PlayerPrefs key key_initialized decides that branch and whether the config button appears at
 * all. The skip and user-config handlers act on all running tweens at once, and OnTransition leads
 * to the goggle setup scene with its follow-up scene set by title and controller mode.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
public class Attentions : MonoBehaviour
{

    #region UI
    [Header("*UI")]
    [SerializeField]
    CanvasGroup attentoionsCg;
    [SerializeField]
    Image[] attentions;

    [SerializeField]
    Sprite[] elfAttentionSprites;

    [SerializeField]
    GameObject userConfigPrefab;
    [SerializeField]
    Canvas mainCanvas;

    [SerializeField]
    GameObject configButton;
    [SerializeField]
    Button startButton;
    #endregion

    void Awake()
    {
    }

    void Start()
    {
        // Users who already finished the initial setup get the config button immediately.
        if(PlayerPrefs.GetInt("key_initialized") == 1)
        {
            configButton.SetActive(true);
        }

        #region エルフ用スプライト切り替え
        if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
        {
            // elfAttentionSprites needs at least as many entries as attentions.
            for(int i = 0; i < attentions.Length; i++)
            {
                attentions[i].sprite = elfAttentionSprites[i];
            }
        }
        #endregion
        // Order: group fades in over 1 second, image 0 fades out after 3 seconds, image 1 fades
        // in, then out after 3 more seconds, then image 2 fades in.
        DOTween.To(() => attentoionsCg.alpha, (alpha) => attentoionsCg.alpha = alpha, 1f, 1f).OnComplete(() =>
        {
            DOTween.ToAlpha(() => attentions[0].color, (color) => attentions[0].color = color, 0, 1f).SetDelay(3f).OnComplete(() =>
            {
                DOTween.ToAlpha(() => attentions[1].color, (color) => attentions[1].color = color, 1f, 1f).OnComplete(() =>
                {

                    DOTween.ToAlpha(() => attentions[1].color, (color) => attentions[1].color = color, 0f, 1f).SetDelay(3f).OnComplete(()=>{

                        DOTween.ToAlpha(() => attentions[2].color, (color) => attentions[2].color = color, 1f, 1f).OnComplete(()=>{
                            if (PlayerPrefs.GetInt("key_initialized") == 0)
                            {
                                DOTween.To(() => attentoionsCg.alpha, (alpha) => attentoionsCg.alpha = alpha, 0f, 1f).SetDelay(3f).OnComplete(() =>
                                {
                                    // Loaded additively, so this scene stays loaded beneath the
                                    // initial configuration scene.
                                    SceneManager.LoadScene("InitialConfig", LoadSceneMode.Additive);

                                });
                            }
                            else
                            {
                                startButton.gameObject.SetActive(true);
                            }
                        });
                    });
                });
            });
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnTransition()
    {
        ScreenFadeManager.Instance.FadeOut(0.5f, Color.white, () =>
        {

            if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
            {
                SetupGoggle.nextScene = "Top (Elf)";
            }
            else
            {
                SetupGoggle.nextScene = "Top";
            }

            // In Move mode the route becomes SetupGoggle, then Calibration, then the title's top
            // scene.
            if(GlobalConfig.Config.GetConfigByThumbCon() == GlobalConfig.Config.ThumbCon.Move)
            {
                if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
                {
                    Calibration.nextScene = "Top (Elf)";
                }
                else
                {
                    Calibration.nextScene = "Top";
                }
                SetupGoggle.nextScene = "Calibration";
            }

            SceneManager.LoadScene("SetupGoggle");
        });
    }

    public void OnSkipTween()
    {
        // Passing true fires the OnComplete callbacks of the completed tweens, which advance the
        // Start chain.
        DG.Tweening.DOTween.CompleteAll(true);
    }

    public void OnOpenUserConfig()
    {
        // Toggles the pause state of every tween, freezing the notice sequence while the config is
        // open; OnCloseUserConfig toggles it back, so the two must stay paired.
        DOTween.TogglePauseAll();
        mainCanvas.enabled = false;

        var userConfig = Instantiate(userConfigPrefab).GetComponent<UserConfig>();
        userConfig.onCloseConfigEvent = OnCloseUserConfig;

    }

    void OnCloseUserConfig()
    {
        DOTween.TogglePauseAll();
        mainCanvas.enabled = true;
    }
}
