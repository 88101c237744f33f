/*
 * Turns this transform to face lookTarget each frame, keeping the resulting Euler angle only on
 * axes whose flag is set.
 */
using UnityEngine;

public class LookAt : MonoBehaviour
{
    /* -------------------------
        start update 
    ------------------------- */

    // 追いかける対象
    [SerializeField]
    Transform lookTarget = default;

    // 各軸の追従フラグ
    [SerializeField, Header("Follow Angles")]
    bool x = true;
    /// <summary>
    /// Each flag decides whether that axis takes the facing angle or keeps the angle from before
    /// LookAt.
    /// </summary>
    [SerializeField]
    bool y = true;
    [SerializeField]
    bool z = true;
    
    
    /* -------------------------
        function
    ------------------------- */

    // 初期化
    void Awake ()
    {
    }
    void Start ()
    {
    }

    // 更新
    void Update ()
    {
        // 一度保持しておく
        var eulerAngles = transform.eulerAngles;
        // ターゲットを向く
        transform.LookAt(lookTarget);
        // フラグが立っている軸だけターゲットを向いた角度を採用する
        if (x)
        {
            // 現在のX角度を前の角度にする
            eulerAngles = new Vector3(transform.eulerAngles.x, eulerAngles.y, eulerAngles.z);
        }
        if (y)
        {
            eulerAngles = new Vector3(eulerAngles.x, transform.eulerAngles.y, eulerAngles.z);

        }
        if (z)
        {
            eulerAngles = new Vector3(eulerAngles.x, eulerAngles.y, transform.eulerAngles.z);
        }
        // The rotation is rebuilt from the mixed angles. For example, with only y set, pitch and
        // roll return to their earlier values while yaw follows the target.
        transform.rotation =Quaternion.Euler(eulerAngles);
    
    }
}
