/*
 * Runs the figure viewing scene: Start shows the single figure whose id matches the configured
 * figure index within the content set for the active title, tints its light and shows the room for
 * the configured time zone. It then places the player, either by aligning the headset over a stand
 * position in Move mode or by putting the camera rig at the first look point, and moves the menu
 * to the figure's menu anchor. SetPlayerPosition later teleports the rig between look points, and
 * PlayVoice plays the selected figure's voice.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
public class Figures : MonoBehaviour
{

    [SerializeField]
    Transform player;
    [SerializeField]
    Transform cameraRig;
    [SerializeField]
    Camera playerCamera;
    [SerializeField]
    CanvasGroup menuCanvasGroup;

    [SerializeField]
    MenuCollectionFigures menuCollection;
    [SerializeField]
    SceneContent[] sceneContents;

    [SerializeField]
    GlobalConfig.Environment[] environments;

    [SerializeField]
    Transform playerStandPosition;

    [System.Serializable]
    public class Figure {
        public string name;
        public int figureId;
        public GameObject figure;
        public AudioSource voicePlayer;
        public Light figureLight;
        public Transform lookPoints;
        public Transform menuPosition;
    }

    [System.Serializable]
    public class SceneContent{
        public AppBuildSettings.AppTitleList appTitle;
        public Figure[] figures;
    }

    SceneContent sceneContent;

    Transform lookPoints;
    Transform menuPosition;

    #region DEBUG
    [Header("DEBUG MODE")]
    [SerializeField]
    bool debugMode;
    [SerializeField]
    int debugFigureId;
    [SerializeField]
    GlobalConfig.Config.TimeZoneList debugTimeZone;
    #endregion

    private void Awake()
    {
        if (debugMode)
        {
            GlobalConfig.Config.figureIndex = debugFigureId;
            GlobalConfig.Config.TimeZone = debugTimeZone;
        }
    }

    void Start()
    {

        switch (GlobalConfig.Config.GetConfigByThumbCon())
        {
            case GlobalConfig.Config.ThumbCon.None:
                TCVRBehaviour.Instance.ThumbConEnabled = false;
                break;
            case GlobalConfig.Config.ThumbCon.ThumbCon:
                TCVRBehaviour.Instance.ThumbConEnabled = true;
                TCVRBehaviour.Instance.VerticalMoveEnabled = true;
                TCVRBehaviour.Instance.HorizontalMoveEnabled = true;
                break;
            case GlobalConfig.Config.ThumbCon.Move:
                TCVRBehaviour.Instance.ThumbConEnabled = true;
                TCVRBehaviour.Instance.VerticalMoveEnabled = false;
                TCVRBehaviour.Instance.HorizontalMoveEnabled = false;
                break;
        }

        menuCollection.Initialize();

        BlinkFadeManager.Instance.FadeIn(0.5f, null);

        #region シーンのコンテンツのアクティブ化
        // The first content set for the active title is used; one must exist, since the figure
        // loop below reads it.
        foreach (SceneContent sc in sceneContents)
        {
            if (sc.appTitle == AppBuildSettings.ActiveTitle)
            {
                sceneContent = sc;
                break;
            }
        }

        foreach (Figure f in sceneContent.figures)
        {
            // Only the figure whose id equals the configured index is shown; its look points and
            // menu anchor are stored for placement below and must be found, as both are used
            // unconditionally.
            if (f.figureId == GlobalConfig.Config.figureIndex)
            {
                f.figure.SetActive(true);
                // environments is indexed by the time zone's enum value, so its order must follow
                // the TimeZoneList declaration.
                f.figureLight.color = environments[(int)GlobalConfig.Config.TimeZone].lightColor;
                lookPoints = f.lookPoints;
                menuPosition = f.menuPosition;
            }
            else {
                f.figure.SetActive(false);
            }
        }
        #endregion
        #region 環境対応
        // All rooms are hidden first, then only the configured time zone's room is shown.
        foreach(GlobalConfig.Environment e in environments)
        {
            e.room.SetActive(false);
        }
        environments[(int)GlobalConfig.Config.TimeZone].room.SetActive(true);

        #endregion 環境対応

        // Move mode subtracts the camera's horizontal offset from the player so the headset stands
        // over the stand point; height is untouched.
        if (GlobalConfig.Config.GetConfigByThumbCon() == GlobalConfig.Config.ThumbCon.Move)
        {
            // playerの位置合わせ
            player.position = playerStandPosition.position;
            player.rotation = playerStandPosition.rotation;
            var diff = playerCamera.transform.position - player.position;
            player.position = new Vector3(player.position.x - diff.x, player.position.y, player.position.z - diff.z);
        }
        else
        {
           // Other modes put the camera rig at the first look point; the look points are shown
           // only when the thumb controller is off.
           cameraRig.position = lookPoints.GetChild(0).position;
           cameraRig.rotation = lookPoints.GetChild(0).rotation;
            if (GlobalConfig.Config.GetConfigByThumbCon() == GlobalConfig.Config.ThumbCon.None)
            {
                lookPoints.gameObject.SetActive(true);
            }
            else
            {
                lookPoints.gameObject.SetActive(false);
            }
        }

        // 配置オブジェクトの位置合わせ
        menuCanvasGroup.transform.position = menuPosition.position;
        menuCanvasGroup.transform.rotation = menuPosition.rotation;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BlinkFadeManager.Instance.FadeOut(0.5f, () =>
            {
                if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Top (Elf)");
                }
                else
                {
                    UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
                }
            });
        }
    }

    #region Player
    /// <summary>
    /// Teleports the rig behind a 0.1 second blink; the raycaster stays disabled until the jump is
    /// done, so no gaze selection happens mid-transition.
    /// </summary>
    public void SetPlayerPosition(Transform lookPoint)
    {
        VRBaseRaycaster.Instance.enabled = false;
        BlinkFadeManager.Instance.FadeOut(0.1f, () =>
        {
            cameraRig.position = lookPoint.position;
            cameraRig.rotation = lookPoint.rotation;
            BlinkFadeManager.Instance.FadeIn(0.5f, null);
            VRBaseRaycaster.Instance.enabled = true;
        });
    }
    #endregion

    #region UI
    public void ReturnTitle()
    {
        BlinkFadeManager.Instance.FadeOut(0.5f, () =>
        {
            if (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Top (Elf)");
            }
            else
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("Top");
            }
        });
    }

    public void ShowMenu(bool isShow)
    {
        if (isShow)
        {
            DOTween.To(() => menuCanvasGroup.alpha, (alpha) => menuCanvasGroup.alpha = alpha, 1f, 0.25f);

        }
        else
        {
            DOTween.To(() => menuCanvasGroup.alpha, (alpha) => menuCanvasGroup.alpha = alpha, 0f, 0.25f);
        }
    }
    #endregion

    #region Figures

    public void PlayVoice()
    {
        // Plays the first figure matching the configured index; Array.Find returns null when none
        // matches, so a figure with that id must exist.
        System.Array.Find(sceneContent.figures, f => f.figureId == GlobalConfig.Config.figureIndex).voicePlayer.Play();
    }

    #endregion
}
