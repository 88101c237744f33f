/*
 * Tints the Image on this object at Start: pink for the ElfSwim title and green for every other
 * title.
 */
using UnityEngine;
using UnityEngine.UI;

public class SymbolColor : MonoBehaviour
{
    public Color sagiriColor = new Color(47.0f / 255.0f, 185.0f / 255.0f, 47.0f / 255.0f, 1.0f);
    public Color elfColor = new Color(220.0f / 255.0f, 138.0f / 255.0f, 144.0f / 255.0f, 1.0f);

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        Color color = (AppBuildSettings.ActiveTitle == AppBuildSettings.AppTitleList.ElfSwim) ?
            elfColor :
            sagiriColor;

        var image = GetComponent<Image>();
        // Only the RGB channels come from the chosen color, so whatever alpha the image already
        // has is kept.
        image.color = new Color(color.r, color.g, color.b, image.color.a);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
