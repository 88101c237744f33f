/*
 * On the first active-scene change, turns XR off if no VRDeviceController instance exists and
 * resets every camera's aspect. It then destroys itself, so it acts only once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

public class VRDeviceDetector : MonoBehaviour
{

	private void Awake()
	{
		SceneManager.activeSceneChanged += OnActiveSceneChange;
	}

	private void Start()
	{

	}

	private void Update()
	{

	}


	private void OnActiveSceneChange(Scene prevScene, Scene nextScene)
	{
		SceneManager.activeSceneChanged -= OnActiveSceneChange;

		if (VRDeviceController.Instance == null)
		{
			XRSettings.enabled = false;
			XRSettings.LoadDeviceByName("None");
		}

		var cameraList = GameObject.FindObjectsOfType(typeof(Camera)) as Camera[];
		foreach (var camera in cameraList)
		{
			// This returns the aspect to the screen's ratio once XR is off.
			camera.ResetAspect();
		}

		Destroy(this.gameObject);

	}
}
