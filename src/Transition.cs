/*
 * Loads the named scene in place of the current one; the name must be listed in the build
 * settings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Transition : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public void OnTransition(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
	}
}
