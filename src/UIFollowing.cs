/*
 * Keeps a canvas facing the player by turning it about the vertical axis toward the camera's
 * rotation whenever the two rotations differ by more than 25 degrees. The isFollowing flag stops
 * Update from starting a second turn while one is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIFollowing : MonoBehaviour
{
    [SerializeField]
    Transform playerCamera;

    [SerializeField]
    Transform playerCanvas;

    bool isFollowing;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!isFollowing)
        {
            Quaternion headRot = playerCamera.rotation;
            Quaternion uiRot = playerCanvas.rotation;
            float gap = Quaternion.Angle(headRot, uiRot);

            if(gap > 25f || gap < -25f)
            {
                StartCoroutine(UIFollowingCoroutine());
            }
        }
    }

    /// <summary>
    /// UI追従更新 Coroutine
    /// </summary>
    IEnumerator UIFollowingCoroutine()
    {
        isFollowing = true;

        float ratio = 0;

        // The target rotation is captured once, so head movement during the turn is only picked up
        // by a later run.
        Quaternion headRot = playerCamera.rotation;
        Quaternion uiRot = playerCanvas.rotation;

        while (ratio <= 1.0f)
        {
            // Each step slerps from the latest uiRot by a ratio that keeps growing, so the canvas
            // eases toward headRot over about one second of accumulated deltaTime.
            uiRot = Quaternion.Slerp(uiRot, headRot, ratio);
            ratio += Time.deltaTime;

            //UIをy軸のみ回転させる
            playerCanvas.eulerAngles = new Vector3(0, uiRot.eulerAngles.y, 0);

            yield return new WaitForFixedUpdate();
        }

        isFollowing = false;
    }
}
