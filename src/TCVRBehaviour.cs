/*
 * Turns touch input on a single screen into VR movement of a head transform. Update sends each
 * touch, by phase, to OnTouchBegin, OnTouchMove or OnTouchEnd, which sort finger 0 into a screen
 * zone stored in touchPoint. On the left half, finger 0 raises or lowers the head and finger 1
 * slides it along the camera's facing. On the right half, a quick release turns the view 90
 * degrees, while a hold longer than flickSensitivity drives the sibling TCVRTeleport arc and
 * teleports on release. touchPoint, isTouchOnScreen and touchHoldTime carry over between frames
 * and are reset when finger 0 lifts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TCVRTeleport))]
public class TCVRBehaviour : MonoBehaviour
{
    /// <summary>
    /// FREE means no gesture is in progress; the other values record where finger 0 first landed.
    /// </summary>
    public enum TouchPoint
    {
        FREE = -1,
        RIGHT,
        LEFT,
        CENTER,
    }

    public const string version = "1.2.1";

    [SerializeField]
    private bool useMoveMode = false;

    [SerializeField]
    private bool thumbConEnabled = true;

    /// <summary>
    /// Limits for the head's local height used by VerticalMove; MoveToHeadPosition applies only the
    /// upper one.
    /// </summary>
    [SerializeField, Range(1.0f, 2.0f)]
    protected float maxHeight = 1.5f;
    [SerializeField, Range(0.0f, 1.0f)]
    protected float minHeight = 0.1f;
    /// <summary>
    /// Seconds: a right-half touch released sooner counts as a flick, and a longer hold starts
    /// aiming the teleport arc.
    /// </summary>
    [SerializeField, Range(0.01f, 1.0f)]
    protected float flickSensitivity = 0.3f;

    public Transform targetPlayer = null;

    public Transform playerHead = null;

    public Camera playerCamera = null;

    [SerializeField, Header("*Function Enabler")]
    private bool teleportEnabled = true;
    [SerializeField]
    private bool headRotationEnabled = true;
    [SerializeField]
    private bool verticalMoveEnabled = true;
    [SerializeField]
    private bool horizontalMoveEnabled = true;

    [Header("*Function Events"), SerializeField]
    public UnityEvent onTouchScreenCenter;

    /// <summary>
    /// Set by OnTouchBegin and read on later frames to decide what moves and releases do; reset to
    /// FREE by each feature setter and when finger 0 ends.
    /// </summary>
    [HideInInspector]
    public TouchPoint touchPoint = TouchPoint.FREE;

    protected TCVRTeleport teleport = null;
    protected float touchHoldTime = 0.0f;
    protected bool isTouchOnScreen = false;
    protected float touchStartPos_X = 0.0f;

    /// <summary>
    /// Scales touch pixels to world units, so 100 px of drag moves the head 0.1; it also sets the
    /// flick threshold as a fraction of screen width.
    /// </summary>
    private const float MOVEMENT_VELOCITY = 0.001f;

    /// <summary>
    /// Helper child of playerHead created in Start, which HorizontalMove uses to turn
    /// camera-relative offsets into world positions.
    /// </summary>
    private Transform vectorObj;

    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it unchanged.
    /// </summary>
    private static TCVRBehaviour instance = null;

    #region Properties
    public static TCVRBehaviour Instance
    {
        get { return instance; }
    }

    public bool ThumbConEnabled
    {
        get { return thumbConEnabled; }
        set { thumbConEnabled = value; }
    }

    public bool UseMoveMode
    {
        get { return useMoveMode; }
        set { useMoveMode = value; }
    }

    /// <summary>
    /// GUIボタンが押されているかどうか
    /// </summary>
    protected bool IsGUIButtonPressed
    {
        get
        {
            if (EventSystem.current != null)
            {
                // Only touch id 0 is tested, so a first touch over UI makes Update skip every
                // touch that frame, while hold timing still advances.
                return EventSystem.current.IsPointerOverGameObject(0);
            }
            else
            {
                return false;
            }
        }
    }

    public bool TeleportEnabled
    {
        get { return teleportEnabled; }
        set
        {
            // This setter and the three below drop the current gesture, so a touch begun under the
            // old setting is treated as FREE until finger 0 lands again.
            touchPoint = TouchPoint.FREE;
            teleportEnabled = value;
        }
    }

    public bool HeadRotationEnabled
    {
        get { return headRotationEnabled; }
        set
        {
            touchPoint = TouchPoint.FREE;
            headRotationEnabled = value;
        }
    }

    public bool VerticalMoveEnabled
    {
        get { return verticalMoveEnabled; }
        set
        {
            touchPoint = TouchPoint.FREE;
            verticalMoveEnabled = value;
        }
    }

    public bool HorizontalMoveEnabled
    {
        get { return horizontalMoveEnabled; }
        set
        {
            touchPoint = TouchPoint.FREE;
            horizontalMoveEnabled = value;
        }
    }
    #endregion

    #region Startup
    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Falls back to the first Camera under playerHead, so playerHead must be assigned when
        // playerCamera is not.
        if (playerCamera == null)
        {
            playerCamera = playerHead.GetComponentInChildren<Camera>();
        }
    }

    protected virtual void Start()
    {
        teleport = GetComponent<TCVRTeleport>();

        GameObject go = new GameObject();
        vectorObj = go.transform;
        vectorObj.name = "VectorObject";
        vectorObj.SetParent(playerHead.transform);
        // An identity local transform puts the helper exactly at the head, which HorizontalMove
        // relies on before it overrides the rotation.
        vectorObj.localPosition = Vector3.zero;
        vectorObj.localScale = Vector3.one;
        vectorObj.localRotation = Quaternion.identity;
    }
    #endregion

    #region Control VR
    protected virtual void Update()
    {
        // Turning thumb control off also stops touchHoldTime from advancing, so no arc is drawn.
        if (!thumbConEnabled)
        {
            return;
        }

        if (Input.touchCount > 0 && !IsGUIButtonPressed)
        {
            foreach (var touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        OnTouchBegin(touch);
                        break;
                    case TouchPhase.Moved:
                        OnTouchMove(touch);
                        break;
                    case TouchPhase.Stationary:
                        OnTouchStay(touch);
                        break;
                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        OnTouchEnd(touch);
                        break;
                    default:
                        break;
                }
            }
        }

        // タッチされている時間を計測
        UpdateTouchHoldTime();
    }

    /// <summary>
    /// タッチ開始時の処理
    /// </summary>
    /// <param name="touch">タッチ情報</param>
    protected virtual void OnTouchBegin(Touch touch = default(Touch))
    {
        // 画面にタッチ中であることを示すフラグをON
        isTouchOnScreen = true;

        // 「左親指」がタッチした時の処理
        if (touch.fingerId == 0)
        {
            // 中央タッチ
            if (touch.position.x > Screen.width / 2 - 64.0f && touch.position.x < Screen.width / 2 + 64.0f)
            {
                // A 128 px band around the screen centre, for example x between 476 and 604 on a
                // 1080 px width (Screen.width / 2 is integer division); the event fires, and no
                // move or flick follows for this touch.
                touchPoint = TouchPoint.CENTER;
                if (onTouchScreenCenter != null)
                {
                    onTouchScreenCenter.Invoke();
                }
                return;
            }
            // 画面の右半分をタッチ
            if (touch.position.x > Screen.width / 2)
            {
                touchPoint = TouchPoint.RIGHT;
                // Only a right-half start records its x, which is used later to measure the flick.
                touchStartPos_X = touch.position.x;
            }
            // 画面左半分をタッチ
            else
            {
                touchPoint = TouchPoint.LEFT;
            }
        }
    }

    /// <summary>
    /// タッチ移動中の処理
    /// </summary>
    /// <param name="touch">タッチ情報</param>
    protected virtual void OnTouchMove(Touch touch = default(Touch))
    {
        // Moves act only after finger 0 began on the left half; finger 0 then changes height and
        // finger 1 slides horizontally.
        if (touchPoint == TouchPoint.LEFT)
        {
            // 「左親指」の移動量を取得
            if (touch.fingerId == 0)
            {
                VerticalMove(touch.deltaPosition);
            }
            // 「左人差し指」の移動量を取得
            else if (touch.fingerId == 1)
            {
                HorizontalMove(touch.deltaPosition);
            }
        }
    }

    /// <summary>
    /// タッチ中の処理
    /// </summary>
    /// <param name="touch">タッチ情報</param>
    protected virtual void OnTouchStay(Touch touch = default(Touch))
    {
    }

    /// <summary>
    /// タッチ終了時の処理
    /// </summary>
    /// <param name="touch">タッチ情報</param>
    protected virtual void OnTouchEnd(Touch touch = default(Touch))
    {
        // Only finger 0's release ends the gesture; any other finger lifting re-centres the player
        // under the head instead.
        if (touch.fingerId == 0)
        {
            if (touchPoint == TouchPoint.RIGHT)
            {
                // Called on every right-half release: it teleports only if the arc found a valid
                // target, and it hides the arc and resets its state.
                teleport.Move();

                if (touchHoldTime < flickSensitivity && headRotationEnabled)
                {
                    // Positive when the finger moved left. Example: a width of 1000 gives a 1 px
                    // threshold, and a start of 800 with an end of 650 gives 150, so the view
                    // turns left.
                    float flickDistance = touchStartPos_X - touch.position.x;
                    if (flickDistance > Screen.width * MOVEMENT_VELOCITY)
                    {
                        HeadRotation(false);
                    }
                    else if (flickDistance < Screen.width * -MOVEMENT_VELOCITY)
                    {
                        HeadRotation(true);
                    }
                }
            }

            isTouchOnScreen = false;
            touchHoldTime = 0.0f;

            touchPoint = TouchPoint.FREE;
        }
        else
        {
            MoveToHeadPosition();
        }
    }

    /// <summary>
    /// 垂直方向の転移処理
    /// </summary>
    /// <param name="movement">タッチ移動量</param>
    protected void VerticalMove(Vector2 movement)
    {
        if (!verticalMoveEnabled)
        {
            return;
        }

        // ヘッドの現在位置を取得
        var position = playerHead.localPosition;
        // 移動量をタッチ移動量を係数に渡して算出
        float height = movement.y * MOVEMENT_VELOCITY;

        // 引数を加算してプレイヤーの位置に代入
        position = new Vector3(position.x, position.y + height, position.z);

        // 位置を調整
        if (position.y > maxHeight)
        {
            // Clamps to [minHeight, maxHeight]. Example: y 1.45 plus a 100 px upward drag (0.1)
            // gives 1.55, which is stored as 1.5 with the default maxHeight.
            position = new Vector3(position.x, maxHeight, position.z);
        }
        else if (position.y < minHeight)
        {
            position = new Vector3(position.x, minHeight, position.z);
        }

        // ヘッドの位置を更新
        playerHead.localPosition = position;
    }

    /// <summary>
    /// 水平方向の転移処理
    /// </summary>
    /// <param name="movement">タッチ移動量</param>
    protected void HorizontalMove(Vector2 movement)
    {
        if (!horizontalMoveEnabled)
        {
            return;
        }

        // カメラの向きを取得
        vectorObj.rotation = playerCamera.transform.rotation;
        // タッチの移動量を算出
        var vel = movement * MOVEMENT_VELOCITY;

        // カメラに追加する位置計算
        var localpos = vectorObj.localPosition;
        // vectorObj sits at local zero here because it is reset after each call, so this is just
        // the drag: screen x maps to the camera's right and screen y to its forward.
        localpos = new Vector3(localpos.x + vel.x, localpos.y, localpos.z + vel.y);

        // カメラの向きを基準に移動
        vectorObj.Translate(localpos);

        // 算出した位置をヘッドに反映
        playerHead.position = vectorObj.position;
        // vectorObj is a child of the head, so it moved along with the head; zeroing it puts it
        // back on the head for the next call.
        vectorObj.localPosition = Vector3.zero;
    }

    // 頭の高さを維持してヘッドの位置にプレイヤーを移動
    protected void MoveToHeadPosition()
    {
        // ヘッドの位置にプレイヤーを移動
        targetPlayer.position = new Vector3(playerHead.position.x, targetPlayer.position.y, playerHead.position.z);
        // ヘッドの位置を整えて足に置く
        playerHead.localPosition = new Vector3(0.0f, playerHead.localPosition.y, 0.0f);

        // ヘッドのリミットを超えていたら調整
        if (playerHead.localPosition.y > maxHeight)
        {
            playerHead.localPosition = new Vector3(playerHead.localPosition.x, maxHeight, playerHead.localPosition.z);
        }
    }

    protected void HeadRotation(bool toRight)
    {
        StartCoroutine(HeadRotationCoroutine(toRight));
    }

    /// <summary>
    /// Turns the head's yaw by 90 degrees at 1000 degrees per second, then snaps to the exact
    /// target to remove overshoot. At 60 fps each frame adds about 16.7 degrees, so the turn takes
    /// about 6 frames. Pitch and roll are set to 0 throughout.
    /// </summary>
    IEnumerator HeadRotationCoroutine(bool toRight)
    {
        float rightTarget = playerHead.eulerAngles.y + 90.0f;
        float leftTarget = playerHead.eulerAngles.y - 90.0f;
        float rightLeft = playerHead.eulerAngles.y;

        // The loop exits once the angle leaves the open band of plus or minus 90 around the
        // starting yaw.
        while (rightLeft < rightTarget && rightLeft > leftTarget)
        {
            if (toRight)
            {
                rightLeft += Time.deltaTime * 1000;
            }
            else
            {
                rightLeft -= Time.deltaTime * 1000;
            }

            playerHead.eulerAngles = new Vector3(0.0f, rightLeft, 0.0f);

            yield return 0;
        }

        if (toRight)
        {
            playerHead.eulerAngles = new Vector3(0.0f, rightTarget, 0.0f);
        }
        else
        {
            playerHead.eulerAngles = new Vector3(0.0f, leftTarget, 0.0f);
        }
    }

    /// <summary>
    /// タッチの長さを測定
    /// </summary>
    protected void UpdateTouchHoldTime()
    {
        if (isTouchOnScreen)
        {
            touchHoldTime += Time.deltaTime;

            // A hold longer than flickSensitivity on the right half redraws the arc each frame;
            // shorter holds can still count as flicks in OnTouchEnd.
            if (TeleportEnabled && touchPoint == TouchPoint.RIGHT && touchHoldTime > flickSensitivity)
            {
                teleport.DrawArc();
            }
        }
    }
    #endregion
}
