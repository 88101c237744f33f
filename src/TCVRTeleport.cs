/*
 * Draws a curved aiming arc from a ray origin and moves the player to where it lands.
 * TCVRBehaviour calls DrawArc each frame of a long right-half hold and calls Move on release.
 * DrawArc bends a chain of short raycasts downward, colours the LineRenderer and places the marker
 * sprite on the first child. Update fades the line in over about half a second of standby, and
 * only then sets isActive, which lets a hit count as teleportable. Move runs Teleportation behind
 * a black TCVRBlink fade and resets the standby state.
 */
using System.Collections.Generic;
using UnityEngine;

public class TCVRTeleport : MonoBehaviour
{
    /// <summary>
    /// A hit must be on one of these layers to allow a teleport; ignoreLayer is left out of the
    /// raycasts entirely.
    /// </summary>
    [SerializeField]
    private LayerMask raycastLayer;
    [SerializeField]
    private LayerMask ignoreLayer;

    [Header("*Optional")]
    [SerializeField]
    private Transform rayOrigin = null;

    /// <summary>
    /// Sets the step length: each step is maxDistance * 0.01, so a value of 5 gives 0.05 units.
    /// </summary>
    [SerializeField]
    private float maxDistance = 5.0f;
    /// <summary>
    /// Upper limit on arc steps for each DrawArc call.
    /// </summary>
    [SerializeField, Range(100.0f, 500.0f)]
    private float lineSegments = 300.0f;

    [SerializeField]
    private AnimationCurve lineCurve = null;

    [SerializeField]
    private Sprite enableIcon = null;

    [SerializeField]
    private Sprite disableIcon = null;

    [SerializeField]
    private AudioClip teleportSound = null;

    [SerializeField]
    private Color activeColor = new Color(0.5f, 0.5f, 1.0f, 0.8f);

    [SerializeField]
    private Color disableColor = new Color(1.0f, 0.5f, 0.5f, 0.8f);

    /// <summary>
    /// Grey used while the line is still loading, before isActive is set.
    /// </summary>
    private Color standByColor = new Color(0.5f, 0.5f, 0.5f, 0.8f);

    private TCVRBehaviour tcvr = null;
    private SpriteRenderer teleportPoint = null;
    private LineRenderer lineRenderer = null;
    private AudioSource asTeleport = null;
    private bool isTeleportable = false;
    private Vector3 destinationNormal;
    private bool isStandBy = false;
    private bool isActive = false;
    private float loadTime = 0.0f;

    private void Start()
    {
        // Uses the Instance set in TCVRBehaviour.Awake, since Awake runs before Start.
        tcvr = TCVRBehaviour.Instance;

        if (rayOrigin == null)
        {
            rayOrigin = tcvr.playerHead;
        }

        // Expects the marker SpriteRenderer on this object's first child.
        teleportPoint = transform.GetChild(0).GetComponent<SpriteRenderer>();

        lineRenderer = gameObject.AddComponent<LineRenderer>();
        // ライン表示に使うマテリアルを作成
        lineRenderer.material = new Material(Shader.Find("Sprites/Default"));
        // 線の太さや始点・終点の色を設定
        lineRenderer.startWidth = 0.025f;
        lineRenderer.endWidth = 0.015f;
        lineRenderer.startColor = new Color(standByColor.r, standByColor.g, standByColor.b, 0.5f);
        lineRenderer.endColor = new Color(standByColor.r, standByColor.g, standByColor.b, 0.0f);

        // ライン表示を重くしないために影使わない
        lineRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        lineRenderer.receiveShadows = false;
        VisibleLine(false);

        // テレポート音の設定
        if (teleportSound != null)
        {
            asTeleport = gameObject.AddComponent<AudioSource>();
            asTeleport.clip = teleportSound;
            asTeleport.loop = false;
            asTeleport.playOnAwake = false;
        }
    }

    private void Update()
    {
        // The marker is shown exactly while isActive is true.
        teleportPoint.gameObject.SetActive(isActive);

        if (isStandBy)
        {
            // loadTime reaches 1 after 0.5 s of standby, moving the end alpha key outward so the
            // visible part of the line grows; at that point the arc becomes active.
            loadTime += Time.deltaTime * 2;

            Gradient g = lineRenderer.colorGradient;
            g.SetKeys(
                new GradientColorKey[] { new GradientColorKey(g.colorKeys[0].color, 0.0f), new GradientColorKey(g.colorKeys[1].color, 1.0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(g.alphaKeys[0].alpha, 0.0f), new GradientAlphaKey(g.alphaKeys[1].alpha, loadTime) }
            );
            lineRenderer.colorGradient = g;

            if (g.alphaKeys[1].time >= 1.0f)
            {
                isActive = true;
            }
        }
    }

    public void DrawArc()
    {
        // The first call of a hold pulls the end alpha key near the start before standby loading
        // begins.
        if (!isStandBy)
        {
            Gradient g = lineRenderer.colorGradient;
            g.SetKeys(
                new GradientColorKey[] { new GradientColorKey(g.colorKeys[0].color, 0.0f), new GradientColorKey(g.colorKeys[1].color, 1.0f) },
                new GradientAlphaKey[] { new GradientAlphaKey(g.alphaKeys[0].alpha, 0.0f), new GradientAlphaKey(g.alphaKeys[1].alpha, 0.1f) }
            );
            lineRenderer.colorGradient = g;

            isStandBy = true;
        }

        VisibleLine(true);
        // Linerendererの描写に使用する配列
        List<Vector3> points = new List<Vector3>();
        // 中心位置からレイの方向を算出
        Vector3 controlPointV = rayOrigin.TransformDirection(Vector3.forward);

        RaycastHit hit = new RaycastHit();
        bool raycast = false;
        float distance = 0.0f;

        Vector3 startPosition = rayOrigin.position;
        Quaternion currentRayRotation = rayOrigin.rotation;

        //中心（カメラ）から始まるように設定
        points.Add(rayOrigin.position);

        // A previous point one unit behind the origin makes the first ray point straight along
        // forward; after that, each ray follows the previous step's direction.
        Vector3 currentSegmentPos = rayOrigin.position - rayOrigin.forward;
        Vector3 currentForward = rayOrigin.forward;
        // The target direction is almost straight down with a slight forward lean, and each step
        // turns at most 1 degree toward it.
        Vector3 throwDirection = new Vector3(rayOrigin.forward.x * 0.01f, -1.0f, rayOrigin.forward.z * 0.01f);

        for (int i = 0; i < lineSegments; i++)
        {
            Quaternion targetRotation = Quaternion.LookRotation(throwDirection);
            currentRayRotation = Quaternion.RotateTowards(currentRayRotation, targetRotation, 1.0f);

            Ray ray = new Ray(startPosition, startPosition - currentSegmentPos);
            float scalar = maxDistance * 0.01f;
            // Example: a maxDistance of 5 gives 0.05 per step and a 0.055 ray, slightly longer
            // than the step so consecutive rays overlap.
            float raySize = scalar * 1.1f;

            raycast = Physics.Raycast(ray, out hit, raySize, ~ignoreLayer);

            if (raycast)
            {
                bool compareLayer = CompareLayer(raycastLayer, hit.collider.gameObject.layer);
                // Before loading finishes, any hit shows grey and leaves isTeleportable unchanged.
                if (isActive)
                {
                    if (compareLayer)
                    {
                        isTeleportable = true;
                        teleportPoint.sprite = enableIcon;
                        lineRenderer.startColor = new Color(activeColor.r, activeColor.g, activeColor.b, 0.8f);
                        lineRenderer.endColor = new Color(activeColor.r, activeColor.g, activeColor.b, 0.0f);
                    }
                    else
                    {
                        isTeleportable = false;
                        teleportPoint.sprite = disableIcon;
                        lineRenderer.startColor = new Color(disableColor.r, disableColor.g, disableColor.b, 0.8f);
                        lineRenderer.endColor = new Color(disableColor.r, disableColor.g, disableColor.b, 0.0f);
                    }
                }
                else
                {
                    lineRenderer.startColor = new Color(standByColor.r, standByColor.g, standByColor.b, 0.5f);
                    lineRenderer.endColor = new Color(standByColor.r, standByColor.g, standByColor.b, 0.0f);
                }
                // The hit ends the arc; its normal is kept to orient the marker when the target is
                // not valid.
                distance += (startPosition - hit.point).magnitude;
                points.Add(hit.point);
                destinationNormal = hit.normal;
                break;
            }
            else
            {
                // Once the direction reaches the target without a hit, this step is stretched to
                // the full maxDistance.
                if (currentRayRotation == targetRotation)
                {
                    scalar = maxDistance;
                    points.Add(startPosition);
                }
            }

            currentForward = currentRayRotation * Vector3.forward;

            currentSegmentPos = startPosition;
            startPosition = startPosition + currentForward * scalar;

            distance += scalar;
            points.Add(startPosition);

            // The arc reached its final downward direction without landing, so the teleporter is
            // disabled.
            if (currentRayRotation == targetRotation)
            {
                DisableTeleporter();
                break;
            }
        }

        lineRenderer.positionCount = points.Count;
        lineRenderer.SetPositions(points.ToArray());

        teleportPoint.transform.position = hit.point;
        // Valid targets turn the marker to face the player's root and then lay it flat at -90
        // pitch; otherwise it lies along the surface normal.
        if (isTeleportable)
        {
            teleportPoint.transform.LookAt(tcvr.targetPlayer.position);
            teleportPoint.transform.eulerAngles = new Vector3(-90.0f, teleportPoint.transform.eulerAngles.y, 0.0f);
        }
        else
        {
            teleportPoint.transform.rotation = Quaternion.LookRotation(destinationNormal);
        }

        if (!raycast)
        {
            DisableTeleporter();
        }

        // The first touch's drag re-aims the origin at 0.1 degrees per pixel, so 50 px upward
        // tilts it 5 degrees up and dragging right turns it right.
        if (Input.touches.Length > 0)
        {
            var touch = Input.touches[0];
            var movement = touch.deltaPosition * 0.1f;
            var targetRotation = Quaternion.Euler(rayOrigin.localEulerAngles.x - movement.y,
                                                  rayOrigin.localEulerAngles.y + movement.x,
                                                  0.0f);
            rayOrigin.localRotation = targetRotation;
        }
    }

    private void Teleportation()
    {
        if (asTeleport != null)
        {
            asTeleport.Play();
        }

        TCVRBlink.Instance.Blink(0.15f, 0.3f, Color.black, () =>
        {
            tcvr.targetPlayer.position = teleportPoint.transform.position;
            // Measured after the root has moved, this is the horizontal gap from camera to marker.
            // When the camera moves with targetPlayer, adding it brings the camera's x and z onto
            // the marker; for example, a camera 0.3 right of the root leaves the root 0.3 left of
            // the marker.
            var distance = new Vector3(teleportPoint.transform.position.x - tcvr.playerCamera.transform.position.x, 0.0f, teleportPoint.transform.position.z - tcvr.playerCamera.transform.position.z);
            tcvr.targetPlayer.position += distance;
        });
    }

    /// <summary>
    /// Every release resets standby, so the next hold fades the line in again from zero.
    /// </summary>
    public void Move()
    {
        if (isTeleportable)
        {
            Teleportation();
            isTeleportable = false;
        }

        VisibleLine(false);
        isStandBy = false;
        isActive = false;
        loadTime = 0.0f;
    }

    /// <summary>
    /// 補助線の可視化
    /// </summary>
    /// <param name="isVisible">可・不可</param>
    public void VisibleLine(bool isVisible)
    {
        // Acts only when visibility changes, and each change resets the origin's local rotation,
        // which discards any drag aim from the last hold.
        if (lineRenderer.enabled == !isVisible)
        {
            lineRenderer.enabled = isVisible;
            rayOrigin.localRotation = Quaternion.identity;
        }
    }

    private void DisableTeleporter()
    {
        isTeleportable = false;
        teleportPoint.sprite = disableIcon;
        lineRenderer.startColor = new Color(disableColor.r, disableColor.g, disableColor.b, 0.8f);
        lineRenderer.endColor = new Color(disableColor.r, disableColor.g, disableColor.b, 0.0f);
        // With isActive false, the marker is hidden on the next Update.
        isActive = false;
    }

    /// <summary>
    /// 度数法の角度からtanの値を返す
    /// </summary>
    /// <param name="degrees">度数法の角度</param>
    private float DegreesToTan(float degrees)
    {
        // 度数法の角度を弧度法の角度に変換
        var radians = degrees * Mathf.PI / 180;
        // tanを計算
        return Mathf.Tan(radians);
    }

    private bool CompareLayer(LayerMask mask, int layer)
    {
        // Tests the layer's bit: layer 8 is 1 << 8 = 256, so the result is true only if the mask
        // has 256 set.
        if ((1 << layer & mask) == 0)
        {
            return false;
        }
        return true;
    }
}
