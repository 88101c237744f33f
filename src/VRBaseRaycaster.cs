/*
 * Gaze pointer: each frame it casts a ray forward from this object and sends UI pointer enter,
 * exit and click events to the GameObject of the collider it hits.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 視線によるポインター操作 (カメラに付ける)
/// </summary>
public class VRBaseRaycaster : MonoBehaviour
{
    public static VRBaseRaycaster Instance { get; private set; }

    public bool raycastEnabled = true;

    private float rayLength = 100f;
    // クリックまでの注視時間
    private float gazeTime = 1f;

    private GameObject target;
    private float gazeTimer;

    private void Awake()
    {
        // The last instance to wake becomes Instance.
        Instance = this;
    }

    private void Update()
    {
        GameObject hitObject = null;
        if (raycastEnabled)
        {
            RaycastHit hit;
            if (Physics.Raycast(transform.position, transform.forward, out hit, rayLength))
            {
                hitObject = hit.collider.gameObject;
            }
        }

        // A new event each frame, with no position or raycast data filled in.
        PointerEventData pointerData = new PointerEventData(EventSystem.current);

        // Turning raycastEnabled off makes hitObject null, which sends exit to the current target.
        if (hitObject != target)
        {
            // 見ている対象が変わった
            if (target != null)
            {
                // Execute reaches only this GameObject, not its parents.
                ExecuteEvents.Execute(target, pointerData, ExecuteEvents.pointerExitHandler);
            }
            target = hitObject;
            gazeTimer = 0;
            if (target != null)
            {
                ExecuteEvents.Execute(target, pointerData, ExecuteEvents.pointerEnterHandler);
            }
        }
        else if (target != null && gazeTimer < gazeTime)
        {
            // 一定時間見つめたらクリック
            gazeTimer += Time.deltaTime;
            // Only one click per gaze: gazeTimer stays at or above gazeTime until the target
            // changes and resets it; with gazeTime 1 this is about 60 frames at 60 fps.
            if (gazeTimer >= gazeTime)
            {
                ExecuteEvents.Execute(target, pointerData, ExecuteEvents.pointerClickHandler);
            }
        }
    }
}
