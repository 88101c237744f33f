/*
 * Toggles the cube's material colour between white and green; any colour other than exact white
 * becomes white.
 */
using UnityEngine;

public class Sample : MonoBehaviour
{
	public MeshRenderer cube;

	// Use this for initialization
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

	}

	public void ColorChange()
	{
		// Changing sharedMaterial recolours every renderer that uses that material.
		cube.sharedMaterial.color = cube.sharedMaterial.color == Color.white ? Color.green : Color.white;
	}
}
