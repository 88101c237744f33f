/*
 * Serializable pairing of a joint with a float effect, edited in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class NonAffectedJoints
{
    public Transform joint;
    public float effect = 0.0f;
}
