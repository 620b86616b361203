/*
 * Records the start position, then every 300 seconds puts the object back there, starting 300
 * seconds in.
 */
using UnityEngine;

public class keepStill : MonoBehaviour 
{
		private Vector3 StartPos;
	
		void Start ()
		{
				StartPos = transform.position;
				InvokeRepeating("CheckH", 300f, 300f);
		}
		
		void CheckH()
		{
				if (transform.position != StartPos)
				{
						transform.position = StartPos;
				}
		}
}
