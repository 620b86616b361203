/*
 * Runs a touch-driven first-person sandbox player. A joystick pushes the body, a dragged finger
 * turns the body and tilts the camera, and a tap applies the tool that the string Selected names
 * when the finger lifts. The tool methods, OpenMenu and Buttons share the Selecting flag and the
 * button positions to run a pop-up menu in which the chosen tool's button always sits at sSpot.
 * Save and Load only arm saveAll or loadAll; Update then calls SaveCheck each frame, and SaveCheck
 * writes or rebuilds one block under BlockHolder per call through PlayerPrefs. Reset shows a
 * cached interstitial if one exists, and either its callbacks or its absence reload scene 0.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using ChartboostSDK;

public class firstPersonCtrl : MonoBehaviour 
{
		private Camera Cam;
		private Rigidbody RB;
		public Joystick Joy;
		/// <summary>
		/// Selecting is true while the menu is open and for 0.3 seconds after it closes (see sOff);
		/// tool taps and look drags are ignored during that time, so a menu tap is not also read as
		/// a tool tap.
		/// </summary>
		private bool Selecting;
		private float H;
		private float V;
	
		/// <summary>
		/// Name of the current tool. Every tap, selector and Buttons compares against these exact
		/// strings, so a new tool needs the same spelling in its selector, in Buttons and in
		/// CheckFinger.
		/// </summary>
		private string Selected = "Ragdoll";
		public GameObject RagFab;
		/// <summary>
		/// Screen slot for the selected tool's button, taken from ragButton at start.
		/// </summary>
		private Vector3 sSpot;
		public GameObject ragButton;
		public GameObject pushButton;
		public GameObject nadoButton;
		public GameObject boxButton;
		public GameObject remButton;
		public GameObject grabButton;
		public GameObject resetButton;
		public GameObject gamesButton;
		private Vector3 newBPos;
		/// <summary>
		/// The button that now sits at sSpot; it is swapped out when another tool is chosen.
		/// </summary>
		private GameObject currButt;
		public ParticleSystem Boom;
		public nadoCtrl Nado;
		public GameObject Box;
	
		private GameObject GroundCheck;
		private bool Grounded;
		private LayerMask Grnd;
		/// <summary>
		/// Set by a mid-air jump and cleared only by a jump from the ground, which allows one air
		/// jump.
		/// </summary>
		private bool Boosted;
		/// <summary>
		/// The body being carried; Update pulls it along, and OpenMenu or a second Grab tap drops
		/// it.
		/// </summary>
		private Rigidbody Grabbed;
		private GameObject HoldPoint;
	
		public AudioClip Woosh;
		public AudioClip Kick;
		
	
		private int Blocks;
		/// <summary>
		/// Count of stored blocks, read from PlayerPrefs at start; during a save it is also the
		/// index of the next block to write.
		/// </summary>
		private int savedBlocks;
		private int loadedBlocks;
		private bool saveAll;
		private bool loadAll;
		/// <summary>
		/// Snapshot of the block colliders under BlockHolder, taken when Save or Load starts.
		/// </summary>
		private BoxCollider[] currBlocks;
		/// <summary>
		/// Finger ids that own the look drag and the pending tap; -1 means none.
		/// </summary>
		private int rotFinger = -1;
		private int placingFinger = -1;
	
		public GameObject BlockHolder;
		public GameObject saveButton;
		public GameObject loadButton;
		public Material BricksTex;
		public Material WoodTex;
		public Material NeonTex;
	
		public GameObject brickFab;
		public GameObject woodFab;
		public GameObject neonFab;
		public GameObject brickButton;
		public GameObject woodButton;
		public GameObject clayButton;
		private GameObject blok;

		private GameObject ChartboostObject;
		
		void Start () 
		{
				Screen.SetResolution(800, 480, true);
				// Bit 8 only (1 << 8 = 256), so the ground check sees only layer 8.
				Grnd = 1 << 8;
				Cam = Camera.main;
				RB = GetComponent<Rigidbody>();
				sSpot = ragButton.transform.position;
				// Selected starts as Ragdoll, so its button is the one in the slot.
				currButt = ragButton;
				GroundCheck = transform.FindChild("GC").gameObject;
				HoldPoint = Cam.transform.FindChild("S").gameObject;
				// Loaded here so Load can rebuild a layout stored in an earlier session.
				savedBlocks = PlayerPrefs.GetInt("SavedBlocks", 0);
				// Hides the menu and leaves only the selected tool's button showing.
				Buttons();
			
				ChartboostObject = GameObject.Find("Chartboost");
			
				// Fetches an ad in advance so Reset can show it at once.
				Chartboost.cacheInterstitial(CBLocation.Default);
		}
	
		void OnEnable()
		{
				// Handlers are added here and removed in OnDisable, so the static events stop
				// calling this player once it is disabled or destroyed.
				Chartboost.didDismissInterstitial += didDismissInterstitial;
				Chartboost.didCloseInterstitial += didCloseInterstitial;

				Chartboost.didClickInterstitial += didClickInterstitial;
		}
	
		void OnDisable()
		{
				Chartboost.didDismissInterstitial -= didDismissInterstitial;
				Chartboost.didCloseInterstitial -= didCloseInterstitial;

				Chartboost.didClickInterstitial -= didClickInterstitial;
		}
	
		/// <summary>
		/// Dismissing, closing or clicking the ad all end the same way: the ad object is destroyed
		/// and scene 0 reloads, which finishes what Reset began.
		/// </summary>
		void didDismissInterstitial(CBLocation location)
		{
				Destroy(ChartboostObject);
				Application.LoadLevel(0);
		}

		void didCloseInterstitial(CBLocation location)
		{
				Destroy(ChartboostObject);
				Application.LoadLevel(0);
		}

		void didClickInterstitial(CBLocation location)
		{
				Destroy(ChartboostObject);
				Application.LoadLevel(0);
		}
		
		
		void Update() 
		{
				// Joystick axes are read each frame and applied as forces in FixedUpdate.
				H = Joy.position.x;
				V = Joy.position.y;
	
				// While a save or load is running, one block is handled per frame.
				if (saveAll || loadAll)
				{
						SaveCheck();
				}
	
				if (Grabbed != null)
				{
						// Pulls the held body toward the hold point; velocity is ten times the
						// gap, so a 1 unit gap gives 10 units per second.
						Grabbed.velocity = (HoldPoint.transform.position - Grabbed.transform.position) * 10f;
				}
	
				// Only the first two touches are examined; CheckFinger skips the joystick's touch
				// among them.
				if (Input.touchCount > 0)
				{
						CheckFinger(0);
						if (Input.touchCount > 1)
						{
								CheckFinger(1);
						}
				}
		}
			
		void FixedUpdate()
		{
				// The force is 150 per unit of stick, so a full forward push of 1 adds 150 along
				// the body's facing each physics step.
				RB.AddForce(transform.forward * V * 150f);
				RB.AddForce(transform.right * H * 150f);
		
				// Tests a sphere of radius 0.2 at the GC child against layer 8 only.
				Grounded = Physics.CheckSphere(GroundCheck.transform.position, 0.2f, Grnd);
		}
	
		
	
		/// <summary>
		/// Handles one touch. The first finger to move more than 0.5 pixels in a frame becomes the
		/// look finger. Any other finger that began and then lifts applies the current tool to what
		/// its ray hits at release. The joystick's finger is skipped, and so is every touch while
		/// Selecting is set.
		/// </summary>
		void CheckFinger(int index)
		{
				Touch touch = Input.GetTouch(index);
	
				if (Joy.lastFingerId != touch.fingerId && !Selecting)
				{
						Ray ray = Cam.ScreenPointToRay(touch.position);
						RaycastHit hit;
			
						// Cast on every call so the hit is current at release; when nothing is
						// hit, hit.collider is null and no tool acts.
						Physics.Raycast(ray, out hit);
			
						if (touch.phase == TouchPhase.Began)
						{
								// The latest finger to touch down is the one allowed to place.
								placingFinger = touch.fingerId;
						}
			
						if (touch.phase == TouchPhase.Moved)
						{
								// Once claimed, the look finger keeps control until it lifts, so a
								// second finger cannot take over mid-drag.
								if (rotFinger == -1)
								{
										if (touch.deltaPosition.magnitude > 0.5f)
										{
												rotFinger = touch.fingerId;
										}
								}
			
								if (rotFinger == touch.fingerId)
								{
										if (touch.deltaPosition.x > 0.5f)
										{
												// Yaw turns the whole body through angular velocity,
												// not the camera; 80 * deltaTime at 60 frames per
												// second is about 1.33 radians per second.
												RB.angularVelocity = transform.up * 80f * Time.deltaTime;
										}
										
										if (touch.deltaPosition.x < -0.5f)
										{
												RB.angularVelocity = transform.up * -80f * Time.deltaTime;
										}
										
										if (touch.deltaPosition.y > 0.5f)
										{
												// Pitch turns only the camera about its own right
												// axis, by about 1.25 degrees a frame at 60 frames
												// per second.
												Cam.transform.Rotate(Vector3.right * -75f * Time.deltaTime);
										}
										
										if (touch.deltaPosition.y < -0.5f)
										{
												Cam.transform.Rotate(Vector3.right * 75f * Time.deltaTime);
										}
								}
						}
			
						if (touch.phase == TouchPhase.Ended)
						{
								// A finger that became the look drag places nothing when it lifts.
								if (rotFinger != touch.fingerId)
								{
										if (touch.fingerId == placingFinger)
										{
												// Objects tagged Nope block every tool.
												if (hit.collider && hit.collider.tag != "Nope")
												{
														if (Selected == "Ragdoll" && hit.collider)
														{
																// Ragdolls are placed only on Ground or Crate
																// surfaces.
																if (hit.collider.tag == "Ground" || hit.collider.tag == "Crate")
																{
																		GameObject newRag = (GameObject)Instantiate(RagFab, hit.point, Quaternion.identity);
																		// Both arguments are ints, so the int overload of
																		// Random.Range applies and the yaw is a whole number
																		// from -180 to 179.
																		newRag.transform.Rotate(Vector3.up * Random.Range(-180, 180));
																}
														}
			
														if (Selected == "Box" && hit.collider)
														{
																// Spawned 6 units above the hit so that it falls
																// onto the spot.
																Instantiate(Box, new Vector3(hit.point.x, hit.point.y + 6f, hit.point.z), Quaternion.identity);
														}
			
														if (Selected == "Remove" && hit.collider)
														{
																if (hit.collider.tag == "Crate")
																{
																		Destroy(hit.collider.gameObject);
																}
																
																if (hit.collider.tag == "Guy")
																{
																		Destroy(hit.collider.gameObject);
																}
																
																if (hit.collider.tag == "Rag")
																{
																		// A Rag collider belongs to one part of a ragdoll,
																		// so the root of its hierarchy is destroyed to
																		// remove the whole body.
																		Destroy(hit.collider.transform.root.gameObject);
																}
																
																if (hit.collider.tag == "Block")
																{
																		Destroy(hit.collider.gameObject);
																}
														}
			
														if (Selected == "Push")
														{
																Boom.Emit(10);
																AudioSource.PlayClipAtPoint(Kick, transform.position);
					
																// The sphere has radius 2 and is centred 2 units in
																// front of the player, so it reaches up to 4 units
																// ahead.
																Collider[] hitItems = Physics.OverlapSphere(transform.position + transform.forward * 2f, 2f);
					
																for (int i = 0; i < hitItems.Length; i++)
																{
																		if (hitItems[i].GetComponent<Rigidbody>())
																		{
																				// Guy-tagged objects get a Ragdoll message before
																				// the force is applied.
																				if (hitItems[i].gameObject.tag == "Guy")
																				{
																						hitItems[i].gameObject.GetComponent<playerCtrl>().SendMessage("Ragdoll");
																				}
																				
																				if (hitItems[i].gameObject.tag == "Crate")
																				{
																						// Crates take this force and also the 8000 below,
																						// because they are not tagged Player.
																						hitItems[i].gameObject.GetComponent<Rigidbody>().AddExplosionForce(12000f, transform.position, 30f, 1f);
																				}
																				
																				// Every hit body except the player is thrown out
																				// from the player's position, with radius 30 and an
																				// upward modifier of 1.
																				if (hitItems[i].gameObject.tag != "Player")
																				{
																						hitItems[i].gameObject.GetComponent<Rigidbody>().AddExplosionForce(8000f, transform.position, 30f, 1f);
																				}
																		}
																}
														}
			
														if (Selected == "Grab")
														{
																// A tap while holding something releases it; no new
																// grab happens on that tap.
																if (Grabbed != null)
																{
																		Grabbed = null;
																		return;
																}
					
																if (Grabbed == null && hit.collider)
																{
																		if (hit.collider.tag == "Guy")
																		{
																				hit.collider.GetComponent<playerCtrl>().SendMessage("Ragdoll");
																				// The same screen ray is cast again after the
																				// Ragdoll message, so that the hit can land on a Rag
																				// part, which is then grabbed.
																				Ray ragRay = Cam.ScreenPointToRay(touch.position);
																				RaycastHit ragHit;
									
																				Physics.Raycast(ragRay, out ragHit);
									
																				if (ragHit.collider && ragHit.collider.tag == "Rag")
																				{
																						Grabbed = ragHit.collider.GetComponent<Rigidbody>();
																				}
																		}
					
																		if (hit.collider)
																		{
																				if (hit.collider.tag == "Rag")
																				{
																						Grabbed = hit.collider.GetComponent<Rigidbody>();
																				}
																				
																				if (hit.collider.tag == "Crate")
																				{
																						Grabbed = hit.collider.GetComponent<Rigidbody>();
																				}
																		}
																}
														}
			
														if (Selected == "Clay")
														{
																// Off a block, the new block is centred 0.5 above
																// the hit point. On a block, it copies that block's
																// rotation and sits at its centre plus the face
																// normal; for example, a block at (2, 0.5, 3) tapped
																// on top (normal 0, 1, 0) gets a neighbour at (2,
																// 1.5, 3).
																if (hit.collider.tag != "Block")
																{
																		blok = (GameObject)Instantiate(neonFab, new Vector3(hit.point.x, hit.point.y + 0.5f, hit.point.z), Quaternion.identity);
																}
					
																if (hit.collider.tag == "Block")
																{
																		blok = (GameObject)Instantiate(neonFab, hit.point, Quaternion.identity);
																		blok.transform.rotation = hit.collider.transform.rotation;
																		blok.transform.position = hit.collider.transform.position + hit.normal;
																}
					
																// Parenting under BlockHolder is what lets Save find
																// the block through GetComponentsInChildren.
																blok.transform.parent = BlockHolder.transform;
														}
														
														if (Selected == "Brick")
														{
																// Placed as in the Clay branch, with brickFab.
																if (hit.collider.tag != "Block")
																{
																		blok = (GameObject)Instantiate(brickFab, new Vector3(hit.point.x, hit.point.y + 0.5f, hit.point.z), Quaternion.identity);
																}
					
																if (hit.collider.tag == "Block")
																{
																		blok = (GameObject)Instantiate(brickFab, hit.point, Quaternion.identity);
																		blok.transform.rotation = hit.collider.transform.rotation;
																		blok.transform.position = hit.collider.transform.position + hit.normal;
																}
					
																blok.transform.parent = BlockHolder.transform;
														}
														
														if (Selected == "Wood")
														{
																// Placed as in the Clay branch, with woodFab.
																if (hit.collider.tag != "Block")
																{
																		blok = (GameObject)Instantiate(woodFab, new Vector3(hit.point.x, hit.point.y + 0.5f, hit.point.z), Quaternion.identity);
																}
					
																if (hit.collider.tag == "Block")
																{
																		blok = (GameObject)Instantiate(woodFab, hit.point, Quaternion.identity);
																		blok.transform.rotation = hit.collider.transform.rotation;
																		blok.transform.position = hit.collider.transform.position + hit.normal;
																}
					
																blok.transform.parent = BlockHolder.transform;
														}
			
														if (Selected == "Nado")
														{
																AudioSource.PlayClipAtPoint(Woosh, transform.position);
																// Shoot ignores calls while the tornado's return is
																// still pending.
																Nado.Shoot();
														}
													
														// Cleared after the tool acts, so only a new
														// touch-down can place again.
														placingFinger = -1;
														
												}
										}
									}
						}
				}
			
				// The look finger is let go when it lifts or is cancelled, also while the menu
				// settles.
				if ((touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) && touch.fingerId == rotFinger)
				{
						rotFinger = -1;
				}
		}
		
		void Games()
		{
				Chartboost.showMoreApps(CBLocation.Default);
		}
	
		/// <summary>
		/// If an interstitial is cached, shows it and leaves the reload to its callbacks; otherwise
		/// reloads scene 0 at once.
		/// </summary>
		void Reset()
		{
				if (Chartboost.hasInterstitial(CBLocation.Default))
				{
						Chartboost.showInterstitial(CBLocation.Default);
				}
		
				if (!Chartboost.hasInterstitial(CBLocation.Default))
				{
						Destroy(ChartboostObject);
						Application.LoadLevel(0);
				}
		}
	
		/// <summary>
		/// A ground jump adds 12 units per second upward and re-arms the air jump. One air jump
		/// adds 15. Further presses in the air do nothing until a ground jump clears Boosted.
		/// </summary>
		void Jump()
		{
				if (!Grounded && !Boosted)
				{
						RB.AddForce(transform.up * 15f, ForceMode.VelocityChange);
						Boosted = true;
				}
		
				if (Grounded)
				{
						RB.AddForce(transform.up * 12f, ForceMode.VelocityChange);
						Boosted = false;
				}
		}
	
		/// <summary>
		/// Every selector below repeats this pattern. Pressing the current tool while the menu is
		/// shut opens the menu, and pressing it while the menu is open closes it. Pressing another
		/// tool selects it, moves its button to sSpot and moves the old button to the spot the new
		/// one left, then closes the menu. For example, choosing Push from Ragdoll puts pushButton
		/// at sSpot and ragButton where pushButton was.
		/// </summary>
		void Rag()
		{
				if (Selected == "Ragdoll" && !Selecting)
				{
						OpenMenu();
						return;
				}
				
				if (Selected == "Ragdoll" && Selecting)
				{
						Buttons();
				}
				
				if (Selected != "Ragdoll")
				{
						Selected = "Ragdoll";
						newBPos = ragButton.transform.position;
			
						ragButton.transform.position = sSpot;
						currButt.transform.position = newBPos;
			
						currButt = ragButton;
			
						Buttons();
				}
		}
	
		void Push()
		{
				if (Selected == "Push" && !Selecting)
				{
						OpenMenu();
						return;
				}
				
				if (Selected == "Push" && Selecting)
				{
						Buttons();
				}
				
				if (Selected != "Push")
				{
						Selected = "Push";
						newBPos = pushButton.transform.position;
			
						pushButton.transform.position = sSpot;
						currButt.transform.position = newBPos;
			
						currButt = pushButton;
			
						Buttons();
				}
		}
	
		void Twister()
		{
				if (Selected == "Nado" && !Selecting)
				{
						OpenMenu();
						return;
				}
				
				if (Selected == "Nado" && Selecting)
				{
						Buttons();
				}
				
				if (Selected != "Nado")
				{
						Selected = "Nado";
						newBPos = nadoButton.transform.position;
			
						nadoButton.transform.position = sSpot;
						currButt.transform.position = newBPos;
			
						currButt = nadoButton;
			
						Buttons();
				}
		}
	
		void Boxx()
		{
				if (Selected == "Box" && !Selecting)
				{
						OpenMenu();
						return;
				}
				
				if (Selected == "Box" && Selecting)
				{
						Buttons();
				}
				
				if (Selected != "Box")
				{
						Selected = "Box";
						newBPos = boxButton.transform.position;
			
						boxButton.transform.position = sSpot;
						currButt.transform.position = newBPos;
			
						currButt = boxButton;
			
						Buttons();
				}
		}
	
		void Grab()
		{
				if (Selected == "Grab" && !Selecting)
				{
						OpenMenu();
						return;
				}
				
				if (Selected == "Grab" && Selecting)
				{
						Buttons();
				}
				
				if (Selected != "Grab")
				{
						Selected = "Grab";
						newBPos = grabButton.transform.position;
			
						grabButton.transform.position = sSpot;
						currButt.transform.position = newBPos;
			
						currButt = grabButton;
			
						Buttons();
				}
		}
	
		void Brick()
		{
				if (Selected == "Brick" && !Selecting)
				{
						OpenMenu();
						return;
				}
				
				if (Selected == "Brick" && Selecting)
				{
						Buttons();
				}
				
				if (Selected != "Brick")
				{
						Selected = "Brick";
						newBPos = brickButton.transform.position;
			
						brickButton.transform.position = sSpot;
						currButt.transform.position = newBPos;
			
						currButt = brickButton;
			
						Buttons();
				}
		}
	
		void Wood()
		{
				if (Selected == "Wood" && !Selecting)
				{
						OpenMenu();
						return;
				}
				
				if (Selected == "Wood" && Selecting)
				{
						Buttons();
				}
				
				if (Selected != "Wood")
				{
						Selected = "Wood";
						newBPos = woodButton.transform.position;
			
						woodButton.transform.position = sSpot;
						currButt.transform.position = newBPos;
			
						currButt = woodButton;
			
						Buttons();
				}
		}
	
		void Clay()
		{
				if (Selected == "Clay" && !Selecting)
				{
						OpenMenu();
						return;
				}
				
				if (Selected == "Clay" && Selecting)
				{
						Buttons();
				}
				
				if (Selected != "Clay")
				{
						Selected = "Clay";
						newBPos = clayButton.transform.position;
			
						clayButton.transform.position = sSpot;
						currButt.transform.position = newBPos;
			
						currButt = clayButton;
			
						Buttons();
				}
		}
	
		void Remove()
		{
				if (Selected == "Remove" && !Selecting)
				{
						OpenMenu();
						return;
				}
				
				if (Selected == "Remove" && Selecting)
				{
						Buttons();
				}
				
				if (Selected != "Remove")
				{
						Selected = "Remove";
						newBPos = remButton.transform.position;
			
						remButton.transform.position = sSpot;
						currButt.transform.position = newBPos;
			
						currButt = remButton;
			
						Buttons();
				}
		}
	
		/// <summary>
		/// Shows every button and drops any held body. The save and load buttons stay hidden while
		/// a save or load runs, and SaveCheck shows them when it finishes.
		/// </summary>
		void OpenMenu()
		{
				Selecting = true;
	
				ragButton.SetActive(true);
				pushButton.SetActive(true);
				nadoButton.SetActive(true);
				boxButton.SetActive(true);
				remButton.SetActive(true);
				
				grabButton.SetActive(true);
	
				woodButton.SetActive(true);
				clayButton.SetActive(true);
				brickButton.SetActive(true);
	
				resetButton.SetActive(true);
				gamesButton.SetActive(true);
	
				if (!saveAll && !loadAll)
				{	
						saveButton.SetActive(true);
						loadButton.SetActive(true);
				}
	
				if (Grabbed != null)
				{
						Grabbed = null;
				}
		}
	
		/// <summary>
		/// Closes the menu: hides every button, shows only the selected tool's button again, and
		/// clears Selecting 0.3 seconds later through sOff.
		/// </summary>
		void Buttons()
		{
				ragButton.SetActive(false);
				pushButton.SetActive(false);
				nadoButton.SetActive(false);
				boxButton.SetActive(false);
				remButton.SetActive(false);
				
				saveButton.SetActive(false);
				loadButton.SetActive(false);
				
				grabButton.SetActive(false);
	
				woodButton.SetActive(false);
				clayButton.SetActive(false);
				brickButton.SetActive(false);
	
				resetButton.SetActive(false);
				gamesButton.SetActive(false);
	
				if (Selected == "Ragdoll")
				{
						ragButton.SetActive(true);
				}
				
				if (Selected == "Push")
				{
						pushButton.SetActive(true);
				}
				
				if (Selected == "Nado")
				{
						nadoButton.SetActive(true);
				}
				
				if (Selected == "Box")
				{
						boxButton.SetActive(true);
				}
				
				if (Selected == "Remove")
				{
						remButton.SetActive(true);
				}
	
				if (Selected == "Grab")
				{
						grabButton.SetActive(true);
				}
	
				if (Selected == "Brick")
				{
						brickButton.SetActive(true);
				}
	
				if (Selected == "Wood")
				{
						woodButton.SetActive(true);
				}
	
				if (Selected == "Clay")
				{
						clayButton.SetActive(true);
				}
			
				Invoke("sOff", .3f);
		}
			
		void sOff()
		{
				Selecting = false;
		}
	
		/// <summary>
		/// Starts only when neither a save nor a load is running; the writing itself happens one
		/// block per frame in SaveCheck.
		/// </summary>
		void Save()
		{
				if (!loadAll && !saveAll)
				{
						currBlocks = BlockHolder.transform.GetComponentsInChildren<BoxCollider>();
						// Resets the index so that writing starts at Block0.
						savedBlocks = 0;
						saveAll = true;
						Buttons();
				}
		}
	
		void Load()
		{
				if (!saveAll && !loadAll)
				{
						currBlocks = BlockHolder.transform.GetComponentsInChildren<BoxCollider>();
			
						foreach (BoxCollider b in currBlocks)
						{
								// Clears the current layout before the stored one is rebuilt.
								Destroy(b.gameObject);
						}
			
						// The number of blocks to rebuild is savedBlocks, from the last save or
						// from PlayerPrefs at start.
						loadedBlocks = 0;
			
						loadAll = true;
						Buttons();
				}
		}
	
		/// <summary>
		/// Advances a running save or load by at most one block per call.
		/// </summary>
		void SaveCheck()
		{
				if (saveAll)
				{
						if (savedBlocks < currBlocks.Length)
						{
								// Saved form is the position in full, with "." as the decimal point
								// whatever the device's culture, for example "(1, 2.25, 3)", then a
								// type digit: 1 brick, 2 wood, 3 neon.
								Vector3 savePos = currBlocks[savedBlocks].transform.position;
								string blockST = string.Format(CultureInfo.InvariantCulture, "({0:R}, {1:R}, {2:R})", savePos.x, savePos.y, savePos.z);
					
								// The block type is found by matching the main texture name
								// against those of the three reference materials.
								if (currBlocks[savedBlocks].GetComponent<Renderer>().material.mainTexture.name == BricksTex.mainTexture.name)
								{
										blockST += "1";
								}
					
								if (currBlocks[savedBlocks].GetComponent<Renderer>().material.mainTexture.name == WoodTex.mainTexture.name)
								{
										blockST += "2";
								}
					
								if (currBlocks[savedBlocks].GetComponent<Renderer>().material.mainTexture.name == NeonTex.mainTexture.name)
								{
										blockST += "3";
								}
					
								// Keys are Block0, Block1 and so on, in the child order under
								// BlockHolder.
								PlayerPrefs.SetString("Block" + savedBlocks ,blockST);
				
								savedBlocks++;
						}
			
						// Also reached on the first call when there are no blocks, which stores a
						// count of 0.
						if (savedBlocks == currBlocks.Length)
						{
								PlayerPrefs.SetInt("SavedBlocks", savedBlocks);
								saveAll = false;
				
								// Shows save and load again only if the menu is fully open, since
								// OpenMenu kept them hidden during the save.
								if (Selecting && !IsInvoking("sOff"))
								{
										saveButton.SetActive(true);	
										loadButton.SetActive(true);
								}
						}
				}
		
				if (loadAll)
				{
						if (savedBlocks > loadedBlocks)
						{
								string blockST = PlayerPrefs.GetString("Block" + loadedBlocks, "notfound");
				
								if (blockST != "notfound")
								{
										char[] charFilter = { '(', ')', ',' };
										// Splitting "(1, 2.25, 3)1" gives "", "1", " 2.25", " 3",
										// "1": index 0 is empty, indices 1 to 3 are the
										// coordinates with leading spaces that float.Parse
										// accepts, and index 4 is the type digit.
										string[] splitST = blockST.Split(charFilter);
										Vector3 blockPos = Vector3.zero;
										// Read with the invariant culture the save wrote in.
										blockPos.x = float.Parse(splitST[1], CultureInfo.InvariantCulture);
										blockPos.y = float.Parse(splitST[2], CultureInfo.InvariantCulture);
										blockPos.z = float.Parse(splitST[3], CultureInfo.InvariantCulture);
					
										float blockType = float.Parse(splitST[4]);
					
										if (blockType == 1)
										{
												GameObject newBlock = (GameObject)Instantiate(brickFab, blockPos, Quaternion.identity);
												// Parented like placed blocks so that a later save
												// includes it.
												newBlock.transform.parent = BlockHolder.transform;
										}
					
										if (blockType == 2)
										{
												GameObject newBlock = (GameObject)Instantiate(woodFab, blockPos, Quaternion.identity);
												newBlock.transform.parent = BlockHolder.transform;
										}
					
										if (blockType == 3)
										{
												GameObject newBlock = (GameObject)Instantiate(neonFab, blockPos, Quaternion.identity);
												newBlock.transform.parent = BlockHolder.transform;
										}
					
										Blocks ++;
										loadedBlocks ++;
								}
						}
			
						// Finishes once the stored count is reached; with a count of 0 this is
						// true on the first call.
						if (savedBlocks == loadedBlocks)
						{
								loadAll = false;
				
								if (Selecting && !IsInvoking("sOff"))
								{
										saveButton.SetActive(true);	
										loadButton.SetActive(true);
								}
						}
				}
		}
}
