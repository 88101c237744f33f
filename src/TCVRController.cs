/*
 * Concrete subclass that adds nothing and lets TCVRBehaviour sit on a GameObject.
 */
using UnityEngine;

public class TCVRController : TCVRBehaviour
{
	
}
