// Stand-in for the game engine's on-screen touch joystick asset: centre (100, 100), radius 100
// pixels. A touch that begins within it is its finger until that finger lifts.
using UnityEngine;

public class Joystick : MonoBehaviour
{
	/// <summary>The finger's offset from the centre over the radius, each axis within -1..1.</summary>
	public Vector2 position;
	public int lastFingerId = -1;

	void Update()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			Vector2 offset = touch.position - new Vector2(100, 100);
			if (touch.phase == TouchPhase.Began && lastFingerId == -1 && offset.magnitude <= 100)
			{
				lastFingerId = touch.fingerId;
			}
			if (touch.fingerId != lastFingerId)
			{
				continue;
			}
			if (touch.phase == TouchPhase.Ended)
			{
				position = Vector2.zero;
				lastFingerId = -1;
			}
			else
			{
				position = new Vector2(Clamp(offset.x / 100), Clamp(offset.y / 100));
			}
		}
	}

	static float Clamp(float value) => System.Math.Max(-1, System.Math.Min(1, value));
}
