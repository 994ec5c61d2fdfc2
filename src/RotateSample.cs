using UnityEngine;

/// <summary>
/// Rotation Sample Script.
/// </summary>

public class RotateSample : MonoBehaviour
{
	void Start ()
	{
		//rotation the parent:
		iTween.RotateBy(gameObject, iTween.Hash("x", .25, "easeType", "easeInOutBack", "loopType", "pingPong", "delay", .4));
	}
}
