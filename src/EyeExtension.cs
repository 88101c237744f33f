/*
 * Each LateUpdate turns the distance between the player's head and the actor's head into a weight
 * and writes it to the named blend shapes on two mesh lists. At close range the weight rises
 * quickly toward 100. Farther away it falls at eyeOpenSpeed until it reaches weightThreshold, and
 * after that it follows the distance directly. Running in LateUpdate makes these writes come after
 * the Animator's update in the same frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MirrorLight;

public class EyeExtension : MonoBehaviour
{
    [SerializeField] private Transform targetPlayerHead;
    [SerializeField] private Transform actorHead;

    public string[] targetBlendShapeNames;
    public string[] optionTargetBlendShapeNames;
    public List<SkinnedMeshRenderer> morphTargetMeshes;
    public List<SkinnedMeshRenderer> optionMorphTargetMeshes;

    [Header("*Morphing Param")]
    public float eyeCloseSpeed = 800;
    public float eyeOpenSpeed = 500;

    [Range(0.0f, 5.0f)]
    public float distanceThreshold = 1.5f;
    [Range(0.0f, 100f)]
    public float weightThreshold = 30f;

    /// <summary>
    /// Starts at 50 and carries over between frames, since both the rising and falling branches
    /// adjust the previous value.
    /// </summary>
    private float weight = 50f;

    private void Awake()
    {
        
    }

    void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}

    private void LateUpdate()
    {
        //　一定距離に近づいたら目が寄ってくる処理
        float distance = Vector3.Distance(targetPlayerHead.position, actorHead.position) - 0.20f;
        distance *= 100;

        // 距離が近い時
        if (distance < distanceThreshold)
        {
            // With a deltaTime of 0.016 and a speed of 800, the weight rises by 12.8 per frame and
            // is capped at 100.
            weight = Mathf.Min(weight + Time.deltaTime * eyeCloseSpeed, 100f);
        }
        // 通常時
        else if (weight > weightThreshold)
        {
            // This can step below weightThreshold by up to one frame's decrement before the next
            // branch takes over.
            weight -= Time.deltaTime * eyeOpenSpeed;
        }
        else
        { 
            // 快適状態
            weight = weightThreshold - (distance * distanceThreshold);
        }
        

        for (int i = 0; i < this.morphTargetMeshes.Count; i++)
        {
            SkinnedMeshRenderer targetMesh = this.morphTargetMeshes[i];

            foreach (string blendShape in targetBlendShapeNames)
            {
                // A name the mesh lacks returns index -1 and is skipped.
                if (targetMesh.sharedMesh.GetBlendShapeIndex(blendShape) < 0)
                    continue;

                if (targetMesh.GetBlendShapeWeight(targetMesh.sharedMesh.GetBlendShapeIndex(blendShape)) > -1f)
                {
                    targetMesh.SetBlendShapeWeight(targetMesh.sharedMesh.GetBlendShapeIndex(blendShape), weight);
                }
            }
        }

        // Same pass for the optional meshes, using their own name list but the same weight.
        for (int i = 0; i < this.optionMorphTargetMeshes.Count; i++)
        {
            SkinnedMeshRenderer targetMesh = this.optionMorphTargetMeshes[i];

            foreach (string blendShape in optionTargetBlendShapeNames)
            {
                if (targetMesh.sharedMesh.GetBlendShapeIndex(blendShape) < 0)
                    continue;

                if (targetMesh.GetBlendShapeWeight(targetMesh.sharedMesh.GetBlendShapeIndex(blendShape)) > -1f)
                {
                    targetMesh.SetBlendShapeWeight(targetMesh.sharedMesh.GetBlendShapeIndex(blendShape), weight);
                }
            }
        }
    }
}
