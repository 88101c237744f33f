/*
 * Keeps the VR mode, thumb controller and graphics settings in fields loaded from PlayerPrefs in
 * Awake. OnSelect copies the current ToggleController index of the section at configIndex into the
 * matching field. OnSaveConfig writes all three fields back. Changes stay in memory until that
 * save, and subclasses can extend each step through the virtual methods.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;

public class ConfigManager : MonoBehaviour
{
    [SerializeField] protected CanvasGroup[] configContents;
    [SerializeField] private GameObject thumConMoveInactive;

    /// <summary>
    /// Used both as an index into configContents and as a GlobalConfig.Config.Section value, so the
    /// array order must follow that enum.
    /// </summary>
    protected int configIndex = 0;

    protected int vrModeParam;
    protected int thumbConParam;
    protected int graphicsParam;

    protected virtual void Awake()
    {
        // GetInt returns 0 for a missing key, so the first launch starts every setting at index 0.
        vrModeParam = PlayerPrefs.GetInt("key_config_vrmode");
        thumbConParam = PlayerPrefs.GetInt("key_config_thumbcon");
        graphicsParam = PlayerPrefs.GetInt("key_config_graphics");
    }

    // Use this for initialization
    protected virtual void Start ()
    {
        // Shows the inactive overlay and disables the parent ExToggle, so that option's toggle no
        // longer responds.
        thumConMoveInactive.SetActive(true);
        var item = thumConMoveInactive.transform.parent.GetComponent<ExToggle>();
        item.enabled = false;
    }
	
	// Update is called once per frame
	protected virtual void Update ()
    {

    }

    public virtual void OnSelect ()
    {
        // A configIndex that matches none of the three sections leaves every field unchanged.
        ToggleController tc = configContents[configIndex].GetComponent<ToggleController>();

        switch (configIndex)
        {
            case (int)GlobalConfig.Config.Section.VRMode:
                vrModeParam = tc.CurrentIndex;
                break;
            case (int)GlobalConfig.Config.Section.ThumbCon:
                thumbConParam = tc.CurrentIndex;
                break;
            case (int)GlobalConfig.Config.Section.Graphics:
                graphicsParam = tc.CurrentIndex;
                break;
        }
    }

    public virtual void OnSaveConfig ()
    {
        SoundManager.Instance.PlaySE("se_decision_1");
        // All three values are written each time, including those that did not change.
        PlayerPrefs.SetInt("key_config_vrmode", vrModeParam);
        PlayerPrefs.SetInt("key_config_thumbcon", thumbConParam);
        PlayerPrefs.SetInt("key_config_graphics", graphicsParam);
    }

    public void OnInactiveButton()
    {
        // The browser opens only when the user picks the positive button.
        AlertManager.Instance.ShowSelectableAlert("お使いの端末では『さむコンMOVE』で\n遊ぶことができません。\n対応端末を確認しますか？\n(ブラウザアプリが起動します)", "確認", "はい", "いいえ", (bool isPositive) =>
        {
            if (isPositive)
            {
                Application.OpenURL("https://vendor.example/");
            }
        });
    }
}
