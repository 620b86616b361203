/*
 * After other updates each frame, snaps to Target's position and rotation. With S set, it then
 * steps 2 units back and 1 up along its own axes, and when Dead it aims at H.
 */
using UnityEngine;

public class followPlayer : MonoBehaviour 
{
		public Transform Target;
		public bool Dead;
		public Transform H;
		public bool S;
	
	
		void LateUpdate()
		{
				if (Target != null)
				{
						transform.position = Target.transform.position;
						transform.rotation = Target.transform.rotation;
			
						if (S)
						{
								transform.Translate(Vector3.forward * -2f);
								transform.Translate(Vector3.up * 1f);
						}
				}
		
				if (Dead && H != null)
				{
						transform.LookAt(H.position);
				}
		}
}
