/*
 * A Toggle subclass that restyles its label and logo whenever its state changes. When switched on,
 * it also raises onSelectIndex with its sibling index. The Medium and Light fonts are loaded from
 * the "common/fonts" asset bundle the first time a change happens in play mode.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A concrete subclass of the generic UnityEvent, so the int event can be serialized and wired up
/// in the inspector.
/// </summary>
[System.Serializable]
public class ToggleSelectedEvent : UnityEngine.Events.UnityEvent<int> { }

public class ExToggle : Toggle
{
    public Text label;
    public Image logo;

    public ToggleSelectedEvent onSelectIndex;

    public Color enableColor = Color.white;
    public Color disableColor = new Color(0.36f, 0.36f, 0.36f, 1f);

    private Font fontMedium;
    private Font fontLight;

    /// <summary>
    /// Calls the base Awake before subscribing, so the Toggle's own setup still runs.
    /// </summary>
    private void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(OnLabelUpdate);
    }

    public void OnLabelUpdate (bool isEnabled)
    {
        // Does nothing outside play mode, so no fonts are loaded or events raised in the editor.
        if (!Application.isPlaying)
        {
            return;
        }

        if (fontMedium == null)
        {
            fontMedium = AssetBundleManager.GetAsset<Font>("common/fonts", "NotoSansCJKjp-Medium");
        }

        if (fontLight == null)
        {
            fontLight = AssetBundleManager.GetAsset<Font>("common/fonts", "NotoSansCJKjp-Light");
        }

        if (isEnabled)
        {
            logo.color = enableColor;
            label.color = enableColor;
            label.font = fontMedium;
            // Passes the position among siblings; the third child reports 2.
            onSelectIndex.Invoke(transform.GetSiblingIndex());
        }
        else
        {
            logo.color = disableColor;
            label.color = disableColor;
            label.font = fontLight;
        }
    }
}
