/*
 * Per-segment settings: the public fields are limits and responsiveness edited in the Inspector.
 * The internal fields are not serialized by Unity and hold runtime state for the chain from
 * firstTransform to lastTransform.
 */
using UnityEngine;

[System.Serializable]
public class BendingSegment
{
    public Transform firstTransform;
    public Transform lastTransform;
    internal float angleH;
    internal float angleV;
    internal Vector3 dirUp;
    internal Vector3 referenceLookDir;
    internal Vector3 referenceUpDir;
    internal int chainLength;
    internal Quaternion[] origRotations;
    public float bendingMultiplier = 0.6f;
    public float maxAngleDifference = 30;
    public float maxBendingAngle = 80;
    public float responsiveness = 5;
    public float thresholdAngleDifference;
}
