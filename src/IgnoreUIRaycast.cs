/*
 * Rejects every UI raycast location, so pointer events skip this element and reach what lies
 * behind it.
 */
using UnityEngine;

public class IgnoreUIRaycast : MonoBehaviour, ICanvasRaycastFilter {
	
	public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
	{
		return false;
	}
}
