/*
 * Moves this object up 0.1 world units every physics step.
 */
using UnityEngine;

public class raiseUp : MonoBehaviour {
	
	void FixedUpdate () {
        transform.Translate(Vector3.up * .1f, Space.World);
	}
}
