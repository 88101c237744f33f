/*
 * Controls the player in a room scene. It plays a voice clip at start, moves the player between
 * look-point markers, and offers menu fading and a return to the title scene. Each move uses a
 * blink fade that hides the snap to the new marker. The marker the player stands on is hidden
 * while every other one is shown.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// エルフの部屋内挙動の操作。
/// </summary>
public class VGElfFigures : MonoBehaviour
{
    /// <summary>
    /// 対応フィギュアクラス。
    /// </summary>
    [System.Serializable]
    public class Figure
    {
        public string name;
        public int figureId;
        public GameObject figure;
        public AudioSource voicePlayer;
        public Light figureLight;
        public Transform lookPoints;
        public Transform menuPosition;
    }


    [SerializeField] private AudioSource voiceSource;
    [SerializeField] private Transform player;                                          // Keep reference to the player.
    [SerializeField] private Transform cameraRig;
    [SerializeField] private Camera playerCamera;
    [SerializeField] private CanvasGroup menuCanvasGroup;

    [SerializeField] private Transform[] lookPoints;

    [SerializeField] private Transform playerStandPosition;                             // プレイヤーが立っている位置
    private Transform menuPosition;

    private void Awake()
    {

    }

    private void Start()
    {
        voiceSource.Play();
    }

    private void Update()
    {

    }

    /// <summary>
    /// プレイヤー位置設定.
    /// </summary>
    public void SetPlayerPosition(Transform lookPoint)
    {
        // The fade-out and the 0.2-second nudge below start together. The snap to the marker
        // happens only when the 0.5-second fade-out ends.
        BlinkFadeManager.Instance.FadeOut(.5f, () =>
        {
            // lerp
            player.position = lookPoint.position;
            player.rotation = lookPoint.rotation;
            BlinkFadeManager.Instance.FadeIn(.2f, null);
            // Reactivating every other marker makes earlier positions selectable again, while the
            // current one is hidden so it cannot be chosen twice.
            for (var i = 0; i < lookPoints.Length; i++)
            {
                if (lookPoints[i] != lookPoint)
                {
                    lookPoints[i].gameObject.SetActive(true);
                }
            }

            lookPoint.gameObject.SetActive(false);

        });
        // The target is a fixed point 20% of the way to the marker, taken from the player's
        // position at call time.
        player.DOMove(Vector3.Lerp(player.position, lookPoint.position, 0.2f), 0.2f);
    }

    #region BUTTON_EVENTS

    /// <summary>
    /// メニュー選択ボタンイベント.
    /// </summary>
    public void ReturnTitle()
    {
        // シーン推移
        BlinkFadeManager.Instance.FadeOut(1, () =>
        {
            SceneManager.LoadScene("Title (Elf)");
        });
    }

    /// <summary>
    /// メニューアイテム表示.
    /// </summary>
    public void ShowMenu(bool isShow)
    {
        if (isShow)
        {
            // Fades only the menu alpha, over 0.25 seconds.
            DOTween.To(() => menuCanvasGroup.alpha, (alpha) => menuCanvasGroup.alpha = alpha, 1, 0.25f);
        }
        else
        {
            DOTween.To(() => menuCanvasGroup.alpha, (alpha) => menuCanvasGroup.alpha = alpha, 0, 0.25f);
        }
    }

    public void PlayVoice()
    {
        voiceSource.Play();
    }

    #endregion
}
