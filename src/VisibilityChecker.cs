/*
 * isVisible follows Unity's renderer visibility callbacks for this object.
 */
using UnityEngine;

public class VisibilityChecker : MonoBehaviour {

	public bool isVisible;
	void OnBecameVisible()
	{
		isVisible = true;
	}


	void OnBecameInvisible()
	{
		isVisible = false;
	}
}
