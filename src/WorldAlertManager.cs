/*
 * Shows one world-space alert at a time. Show fills the text, activates the panel and scales it up
 * from 90%. OnResult plays a sound, reports the choice to the registered callback and scales the
 * panel back down. The opened flag gates Show and Close and is cleared only when the closing tween
 * ends and hides the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ワールドスペース上のアラート管理。
/// </summary>
public class WorldAlertManager : MonoBehaviour
{
    public enum AlertType
    {
        Selectable,     // 選択
        Confirm,        // 確認
        TextInput       // テキスト入力
    }

    private static WorldAlertManager instance = null;
    public static WorldAlertManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Requires a WorldAlertManager in the loaded scene; the found component is cached
                // for later calls.
                GameObject go = FindObjectOfType<WorldAlertManager>().gameObject;
                instance = go.GetComponent<WorldAlertManager>();
            }
            return instance;
        }
    }

    [SerializeField]
    private Transform contents;
    [SerializeField]
    private Text noticeText;

    public delegate void OnComplete(bool isPositive);
    private OnComplete onCompleteEvent;
    private bool opened = false;
    public string NoticeText
    {
        get { return noticeText.text; }
        set { noticeText.text = value; }
    }

    public void Show(string text, OnComplete onComplete = null)
    {
        // Calls made while an alert is open, or still animating closed, are dropped together with
        // their text and callback.
        if (!opened)
        {
            opened = true;
            onCompleteEvent = onComplete;
            noticeText.text = text;
            OpenAnimation();
        }
    }

    public void Close()
    {
        if (opened)
        {
            CloseAnimation();
        }
    }

    private void OpenAnimation()
    {
        OnInitialize();
        contents.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        contents.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutExpo);
    }

    private void CloseAnimation()
    {

        contents.localScale = Vector3.one;
        contents.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.25f)
            .SetEase(Ease.OutExpo)
            .OnComplete(OnFinalize);
    }

    private void OnInitialize()
    {
        contents.gameObject.SetActive(true);
    }

    private void OnFinalize()
    {
        contents.gameObject.SetActive(false);
        opened = false;
    }

    public void OnResult(bool result)
    {
        if (result)
        {
            SoundManager.Instance.PlaySE("se_decision_a", string.Empty);
        }
        else
        {
            SoundManager.Instance.PlaySE("se_cancel", string.Empty);
        }

        // The callback runs before the close animation starts and stays registered until the next
        // Show replaces it.
        if (onCompleteEvent != null)
        {
            onCompleteEvent(result);
        }

        CloseAnimation();
    }
}
