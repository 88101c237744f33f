/*
 * Runs the title scene. After a wake-up blink it starts the room-in animation and timeline.
 * Buttons either load another scene after a one-second fade or quit the app.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;
using UnityEngine.UI;

/// <summary>
/// エルフルームのタイトル管理用インタラクションスクリプト。
/// </summary>
public class VGElfTitle : MonoBehaviour
{
    [SerializeField] private Transform player;          // プレイヤー
    [SerializeField] private Animator animator;
    [SerializeField] private PlayableDirector elfTimeline;

    void Awake()
    {
    }

    void Start()
    {
        // Raycasting stays off until the blink's callback switches it back on.
        VRBaseRaycaster.Instance.raycastEnabled = false;
        BlinkFadeManager.Instance.WakeUpBlink(() =>
        {
            animator.SetTrigger("ROOM IN");
            elfTimeline.Play();
            VRBaseRaycaster.Instance.raycastEnabled = true;
        });

    }

    void Update()
    {

    }

    /// <summary>
    /// シーン遷移.
    /// </summary>
    public void OnTransition(string sceneName)
    {
        // The sound plays before the fade, and the scene loads only once the fade-out finishes.
        SoundManager.Instance.PlaySE("se_decision_1", string.Empty);
        BlinkFadeManager.Instance.FadeOut(1, () =>
        {
            SceneManager.LoadScene(sceneName);
        });
    }

    /// <summary>
    /// アプリ終了.
    /// </summary>
    public void OnApplicaitonQuit()
    {
        Application.Quit();
    }
}
