/*
 * Shows one modal alert panel in one of three button layouts, animates it in and out with DOTween,
 * and reports the user's answer through a stored callback. Each show method writes the texts,
 * stores its callback, calls OpenAnimation (which turns on bg and fetches its CanvasGroup) and
 * switches on one button group. The panel's buttons later call OnResult or OnInputResult, which
 * play a sound, start CloseAnimation and invoke the stored callback. When that animation finishes,
 * OnFinalize hides every button group and the background, unless a new show has stopped it first.
 * Only one callback of each kind is held, so a new show replaces any answer still pending.
 */
using GlobalConfig;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class AlertManager : MonoBehaviour
{
    /// <summary>
    /// The first access searches the scene for an existing AlertManager and caches it in the static
    /// field. If none exists, it creates a new GameObject with the component added. Later accesses
    /// return the cached object without searching again.
    /// </summary>
    public static AlertManager Instance
    {
        get
        {
            if(instance == null) {
                AlertManager found = FindObjectOfType<AlertManager>();
                GameObject obj = found != null ? found.gameObject : null;
                if(obj == null) {
                    obj = new GameObject("AlertManager");
                    instance = obj.AddComponent<AlertManager>();
                } else {
                    instance = obj.GetComponent<AlertManager>();
                }
            }
            return instance;
        }
    }

    private static AlertManager instance = null;

    //==================================

    public string NoticeText
    {
        // Reads and writes the notice Text directly, so setting it changes the visible message
        // without reopening the alert.
        get { return noticeText.text; }
        set { noticeText.text = value; }
    }

    //==================================

    public enum AlertType {
        /// <summary>
        /// Chooses which of the three button groups the Show overloads switch on.
        /// </summary>
        Selectable,     // 選択
        Confirm,        // 確認
        TextInput       // 入力
    }

    //==================================

    #region Declarations

    [SerializeField] private Transform bg;
    /// <summary>
    /// contents is what the animations scale. bg, declared just above, carries the CanvasGroup
    /// whose alpha fades, and it is the object switched on and off.
    /// </summary>
    [SerializeField] private Transform contents;

    [SerializeField] private Text noticeText;

    [SerializeField] private Text titleText;

    [SerializeField] private Text positiveButtonText;
    [SerializeField] private Text negativeButtonText;
    [SerializeField] private Text confirmButtonText;

    [SerializeField] private InputField inputField;          // 入力インプットフィールド
    [SerializeField] private Text inputPlaceholderNotice;    // 入力フィールドについての案内テキスト

    // アラートの状態（UIボタンのオンオフ）で三種類の状態がある
    [SerializeField] private GameObject selectableButton;   // 選択ボタン
    [SerializeField] private GameObject confirmationButton; // 確認ボタン
    [SerializeField] private GameObject inputTextButton;    // テキスト入力ボタン

    /// <summary>
    /// Stays null until the first OnInitialize fetches it from bg.
    /// </summary>
    private CanvasGroup canvasGroup;//アニメーション用

    //アクションのイベントハンドラーを登録箇所
    private OnComplete onCompleteEvent;
    /// <summary>
    /// There are separate slots for choice alerts and text input alerts. Each show method
    /// overwrites one slot and leaves the other as it was.
    /// </summary>
    private OnTextInputComplete onTextInputCompleteEvent;


    /// <summary>
    /// isPositive is the bool that the panel's buttons pass to OnResult.
    /// </summary>
    public delegate void OnComplete(bool isPositive);
    public delegate void OnTextInputComplete(bool isPositive, string inputText);
    #endregion
    #region Public_Methods

    /// <summary>
    /// 通知を表示
    /// </summary>
    /// <param name="text">通知内容</param>
    /// <param name="type">ボタンの表示状態</param>
    /// <param name="onComplete">イベントハンドラ</param>
    public void Show(string text, AlertType type, OnComplete onComplete = null) {
        // Unlike the ShowXxxAlert methods, this overload only switches on the requested group.
        // Groups still active from before stay on until OnFinalize turns them all off.
        OpenAnimation();

        this.onCompleteEvent = onComplete;//アクションにセット

        noticeText.text = text;

        switch(type) {
            case AlertType.Selectable:
                selectableButton.SetActive(true);
                break;
            case AlertType.Confirm:
                confirmationButton.SetActive(true);
                break;
            case AlertType.TextInput:
                inputTextButton.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// This overload also sets the title. Button labels keep whatever text an earlier call gave
    /// them.
    /// </summary>
    public void Show(string text, string title, AlertType type, OnComplete onComplete = null) {
        OpenAnimation();

        this.onCompleteEvent = onComplete;//アクションにセット

        noticeText.text = text;
        titleText.text = title;

        switch (type) {
            case AlertType.Selectable:
                selectableButton.SetActive(true);
                break;
            case AlertType.Confirm:
                confirmationButton.SetActive(true);
                break;
            case AlertType.TextInput:
                inputTextButton.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// 選択アラートを表示
    /// </summary>
    /// <param name="text">通知内容</param>
    /// <param name="positive">OKボタンテキスト</param>
    /// <param name="negative">キャンセルボタンテキスト</param>
    /// <param name="onComplete">「OK」or「キャンセル」押下時イベントハンドラ</param>
    public void ShowSelectableAlert(string text, string positive, string negative, OnComplete onComplete = null) {
        // Replaces any earlier OnComplete callback, so an unanswered previous alert will never
        // report its answer.
        this.onCompleteEvent = onComplete;

        noticeText.text = text;
        positiveButtonText.text = positive;
        negativeButtonText.text = negative;

        // Texts are written before the panel becomes visible, so the first animated frame already
        // shows the new content.
        OpenAnimation();

        // 選択ボタンをオン
        if(selectableButton.activeSelf == false) {
            selectableButton.SetActive(true);
        }
        // 確認ボタンをオフ
        if (confirmationButton.activeSelf == true) {
            confirmationButton.SetActive(false);
        }
        // テキスト入力ボタンをオフ
        if (inputTextButton.activeSelf == true) {
            inputTextButton.SetActive(false);
        }
    }


    /// <summary>
    /// 選択アラートを表示
    /// </summary>
    /// <param name="text">通知内容</param>
    /// <param name="title">タイトル</param>
    /// <param name="positive">OKボタンテキスト</param>
    /// <param name="negative">キャンセルボタンテキスト</param>
    /// <param name="onComplete">「OK」or「キャンセル」押下時イベントハンドラ</param>
    public void ShowSelectableAlert(string text, string title, string positive, string negative, OnComplete onComplete = null) {
        // Same as the overload above, plus the title. The title keeps its old text when the
        // overload without a title is used.
        this.onCompleteEvent = onComplete;

        noticeText.text = text;
        titleText.text = title;
        positiveButtonText.text = positive;
        negativeButtonText.text = negative;

        OpenAnimation();

        // 選択ボタンをオン
        if (selectableButton.activeSelf == false) {
            selectableButton.SetActive(true);
        }
        // 確認ボタンをオフ
        if (confirmationButton.activeSelf == true) {
            confirmationButton.SetActive(false);
        }
        // テキスト入力ボタンをオフ
        if (inputTextButton.activeSelf == true) {
            inputTextButton.SetActive(false);
        }
    }

    /// <summary>
    /// 確認アラートを表示
    /// </summary>
    /// <param name="text">通知内容</param>
    /// <param name="confirm">OKボタンテキスト</param>
    /// <param name="onComplete">「OK」押下時イベントハンドラ</param>
    public void ShowConfirmationAlert(string text, string confirm, OnComplete onComplete = null) {
        // Only the confirm label is written. The positive and negative labels are left as they are
        // because their group gets hidden.
        this.onCompleteEvent = onComplete;

        noticeText.text = text;
        confirmButtonText.text = confirm;

        OpenAnimation();

        // 選択ボタンをオフ
        if (selectableButton.activeSelf == true) {
            selectableButton.SetActive(false);
        }
        // 確認ボタンをオン
        if (confirmationButton.activeSelf == false) { confirmationButton.SetActive(true); }
        // テキスト入力ボタンをオフ
        if (inputTextButton.activeSelf == true) {
            inputTextButton.SetActive(false);
        }
    }


    /// <summary>
    /// 確認アラートを表示
    /// </summary>
    /// <param name="text">通知内容</param>
    /// <param name="title">タイトル</param>
    /// <param name="confirm">OKボタンテキスト</param>
    /// <param name="onComplete">「OK」押下時イベントハンドラ</param>
    public void ShowConfirmationAlert(string text, string title, string confirm, OnComplete onComplete = null) {
        this.onCompleteEvent = onComplete;

        noticeText.text = text;
        titleText.text = title;
        confirmButtonText.text = confirm;

        OpenAnimation();

        // 選択ボタンをオフ
        if (selectableButton.activeSelf == true) {
            selectableButton.SetActive(false);
        }
        // 確認ボタンをオン
        if (confirmationButton.activeSelf == false) {
            confirmationButton.SetActive(true);
        }
        // テキスト入力ボタンをオフ
        if (inputTextButton.activeSelf == true) {
            inputTextButton.SetActive(false);
        }
    }

    /// <summary>
    /// テキスト入力アラートを表示
    /// </summary>
    /// <param name="text">通知内容</param>
    /// <param name="title">タイトル</param>
    /// <param name="onTextInputComplete">「OK」押下時のイベントハンドラ</param>
    public void ShowTextInputAlert(string text, string title, OnTextInputComplete onTextInputComplete = null) {
        // The message goes into the input field's placeholder and the notice is emptied, so the
        // prompt appears only inside the field.
        this.onTextInputCompleteEvent = onTextInputComplete;

        inputPlaceholderNotice.text = text;
        noticeText.text = string.Empty;
        titleText.text = title;

        OpenAnimation();

        // 選択ボタンをオフ
        if (selectableButton.activeSelf == true) {
            selectableButton.SetActive(false);
        }
        // 確認ボタンをオフ
        if (confirmationButton.activeSelf == true) {
            confirmationButton.SetActive(false);
        }
        // テキスト入力ボタンをオン
        if (inputTextButton.activeSelf == false) {
            inputTextButton.SetActive(true);
        }
    }

    /// <summary>
    /// Closes without calling either callback, and the stored callbacks stay assigned.
    /// </summary>
    public void Close() {
        CloseAnimation();
    }

    #region アニメーション用
    /// <summary>
    /// Scale and alpha are reset before the tweens start, so every open begins at 0.9 scale and
    /// alpha 0. After 0.25 s it reaches scale 1 and alpha 1, even if a close tween was only part of
    /// the way through: that tween is killed, so its OnFinalize does not hide the new alert.
    /// </summary>
    private void OpenAnimation() {
        OnInitialize();
        DOTween.Kill(contents);

        contents.localScale = new Vector3(0.9f, 0.9f, 0.9f);
        canvasGroup.alpha = 0f;

        contents.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutExpo);
        DOTween.To(() => canvasGroup.alpha, (alpha) => canvasGroup.alpha = alpha, 1f, 0.25f);
    }

    /// <summary>
    /// This mirrors the open animation. Only the scale tween has OnFinalize attached, and both
    /// tweens last 0.25 s, so bg is switched off as the fade reaches 0.
    /// </summary>
    private void CloseAnimation() {
        contents.localScale = Vector3.one;
        canvasGroup.alpha = 1f;

        contents.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.25f).SetEase(Ease.OutExpo).OnComplete(OnFinalize);
        DOTween.To(() => canvasGroup.alpha, (alpha) => canvasGroup.alpha = alpha, 0f, 0.25f);
    }


    /// <summary>
    /// The CanvasGroup is fetched only once, so bg must carry one before the first open.
    /// </summary>
    private void OnInitialize() {
        if(canvasGroup == null) {
            canvasGroup = bg.GetComponent<CanvasGroup>();
        }
        bg.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turning off all three groups means the next show starts with only the group it switches on.
    /// </summary>
    private void OnFinalize() {
        selectableButton.SetActive(false);
        confirmationButton.SetActive(false);
        inputTextButton.SetActive(false);

        bg.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Called by the buttons of the choice and confirmation layouts. The close tween starts before
    /// the callback runs, so an alert the callback shows stays open.
    /// </summary>
    public void OnResult(bool result) {

        if (result) {
            // SoundManager loads this name from the Sounds/SE resource folder.
            SoundManager.Instance.PlaySE("se_decision_1");
        } else {
            SoundManager.Instance.PlaySE("se_cancel");
        }

        CloseAnimation();
        if (onCompleteEvent != null) {
            onCompleteEvent(result);
        }
    }

    /// <summary>
    /// The field text is passed to the callback on cancel as well as on OK. It is cleared only
    /// afterwards, so the next text input alert starts empty.
    /// </summary>
    public void OnInputResult(bool result) {

        if (result) {
            SoundManager.Instance.PlaySE("se_decision_1");
        } else {
            SoundManager.Instance.PlaySE("se_cancel");
        }

        CloseAnimation();

        if (onTextInputCompleteEvent != null) {
            onTextInputCompleteEvent(result, inputField.text);
        }

        inputField.text = string.Empty;
    }
    #endregion Public_Methods
}
