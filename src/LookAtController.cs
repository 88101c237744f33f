/*
 * Drives the Animator's built-in look-at IK toward lookTarget using the weights below.
 * OnAnimatorIK is only called when IK Pass is enabled on an Animator layer.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class LookAtController : MonoBehaviour
{
    public Transform lookTarget;
    private Animator animator;

    [Header("LookAt Params")]
    [Range(0,1f)]
    public float globalWeight = 1.0f;
    [Range(0,1f)]
    public float bodyWeight = 0.2f;
    [Range(0,1f)]
    public float headWeight = 0.3f;
    [Range(0, 1f)]
    public float eyesWeight = 0.3f;
    [Range(0,1f)]
    public float clampWeight = 0.8f;

    void Awake()
    {

    }
    void Start()
    {
        // The animator is cached in Start, before the first IK pass uses it.
        animator=gameObject.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnAnimatorIK(int layerIndex)
    {
        // clampWeight limits how far the look can turn: 0 leaves it unrestricted and 1 clamps it
        // fully.
        animator.SetLookAtWeight(globalWeight,
                                bodyWeight,
                                headWeight,
                                eyesWeight,
                                clampWeight);
        animator.SetLookAtPosition(lookTarget.position);
    }








}
