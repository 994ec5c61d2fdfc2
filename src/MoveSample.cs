using UnityEngine;

/// <summary>
/// Move Sample Script.
/// </summary>

public class MoveSample : MonoBehaviour
{
	void Start ()
	{
		//moves the parent back and forth using the ease type InOutExpo:
		iTween.MoveBy(gameObject, iTween.Hash("x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1));
	}
}
