/*
 * Maps the local clock hour to a time-of-day band and shows only the environment objects assigned
 * to that band. Start gathers the four inspector-set entries into the array that UpdateTimeZone
 * loops over, so UpdateTimeZone depends on Start having run. The chosen band is kept in a static
 * field that every instance shares.
 */
using System;
using UnityEngine;

public class TimeZoneManager : MonoBehaviour
{
    public enum TimeZone
    {
        Morning,
        Afternoon,
        Evening,
        Night,
    }

    [System.Serializable]
    public class Environment
    {
        public TimeZone activeTimeZone;
        public GameObject envObject;
        public Color lightColor;

        public Environment(TimeZone tz, GameObject obj, Color color)
        {
            activeTimeZone = tz;
            envObject = obj;
            lightColor = color;
        }
    }

    [HideInInspector]
    public Environment[] environments;

    [SerializeField]
    Environment morning = new Environment(TimeZone.Morning, null, Color.white);

    [SerializeField]
    Environment afternoon = new Environment(TimeZone.Afternoon, null, Color.white);

    [SerializeField]
    Environment evening = new Environment(TimeZone.Evening, null, Color.white);

    [SerializeField]
    Environment night = new Environment(TimeZone.Night, null, Color.white);

    static TimeZone currentTimeZone = TimeZone.Afternoon;

    void Start()
    {
        // The order of this array does not matter, because entries are matched by their
        // activeTimeZone.
        environments = new Environment[] { morning, afternoon, evening, night };

        UpdateTimeZone();
    }

    void Update()
    {
    }

    /// <summary>
    /// 管理下のオブジェクトのタイムゾーンを更新する
    /// </summary>
    public TimeZone UpdateTimeZone()
    {
        int h = DateTime.Now.Hour;
        Debug.Log(h + " H");

        // Hour bands are 5–8 Morning, 9–15 Afternoon, 16–18 Evening, and 19–23 plus 0–4 Night. For
        // example, hour 17 gives Evening and hour 3 gives Night.
        if (5 <= h && h < 9)
        {
            currentTimeZone = TimeZone.Morning;
        }
        else if (9 <= h && h < 16)
        {
            currentTimeZone = TimeZone.Afternoon;
        }
        else if (16 <= h && h < 19)
        {
            currentTimeZone = TimeZone.Evening;
        }
        else if (19 <= h || h < 5)
        {
            currentTimeZone = TimeZone.Night;
        }

        // Entries whose band matches are switched on and all other entries are switched off, so
        // exactly one band's objects remain visible.
        foreach (var env in environments)
        {
            if (env.activeTimeZone == currentTimeZone)
            {
                // 現在時刻と対応する環境を表示する
                env.envObject.SetActive(true);
            }
            else
            {
                //ほかの環境を非表示にする
                env.envObject.SetActive(false);
            }
        }

        return currentTimeZone;
    }
}
