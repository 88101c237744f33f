using UnityEngine;

using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Records the selected toggle index and plays a selection sound when it changes, but only while
/// the static initialized flag is set.
/// </summary>
public class ToggleController : MonoBehaviour
{
    public static bool initialized = false;
    int currentIndex;
    public int CurrentIndex { get { return currentIndex; } }

    void OnDestroy()
    {
        // Clearing the flag on destroy keeps selections silent until the flag is set again.
        if (ToggleController.initialized) ToggleController.initialized = false;
    }

    public void OnSelectIndex(int index)
    {
        if (currentIndex != index)
        {
            currentIndex = index;

            if(initialized) SoundManager.Instance.PlaySE("se_decision_2", string.Empty);
        }
    }
}
