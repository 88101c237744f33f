// Stand-in for the UnityChan lip-sync component: plays a voice clip on the object's AudioSource (no mouth is moved).
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class UnityChanLipSync : MonoBehaviour
{
    public void Play(AudioClip clip)
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = clip;
        source.Play();
    }

    public void Stop()
    {
        GetComponent<AudioSource>().Stop();
    }
}
