/*
 * Plays the tutorial's sound effects by type from an inspector list. GAZE restarts the separate
 * gazeSound source and ignores the entry's clip, and StopGazeSound halts it; every other type
 * plays its clip once through the AudioSource on this GameObject. The first instance to wake
 * becomes Instance, which logs an error when none exists.
 */
using UnityEngine;

public class TCVRTutorialSoundManager : MonoBehaviour
{
    public enum SEType
    {
        SUCCESS,
        DECISION,
        GAZE,
        COMPLETE,
        SKIP,
        START,
        OK,
    }

    [System.Serializable]
    public class SoundData
    {
        public SEType type;
        public AudioClip clip;
    }

    [SerializeField]
    SoundData[] soundData = null;
    [SerializeField]
    AudioSource gazeSound = null;
    AudioSource sePlayer;

    static TCVRTutorialSoundManager instance = null;
    public static TCVRTutorialSoundManager Instance
    {
        get
        {
            if(!instance)
            {
                Debug.LogError("TCVRTutorialSoundManager has not found.");
            }
            return instance;
        }
    }

    private void Awake()
    {
        if (!instance) instance = this;
        sePlayer = GetComponent<AudioSource>();
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Every matching entry is handled, so a type listed twice plays twice and an unlisted type
    /// plays nothing.
    /// </summary>
    public void Play(SEType type)
    {
        foreach(SoundData data in soundData)
        {
            if(data.type == type)
            {
                if(type == SEType.GAZE)
                {
                    if (gazeSound.isPlaying) gazeSound.Stop();
                    gazeSound.Play();
                }
                else
                {
                    sePlayer.PlayOneShot(data.clip);
                }
            }
        }
    }

    public void StopGazeSound()
    {
        gazeSound.Stop();
    }

    
}
