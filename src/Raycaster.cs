/*
 * Casts a ray along a transform's forward axis and calls back only on a hit, so isHit is only ever
 * true and a miss calls nothing.
 */
using UnityEngine;

/// <summary>
/// 正面方向へのレイキャスト
/// </summary>
public class Raycaster
{
    public delegate void OnRaycast(RaycastHit hit, bool isHit);

    public bool RaycastEnabled { get; set; } = true;

    /// <summary>
    /// 有効な間、originの正面へレイを飛ばし、当たればコールバックを呼ぶ
    /// </summary>
    public void RaycastForward(Transform origin, float distance, int layerMask, OnRaycast callback)
    {
        if (!RaycastEnabled)
        {
            return;
        }

        RaycastHit hit;
        if (Physics.Raycast(origin.position, origin.forward, out hit, distance, layerMask))
        {
            callback(hit, true);
        }
    }
}
