/*
 * Decides once, in Start, whether its GameObject stays active. With useTimeZone it hides the
 * object when the configured time zone differs from the current one; otherwise it applies the flag
 * selected by GlobalConfig.Config.figureIndex. Later config changes are not picked up.
 */
using UnityEngine;

public class HideItemSetting : MonoBehaviour
{
    [Header("TimeZone")]
    [SerializeField] private bool useTimeZone = true;
    [SerializeField] private GlobalConfig.Config.TimeZoneList activeTimeZone;

    [Header("FigureIndex")]
    [SerializeField] private bool oshitaoshi = true;
    [SerializeField] private bool kigae = true;
    [SerializeField] private bool illust = true;
    [SerializeField] private bool nadenade = true;

    private void Awake()
    {
    }

    void Start ()
    {
        if (useTimeZone)
        {
            // This only hides the object; a match leaves its active state as it was.
            if (activeTimeZone != GlobalConfig.Config.TimeZone)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            // Values 0 to 3 pick one of the four flags; for example, index 2 with illust off hides
            // the object, and any other value leaves it unchanged.
            switch (GlobalConfig.Config.figureIndex)
            {
                case 0:
                    gameObject.SetActive(oshitaoshi);
                    break;
                case 1:
                    gameObject.SetActive(kigae);
                    break;
                case 2:
                    gameObject.SetActive(illust);
                    break;
                case 3:
                    gameObject.SetActive(nadenade);
                    break;
            }
        }

    }
    
    // Update is called once per frame
    void Update ()
    {
		
	}
}
