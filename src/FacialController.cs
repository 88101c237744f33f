/*
 * Controls a character's face through Animator parameters, the HeadLookController target and the
 * UnityChanMorph mouth flag. Each LateUpdate it also sets the mouth-close blend shape on faceMesh:
 * 0 when the smile flag is set, otherwise 30 for ElfSwim and 80 for other titles. The components
 * are fetched in Start, so the public setters that use them depend on Start having run.
 */
using UnityEngine;

/// <summary>
/// 表情を制御します
/// </summary>
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(HeadLookController))]
[RequireComponent(typeof(UnityChanMorph))]
public class FacialController : MonoBehaviour
{
    [SerializeField] private SkinnedMeshRenderer faceMesh;

    [Header("HeadLookTargets")]
    [SerializeField] private Transform playerHeadTarget;
    [SerializeField] private Transform lookOutTarget;

    private Animator animator;
    private HeadLookController headLookController;
    private UnityChanMorph morph;
    private bool smileMouth;

    /// <summary>
    /// Prefixed to ".Fcl_Mouth_Close_Trouble"; the default gives
    /// "blendShape4.Fcl_Mouth_Close_Trouble".
    /// </summary>
    [SerializeField] private string bsPrefix = "blendShape4";

    private void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        animator = gameObject.GetComponent<Animator>();
        morph = gameObject.GetComponent<UnityChanMorph>();
        headLookController = gameObject.GetComponent<HeadLookController>();
    }

    private void LateUpdate()
    {
        int index = 0;

        // Both branches look up the same shape; only the weight used without a smile differs.
        if (AppBuildSettings.ActiveTitle != AppBuildSettings.AppTitleList.ElfSwim)
        {
            index = faceMesh.sharedMesh.GetBlendShapeIndex(bsPrefix + ".Fcl_Mouth_Close_Trouble");

            if (smileMouth)
            {
                faceMesh.SetBlendShapeWeight(index, 0f);
            }
            else
            {
                faceMesh.SetBlendShapeWeight(index, 80f);
            }
        }
        else
        {
            index = faceMesh.sharedMesh.GetBlendShapeIndex(bsPrefix + ".Fcl_Mouth_Close_Trouble");

            if (smileMouth)
            {
                faceMesh.SetBlendShapeWeight(index, 0f);
            }
            else
            {
                faceMesh.SetBlendShapeWeight(index, 30f);
            }
        }
    }

    public void SetHeadLookTarget (bool lookPlayer)
    {
        if (lookPlayer)
        {
            // Switches between the player's head and the look-out transform.
            headLookController.lookTarget = playerHeadTarget;
        }else
        {
            headLookController.lookTarget = lookOutTarget;
        }
    }

    /// <summary>
    /// 瞬き (bool)
    /// </summary>
    /// <param name="isBlink"></param>
    public void EyeBlink (bool isBlink)
    {
        // Sets the Animator bool "EYE BLINK".
        animator.SetBool("EYE BLINK", isBlink);
    }

    /// <summary>
    /// 目を閉じる (bool)
    /// </summary>
    /// <param name="isEyeClose"></param>
    public void EyeClose (bool isEyeClose)
    {
        // Sets the Animator bool "EYE CLOSE 1".
        animator.SetBool("EYE CLOSE 1", isEyeClose);
    }

    /// <summary>
    /// 表情変更 (int)
    /// </summary>
    /// <param name="index"></param>
    public void SetEmition(int index)
    {
        // Sets the Animator integer "EMOTION" to the given index.
        animator.SetInteger("EMOTION", index);
    }

    /// <summary>
    /// 口のモーション切り替え
    /// </summary>
    /// <param name="useBigMouth"></param>
    public void SetMouth(bool useBigMouth)
    {
        // Sets the morph component's flag, which chooses the larger mouth motion.
        morph.useBigMouth = useBigMouth;
    }

    public void SetSmile (bool smile)
    {
        // Takes effect at the next LateUpdate, which rewrites the mouth shape every frame.
        this.smileMouth = smile;
    }
}
