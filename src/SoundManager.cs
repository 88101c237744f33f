/*
 * Plays effects and one music clip through a single AudioSource on an object that persists across
 * scenes. Clips are loaded from Resources by a path built from the sound type, an optional
 * subfolder and the file name. PlaySE layers effects over the current clip, while PlayBGM replaces
 * the clip.
 */
using UnityEngine;

//考え方はモジュールによく似ている  各機能で使われているAudioSourceにBGMを再生させることで再生時間などを取得可能

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    private static SoundManager mInstance;
    public static SoundManager Instance
    {
        get
        {
            // The getter searches the scene on every access and creates a new SoundManager only
            // when none is found.
            mInstance = FindObjectOfType<SoundManager>();
            //mInstanceが見つからなかった場合は、新しく作成する
            if (mInstance == null)
            {
                GameObject go = new GameObject("SoundManager");
                mInstance = go.AddComponent<SoundManager>();
            }
            return mInstance;
        }
    }

    public enum SoundType {
        SE,
        ME,
        BGM
    }

    private AudioSource source;
    private string[] types = {"SE", "ME", "BGM"};

    void Awake()
    {
        // Keeps the manager, and any clip playing, alive across scene loads.
        DontDestroyOnLoad(gameObject);

        source = GetComponent<AudioSource>();
        source.loop = false;
        source.playOnAwake = false;
    }

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// Stops the current clip before assigning the new one. Looping is set on each call.
    /// </summary>
    public void PlayBGM(string fileName, bool isLoop, string optionalPath = "")
    {
        //停止してから新規でBGM再生開始
        if (source.isPlaying)
        {
            source.Stop();
        }

        AudioClip ac = GetAudioClip(SoundType.BGM, fileName, optionalPath);
        source.loop = isLoop;
        source.clip = ac;
        source.Play();
    }

    public void PlaySE(string fileName, string optionalPath = "")
    {
        AudioClip ac = GetAudioClip(SoundType.SE, fileName, optionalPath);
        // PlayOneShot does not replace source.clip, so background music keeps playing under the
        // effect.
        source.PlayOneShot(ac);
    }

    //BGM停止
    public void Stop()
    {
        source.Stop();
    }

    /// <summary>
    /// 再生中かを取得
    /// </summary>
    public bool IsPlaying { get { return source.isPlaying; } }

    //例）similar to path→"Sounds/SE/Card/Card1" 
    private AudioClip GetAudioClip(SoundType type, string fileName, string optionalPath)
    {
        // The enum value indexes types, so the SoundType order must match the array.
        // PlaySE("se_cancel") loads "Sounds/SE/se_cancel". With optionalPath "Card", it loads
        // "Sounds/SE/Card/se_cancel".
        string path = "Sounds/" + types[(int)type];
        if (optionalPath.Length > 0)
        {
            path = path + "/" + optionalPath;
        }
        //argument of filename
        path = path + "/" + fileName;
        AudioClip ac = Resources.Load<AudioClip>(path);

        if (ac == null)
        {
            Debug.Log("Has not find audio file.");
            return null;
        }

        return ac;
    }
}
