/*
 * Holds app-wide static settings. It maps the clock hour to a time-of-day band and reads integer
 * settings saved in PlayerPrefs under the Keys names, turning each into an enum value. Environment
 * pairs a time band with a room object and a light colour for Inspector setup.
 */
using System;
using UnityEngine;

namespace GlobalConfig {
    public class Config
    {
        public static int alermSceneIndex = 0;
        public static int figureIndex = 0;

        public static TimeZoneList TimeZone
        {
            get { return timeZone; }
            set { timeZone = value; }
        }
        /// <summary>
        /// Buckets the current local hour: 5–8 is Morning, 9–15 is Afternoon, 16–18 is Evening and
        /// 19–4 is Night. For example, hour 17 gives Evening. The result is stored, so TimeZone
        /// returns it until the next call or assignment.
        /// </summary>
        public static TimeZoneList UpdateTimeZone()
        {
            int hour = DateTime.Now.Hour;
            Debug.Log(hour + " H");
            if (hour >= 5 && hour < 9)
            {
                timeZone = TimeZoneList.Morning;
            }
            else if (hour >= 9 && hour < 16)
            {
                timeZone = TimeZoneList.Afternoon;
            }
            else if (hour >= 16 && hour < 19)
            {
                timeZone = TimeZoneList.Evening;
            }
            else if (hour >= 19 || hour < 5)
            {
                timeZone = TimeZoneList.Night;
            }
            return timeZone;
        }
        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a key that was never saved, so an unset setting gives
        /// Both. Any non-zero value gives Mono.
        /// </summary>
        public static VRMode GetConfigByVRMode()
        {
            VRMode currentVRMode = VRMode.Both;
            if (PlayerPrefs.GetInt(Keys.CONFIG_VRMODE) == 0)
            {
                currentVRMode = VRMode.Both;
            }
            else
            {
                currentVRMode = VRMode.Mono;
            }
            return currentVRMode;
        }

        /// <summary>
        /// 0 gives None and 1 gives ThumbCon. Any other stored value, including a negative one,
        /// gives Move.
        /// </summary>
        public static ThumbCon GetConfigByThumbCon()
        {
            ThumbCon currentThumbCon = ThumbCon.None;
            if (PlayerPrefs.GetInt(Keys.CONFIG_THUMBCON) == 0)
            {
                currentThumbCon = ThumbCon.None;
            }
            else if (PlayerPrefs.GetInt(Keys.CONFIG_THUMBCON) == 1)
            {
                currentThumbCon = ThumbCon.ThumbCon;
            }
            else {
                currentThumbCon = ThumbCon.Move;
            }
            return currentThumbCon;
        }

        /// <summary>
        /// 0 or an unsaved key gives Low, 1 gives Mid, and any other value gives High.
        /// </summary>
        public static Graphics GetConfigByGraphics()
        {
            Graphics currentGraphics = Graphics.Low;
            if (PlayerPrefs.GetInt(Keys.CONFIG_GRAPHICS) == 0)
            {
                currentGraphics = Graphics.Low;
            }
            else if(PlayerPrefs.GetInt(Keys.CONFIG_GRAPHICS) == 1) {
                currentGraphics = Graphics.Mid;
            }
            else
            {
                currentGraphics = Graphics.High;
            }
            return currentGraphics;
        }
        /// <summary>
        /// Afternoon applies until UpdateTimeZone or the TimeZone setter runs.
        /// </summary>
        private static TimeZoneList timeZone = TimeZoneList.Afternoon;
        public static float alermTimer=600f;
        
        public enum VRMode {
            Both,
            Mono
        }
        
        public enum TimeZoneList
        {
            Morning,
            Afternoon,
            Evening,
            Night
        }

        public enum Graphics {
            Low,
            Mid,
            High
        }

        public enum ThumbCon
        {
            None,
            ThumbCon,
            Move
        }

        public enum Section {
            VRMode,
            ThumbCon,
            Graphics
        }
    }

    /// <summary>
    /// These are the PlayerPrefs key strings. Changing one leaves any data already saved under the
    /// old string unread.
    /// </summary>
    public class Keys {
        public const string CONFIG_VRMODE = "key_config_vrmode";
        public const string CONFIG_THUMBCON = "key_config_thumbcon";
        public const string CONFIG_GRAPHICS = "key_config_graphics";

        public const string ALERM_TIMER = "key_alerm_timer";

        public const string INITIALIZED = "key_initialized";
        public const string UNLOCK_EXTRA_FIGURE = "key_unlock_extra_figure";
        public const string THUMBCON_TUTORIAL_PLAYED = "key_thumbcon_tutorial_played";
    }

    /// <summary>
    /// Serializable, so Unity shows and saves its fields when an Environment appears in a
    /// component's Inspector fields.
    /// </summary>
    [Serializable]
    public class Environment {
        public Config.TimeZoneList activeTimeZone;
        public GameObject room;
        public Color lightColor = Color.white;
    }
}
