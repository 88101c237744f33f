/*
 * Cycles through environment objects and flips between two pose objects, each time leaving only
 * the entry at the current index active.
 */
using UnityEngine;

public class TimeSwitch : MonoBehaviour
{
    [SerializeField]
    GameObject[] envs;

    [SerializeField]
    GameObject[] pose;

    /// <summary>
    /// Starts at 1, so the first switch shows entry 2, or wraps to entry 0 when there are only two
    /// environments.
    /// </summary>
    int index = 1;
    int poseIndex = 0;

    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void OnSwitchTimeZone()
    {
        index += 1;

        if (index >= envs.Length)
        {
            index = 0;
        }

        for (int i = 0; i < envs.Length; i++)
        {
            bool sw = index == i;
            envs[i].SetActive(sw);
        }
    }

    public void OnSwitchPose()
    {
        // Alternates only between 0 and 1, so any pose entries after the second stay inactive.
        poseIndex = (poseIndex == 0) ? 1 : 0;

        for (int i = 0; i < pose.Length; i++)
        {
            bool sw = poseIndex == i;
            pose[i].SetActive(sw);
        }
    }
}
