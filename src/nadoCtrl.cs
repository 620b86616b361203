/*
 * Spins the object 12 degrees about world up each physics step. Shoot moves it under the player at
 * its own height and launches it forward at 8 units per second; GoBack returns and stops it 2
 * seconds later.
 */
using UnityEngine;

public class nadoCtrl : MonoBehaviour 
{
		private Vector3 startPos;
		private GameObject Player;
		private Rigidbody RB;
	
		void Start ()
		{
				RB = GetComponent<Rigidbody>();
				Player = GameObject.FindGameObjectWithTag("Player");
				startPos = transform.position;
		}
	
		public void Shoot()
		{
				// Shots are ignored while a return is still pending.
				if (!IsInvoking("GoBack"))
				{
						transform.position = new Vector3(Player.transform.position.x, transform.position.y, Player.transform.position.z);
						RB.AddForce(Player.transform.forward * 8f, ForceMode.VelocityChange);
						Invoke("GoBack", 2f);
				}
		}
	
		void GoBack()
		{
				transform.position = startPos;
				RB.velocity = Vector3.zero;
		}
	
		void FixedUpdate() 
		{
				transform.Rotate(Vector3.up * 12f, Space.World);
		}
}
