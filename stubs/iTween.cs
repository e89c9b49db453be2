// Stand-in for the iTween animation plug-in: each tween reaches its end state at once, with no animation.
using UnityEngine;

public class iTween
{
	public static void RotateTo (GameObject target, Vector3 rotation, float time) {
		target.transform.eulerAngles = rotation;
	}

	// Scales from the given scale back to the current one, which is where it ends.
	public static void ScaleFrom (GameObject target, Vector3 scale, float time) {
	}
}
