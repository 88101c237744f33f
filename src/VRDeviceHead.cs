/*
 * Each frame while XR is off, copies the tracked centre-eye position and rotation onto this
 * object's local transform, so the object follows the head.
 */
using UnityEngine;
using UnityEngine.XR;

public class VRDeviceHead : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
		if(XRSettings.enabled == false)
		{
			transform.localPosition = InputTracking.GetLocalPosition(XRNode.CenterEye);
			transform.localRotation = InputTracking.GetLocalRotation(XRNode.CenterEye);
		}
	}

}
