/*
 * Runs the configuration screen: a general menu that shows the current choice for each section,
 * sub-menus built from toggle groups, and dialogs for links, info, bonus codes and clearing the
 * cache. Start restores every toggle from PlayerPrefs and fills the general menu rows before
 * fading the menu in. ToggleController.initialized is set only after all toggles are restored, so
 * restoring them plays no sound. Menus are swapped by cross-fading CanvasGroups. Saving a section
 * refreshes its row, closes the sub-menu and applies anti-aliasing. Closing fades the menu out,
 * calls onCloseConfigEvent and destroys this object.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class UserConfig : ConfigManager
{
    public delegate void OnCloseConfig();
    public delegate void OnOpenConfig();

    [SerializeField]
    CanvasGroup generalMenuCanvas;

    [SerializeField]
    MenuItem[] generalMenuItems;

    [SerializeField]
    Transform[] contentsMenuItems;

    [SerializeField]
    CanvasGroup vgInfoBG;

    [SerializeField]
    Transform vgInfoAlertBody;

    [SerializeField]
    Image vgMainImage;

    [SerializeField]
    Sprite[] vgMainImageSprites;

    /// <summary>
    /// Holds the row that UpdateGeneralMenu refreshes when it is called without an index.
    /// OnOpenMenu sets it.
    /// </summary>
    int currentMenuIndex;

    public OnOpenConfig onOpenConfigEvent;
    public OnCloseConfig onCloseConfigEvent;

    /// <summary>
    /// Represents one general menu row. Its image and text are overwritten with the logo and label
    /// of the selected toggle.
    /// </summary>
    [System.Serializable]
    public class MenuItem
    {
        public string label;
        public Image image;
        public Text text;
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
        // Initialize runs before OnOpen, so the toggles and rows are already correct when the menu
        // starts fading in.
        Initialize();
        OnOpen();

        //mainメニュー表示
        vgMainImage.sprite = vgMainImageSprites[(int)AppBuildSettings.ActiveTitle];
    }

    protected override void Update()
    {
        base.Update();
    }

    void OpenConfigMenu(int index)
    {
        // The index is stored in configIndex so that CloseConfigMenu and OnSaveConfig know which
        // section is open.
        configIndex = index;
        CanvasGroup targetCg = configContents[index];
        SwitchMenu(generalMenuCanvas, targetCg);
    }

    void CloseConfigMenu()
    {
        CanvasGroup targetCg = configContents[configIndex];
        SwitchMenu(targetCg, generalMenuCanvas);
    }

    /// <summary>
    /// The outgoing group stops taking input at once and fades to 0 over 0.25 s. The incoming group
    /// then fades to 1 over 0.25 s and only accepts input after that, so nothing is clickable
    /// during the 0.5 s swap.
    /// </summary>
    void SwitchMenu(CanvasGroup offCg, CanvasGroup onCg)
    {
        offCg.interactable = false;
        offCg.blocksRaycasts = false;

        DOTween.To(
            () =>
            {
                return offCg.alpha;
            },
            (alpha) =>
            {
                offCg.alpha = alpha;
            },
            0f, 0.25f
        ).OnComplete(() =>
        {
            DOTween.To(
                () =>
                {
                    return onCg.alpha;
                },
                (alpha) =>
                {
                    onCg.alpha = alpha;
                },
                1f, 0.25f
            ).OnComplete(() =>
            {
                onCg.interactable = true;
                onCg.blocksRaycasts = true;
            });
        });
    }

    void Initialize()
    {
        // The key order must match contentsMenuItems and generalMenuItems: index 0 is VR mode, 1
        // is thumb controller and 2 is graphics.
        string[] configKeys = { "key_config_vrmode", "key_config_thumbcon", "key_config_graphics" };

        for (int i = 0; i < configKeys.Length; i++)
        {
            Transform content = contentsMenuItems[i];
            // A key that has never been saved reads as 0, so the first toggle of that section is
            // switched on.
            int savedIndex = PlayerPrefs.GetInt(configKeys[i]);

            Debug.Log(savedIndex);

            ExToggle[] toggles = content.GetComponentsInChildren<ExToggle>();

            //各種toggleを初期化
            for (int j = 0; j < toggles.Length; j++)
            {
                // For example, a saved value of 2 turns on only the third toggle. A value past the
                // toggle count leaves every toggle off.
                toggles[j].isOn = savedIndex == j;
            }

            //項目の表示を更新
            UpdateGeneralMenu(i);
        }

        //全toggleのisOn確定後に効果音再生可能となる
        ToggleController.initialized = true;
    }

    void UpdateGeneralMenu(int index = -1)
    {
        // A negative index, which is the default, selects the section last opened through
        // OnOpenMenu.
        int targetIndex = index < 0 ? currentMenuIndex : index;
        Transform targetContents = contentsMenuItems[targetIndex];

        //現在の選択状態を取得する
        Sprite image = null;
        string label = string.Empty;

        // Only direct children are checked, and each one needs an ExToggle. The first toggle that
        // is on supplies the logo and label.
        foreach (Transform contentsButton in targetContents)
        {
            ExToggle toggle = contentsButton.GetComponent<ExToggle>();

            //選択状態ならロゴとラベルを取得する
            if (toggle.isOn)
            {
                image = toggle.logo.sprite;
                label = toggle.label.text;
                break;
            }
        }

        //一般メニューのロゴ、ラベルを登録内容に更新する
        generalMenuItems[targetIndex].image.sprite = image;
        // If no toggle is on, the row gets a null sprite and an empty label.
        generalMenuItems[targetIndex].text.text = label;
    }

    public override void OnSaveConfig()
    {
        base.OnSaveConfig();

        // The tutorial prompt is offered only when the section being saved is ThumbCon.
        if (configIndex == (int)GlobalConfig.Config.Section.ThumbCon)
        {
            CheckThumConTutorial();
        }

        // Without an index, this refreshes the row for currentMenuIndex, which is the open section
        // when it was opened through OnOpenMenu.
        UpdateGeneralMenu();
        CloseConfigMenu();

        // The graphics setting's integer value is doubled to give the MSAA sample count. For
        // example, 0 gives 0 (off), 1 gives 2 and 2 gives 4.
        QualitySettings.antiAliasing = ((int)GlobalConfig.Config.GetConfigByGraphics() * 2);
    }

    public void OnOpen()
    {
        // Input is enabled only once the fade reaches 1, and onOpenConfigEvent fires at that point
        // if it has been set.
        DOTween.To(
            () =>
            {
                return generalMenuCanvas.alpha;
            },
            (alpha) =>
            {
                generalMenuCanvas.alpha = alpha;
            },
            1f, 0.25f
        ).OnComplete(() =>
        {
            generalMenuCanvas.interactable = true;
            generalMenuCanvas.blocksRaycasts = true;

            if (onOpenConfigEvent != null) onOpenConfigEvent();
        });
    }

    public void OnClose()
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        // Input is cut before the fade starts, so no button can fire while the menu closes.
        generalMenuCanvas.interactable = false;
        generalMenuCanvas.blocksRaycasts = false;

        DOTween.To(
            () =>
            {
                return generalMenuCanvas.alpha;
            },
            (alpha) =>
            {
                generalMenuCanvas.alpha = alpha;
            },
            0f, 0.25f
        ).OnComplete(() =>
        {

            // onCloseConfigEvent is invoked without a null check, so it must be assigned before
            // OnClose runs. The screen destroys itself right after invoking it.
            onCloseConfigEvent();

            Destroy(gameObject);

        });
    }

    public void OnOpenMenu(int index)
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        currentMenuIndex = index;
        // currentMenuIndex is set first, so a later save refreshes this section's row.
        OpenConfigMenu(index);
    }

    public void OnCloseMenu()
    {
        SoundManager.Instance.PlaySE("se_cancel", string.Empty);
        CloseConfigMenu();
    }

    public void OnQandA()
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        // The browser opens only on a positive answer; declining closes the prompt with no other
        // effect.
        AlertManager.Instance.ShowSelectableAlert(
            "Q&Aページへ移動しますか？\n(ブラウザアプリが起動します)", "はい", "いいえ", (p) =>
            {
                if (p)
                {
                    Application.OpenURL("https://www.vrfigure.example/digital/vr_faq.php?app=vr-title");
                }
            });
    }

    public void OnVGSite()
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        AlertManager.Instance.ShowSelectableAlert(
            "VIRTUAL GATE特設サイトへ移動しますか？\n(ブラウザアプリが起動します)", "はい", "いいえ", (p) =>
            {
                if (p)
                {
                    Application.OpenURL("http://lp.vrgate.example/campaign/vr-title/");
                }
                else
                {
                    // Declining this link opens the in-app info panel instead of the browser.
                    OnOpenVGInfo();
                }
            });
    }

    public void OnThumbConInfo()
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        AlertManager.Instance.ShowSelectableAlert(
            "さむコンについてのページへ移動しますか？\n(ブラウザアプリが起動します)", "確認", "はい", "いいえ", (p) =>
            {
                if (p)
                {
                    Application.OpenURL("https://www.vrfigure.example/lab/thumbcon.php");
                }
            });
    }

    public void OnOpenVGInfo()
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        // The panel is activated and then reset to 90% scale and zero alpha, so every opening
        // grows and fades in from the same starting state.
        vgInfoBG.gameObject.SetActive(true);

        vgInfoAlertBody.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        vgInfoBG.alpha = 0f;

        vgInfoAlertBody.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutExpo);

        DOTween.To(
            () =>
            {
                return vgInfoBG.alpha;
            },
            (alpha) =>
            {
                vgInfoBG.alpha = alpha;
            },
            1f, 0.25f
        );
    }

    public void OnCloseVGInfo()
    {
        // The panel is reset to fully shown, then shrinks back to 90% while fading out over 0.25
        // s. The object is deactivated only when the scale tween completes.
        vgInfoAlertBody.localScale = Vector3.one;
        vgInfoBG.alpha = 1f;

        vgInfoAlertBody.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.25f).SetEase(Ease.OutExpo).OnComplete(() =>
        {
            vgInfoBG.gameObject.SetActive(false);
        });

        DOTween.To(
            () =>
            {
                return vgInfoBG.alpha;
            },
            (alpha) =>
            {
                vgInfoBG.alpha = alpha;
            },
            0f, 0.25f
        );
    }

    public void OnOpenInputCode()
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        AlertManager.Instance.ShowTextInputAlert("特典コードを入力してください(半角英数字)", "特典コード",
            (p, t) =>
            {
                if (p)
                {
                    // The active title sets the kbn query value: SagiriCasual is 1, SagiriSwim is
                    // 2, ElfSwim is 3 and any other title is 0.
                    int kubun = 0;
                    switch (AppBuildSettings.ActiveTitle)
                    {
                        case AppBuildSettings.AppTitleList.SagiriCasual:
                            kubun = 1;
                            break;
                        case AppBuildSettings.AppTitleList.SagiriSwim:
                            kubun = 2;
                            break;
                        case AppBuildSettings.AppTitleList.ElfSwim:
                            kubun = 3;
                            break;
                    }

                    string host = "https://api.vrserial.example/cereal/api_cereal_check2.php";
                    // The entered code is URL-escaped, so spaces or symbols in it cannot break the
                    // query string.
                    string url = host
                        + "?kbn="
                        + kubun
                        + "&code="
                        + UnityWebRequest.EscapeURL(t);

                    Util.Instance.GetAPIAccess(
                        url,
                        (www) =>
                        {
                            Debug.Log("www result :" + www.text);

                            string result = string.Empty;
                            // title is never assigned, so the result alert is shown with an empty
                            // title.
                            string title = string.Empty;
                            // A response of "1" unlocks the extra figure by setting a PlayerPrefs
                            // flag, and "2" reports a code that was already used. Any other body,
                            // including an empty one, reports a wrong code.
                            switch (www.text)
                            {
                                case "1":
                                    result = "限定VRフィギュアが追加されました！";

                                    //限定VRフィギュアを解放
                                    PlayerPrefs.SetInt("key_unlock_extra_figure", 1);

                                    break;
                                case "2":
                                    result = "入力済みの特典コードです";
                                    break;
                                default:
                                    result = "特典コードが間違っています";
                                    break;
                            }

                            // The result alert is shown after a 0.5 s wait.
                            Util.Instance.WaitTime(0.5f, () =>
                            {
                                AlertManager.Instance.ShowConfirmationAlert(result, title, "確認", null);
                            });
                        });
                }
            }
        );
    }

    public void OnClearCache()
    {
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);

        AlertManager.Instance.ShowSelectableAlert(
            "アプリ内のキャッシュを削除します。\nキャッシュの削除を行うと次回のアプリ起動時に\n再度データのダウンロードが行われます。", "キャッシュの削除", "削除する", "キャンセル",
            (p) =>
            {
                if (p)
                {
                    // The only action taken is deleting the a_new_ab_dl_system_flag key. That
                    // happens in the callback of the completion message, not at the moment
                    // deletion is chosen.
                    Util.Instance.WaitTime(0.3f, () =>
                    {
                        AlertManager.Instance.ShowConfirmationAlert(
                            "キャッシュを削除しました。\nアプリを再起動すると新しく\nデータがダウンロードされます。", "OK",
                            (q) =>
                            {
                                PlayerPrefs.DeleteKey("a_new_ab_dl_system_flag");
                            });
                    });
                }
            });
    }

    void CheckThumConTutorial()
    {
        // No prompt appears when the mode is None. For other modes, answering yes fades out to
        // SetupGoggle, which then leads to the Tutorial.
        if (GlobalConfig.Config.GetConfigByThumbCon() != GlobalConfig.Config.ThumbCon.None)
        {
            AlertManager.Instance.ShowSelectableAlert(
               "さむコンのチュートリアルを確認しますか？", "チュートリアル", "はい", "いいえ",
               (p) =>
               {
                   if (p)
                   {
                       // Sets the same initialized flag that the launcher writes, before leaving
                       // the configuration screen.
                       PlayerPrefs.SetInt(GlobalConfig.Keys.INITIALIZED, 1);
                       ScreenFadeManager.Instance.FadeOut(0.5f, Color.black, () =>
                       {
                           // グラス装着のチュートリアルへ
                           if (GlobalConfig.Config.GetConfigByThumbCon() == GlobalConfig.Config.ThumbCon.ThumbCon)
                           {
                               SetupGoggle.nextScene = "Tutorial";
                               // In ThumbCon mode the tutorial leads straight to the title's Top
                               // scene.
                               TCVRTutorial.nextScene =
                                   AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim ?
                                   "Top (Elf)" : "Top";
                           }

                           // 常時移動のチュートリアルへ
                           else if (GlobalConfig.Config.GetConfigByThumbCon() == GlobalConfig.Config.ThumbCon.Move)
                           {
                               SetupGoggle.nextScene = "Tutorial";

                               // キャリブレーションが済んでいない場合は、そちらへの遷移を設定
                               Calibration.nextScene =
                                   AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim ?
                                   "Top (Elf)" : "Top";

                               // In Move mode the tutorial leads to Calibration unless calibration
                               // is already done, and Calibration then leads to Top. The full
                               // route is Tutorial, then Calibration, then Top.
                               if (Calibration.calibrated)
                               {
                                   TCVRTutorial.nextScene =
                                       AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim ?
                                       "Top (Elf)" : "Top";
                               }
                               else
                               {
                                   TCVRTutorial.nextScene = "Calibration";
                               }
                           }

                           // For any mode other than the two handled above, the next scene values
                           // keep whatever they were before.
                           SceneManager.LoadScene("SetupGoggle");
                       });
                   }
               });
        }
    }
}
