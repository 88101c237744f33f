/*
 * Bends chains of joints in LateUpdate, after animation has posed them, so that each segment's
 * last joint turns toward lookTarget. Start walks each segment from lastTransform up to
 * firstTransform and records every joint, plus each non-affected joint, in three parallel lists:
 * the joint, its unbent local rotation and the local rotation left after bending. Each frame these
 * lists tell joints the animation rewrote apart from joints still holding last frame's bend. The
 * segment's angleH and angleV carry the smoothed angles from frame to frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 頭の関節を注視対象へ向ける
/// </summary>
public class HeadLookController : MonoBehaviour
{
    public BendingSegment[] segments;
    public NonAffectedJoints[] nonAffectedJoints;
    public Transform lookTarget;

    // 曲げる関節と、曲げる前の回転、曲げた後の回転
    private List<Transform> joints = new List<Transform>();
    private List<Quaternion> baseRotations = new List<Quaternion>();
    private List<Quaternion> bentRotations = new List<Quaternion>();

    private void Start()
    {
        foreach (BendingSegment segment in segments)
        {
            segment.chainLength = 0;
            // Stopping at firstTransform's parent includes firstTransform itself, so a
            // neck-to-head segment gives chainLength 2; firstTransform must be lastTransform or
            // one of its ancestors.
            for (Transform t = segment.lastTransform; t != segment.firstTransform.parent; t = t.parent)
            {
                segment.chainLength++;
                AddJoint(t);
            }
        }

        foreach (NonAffectedJoints naj in nonAffectedJoints)
        {
            AddJoint(naj.joint);
        }
    }

    private void AddJoint(Transform joint)
    {
        joints.Add(joint);
        baseRotations.Add(joint.localRotation);
        bentRotations.Add(joint.localRotation);
    }

    private void LateUpdate()
    {
        if (lookTarget == null)
        {
            return;
        }

        // アニメーションで上書きされていない関節は曲げる前に戻す
        for (int i = 0; i < joints.Count; i++)
        {
            // An unchanged bent rotation means no animation wrote this joint, so the old base is
            // restored to stop the bend from stacking every frame; otherwise the animated pose
            // becomes the new base.
            if (joints[i].localRotation == bentRotations[i])
            {
                joints[i].localRotation = baseRotations[i];
            }
            baseRotations[i] = joints[i].localRotation;
        }

        // World rotations are saved before bending, because bending their parents would move them.
        Quaternion[] nonAffectedRotations = new Quaternion[nonAffectedJoints.Length];
        for (int i = 0; i < nonAffectedJoints.Length; i++)
        {
            nonAffectedRotations[i] = nonAffectedJoints[i].joint.rotation;
        }

        foreach (BendingSegment segment in segments)
        {
            // 体の向きから見た対象の水平・垂直の角度
            Vector3 dir = lookTarget.position - segment.lastTransform.position;
            // The direction is measured against this object's axes, not the segment's. For example
            // x = 1, z = 1 gives 45 degrees horizontally, and y = 1 with that gives about 35.3
            // degrees vertically, each times bendingMultiplier.
            float x = Vector3.Dot(dir, transform.right);
            float y = Vector3.Dot(dir, transform.up);
            float z = Vector3.Dot(dir, transform.forward);
            float angleH = Mathf.Atan2(x, z) * Mathf.Rad2Deg * segment.bendingMultiplier;
            float angleV = Mathf.Atan2(y, Mathf.Sqrt(x * x + z * z)) * Mathf.Rad2Deg * segment.bendingMultiplier;

            segment.angleH = Follow(segment, segment.angleH, Mathf.Clamp(angleH, -segment.maxBendingAngle, segment.maxBendingAngle));
            segment.angleV = Follow(segment, segment.angleV, Mathf.Clamp(angleV, -segment.maxBendingAngle, segment.maxBendingAngle));

            // 連なる関節で等分して曲げる
            Quaternion bend = Quaternion.AngleAxis(segment.angleH, transform.up) * Quaternion.AngleAxis(-segment.angleV, transform.right);
            // Each joint takes an equal share; a 30 degree bend over 3 joints gives 10 degrees
            // each. Because the parents turn after the child, the shares stack, and the last joint
            // ends up turned by about the whole bend.
            Quaternion step = Quaternion.Slerp(Quaternion.identity, bend, 1f / segment.chainLength);
            Transform joint = segment.lastTransform;
            for (int i = 0; i < segment.chainLength; i++)
            {
                joint.rotation = step * joint.rotation;
                joint = joint.parent;
            }
        }

        // effectが0の関節は元の向きのまま
        for (int i = 0; i < nonAffectedJoints.Length; i++)
        {
            Transform joint = nonAffectedJoints[i].joint;
            // An effect of 0 keeps the saved world rotation, 1 keeps the bent one, and values in
            // between blend the two.
            joint.rotation = Quaternion.Slerp(nonAffectedRotations[i], joint.rotation, nonAffectedJoints[i].effect);
        }

        for (int i = 0; i < joints.Count; i++)
        {
            // Stored so that the next frame can tell whether animation overwrote each joint.
            bentRotations[i] = joints[i].localRotation;
        }
    }

    /// <summary>
    /// 閾値を超えた差だけ追従し、目標との差は最大値まで
    /// </summary>
    private float Follow(BendingSegment segment, float current, float target)
    {
        // Example: threshold 5, current 0, target 3 keeps 0. With target 20, deltaTime 0.02 and
        // responsiveness 5 the lerp gives 2, which a maxAngleDifference of 10 clamps up to 10.
        if (Mathf.Abs(target - current) <= segment.thresholdAngleDifference)
        {
            return current;
        }
        current = Mathf.Lerp(current, target, Time.deltaTime * segment.responsiveness);
        return Mathf.Clamp(current, target - segment.maxAngleDifference, target + segment.maxAngleDifference);
    }
}
