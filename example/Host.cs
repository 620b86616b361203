// The start: a console host that does the engine's part of running the game. It builds scene 0 in
// code, as a scene would hold it, then reads commands from standard input, one a line, feeds the
// touches and clicks they describe to the game, and prints what the level holds.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	static readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();

	public static void Main()
	{
		Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			Run(line);
		}
	}

	/// <summary>Registers the level builder and loads level 0.</summary>
	public static void Start()
	{
		Engine.builder = Build;
		Engine.Load(0);
	}

	/// <summary>Runs one command line; a line that fails prints one error line.</summary>
	public static void Run(string line)
	{
		// Everything after the first '#' is dropped, and runs of spaces collapse. For example,
		// "drag 400 240 10 0 3 # swipe" becomes the words drag, 400, 240, 10, 0, 3. A blank or
		// comment-only line leaves no words and is skipped.
		string[] words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		// Numbers are parsed with the invariant culture, so "0.5" reads the same under any locale.
		// A missing word or a bad number throws, and the catch below prints that.
		float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
		try
		{
			switch (words[0])
			{
				case "tap":
					Gesture(new Vector2(Number(1), Number(2)), Vector2.zero, 0, false);
					break;
				case "drag":
					// The frame count is truncated to an int. For example, "drag 400 240 10 0 3"
					// begins at (400, 240), moves three frames, and ends at (430, 240), which is
					// five frames in all.
					Gesture(new Vector2(Number(1), Number(2)), new Vector2(Number(3), Number(4)), (int)Number(5), false);
					break;
				case "stick":
					// The finger starts at (100, 100), the Joystick script's centre, and holds
					// after its first step. For example, "stick 50 0 10" moves to (150, 100) once,
					// then stays for nine frames and lifts.
					Gesture(new Vector2(100, 100), new Vector2(Number(1), Number(2)), (int)Number(3), true);
					break;
				case "press":
					Button button = buttons[words[1]];
					// A hidden button is reported and still clicked; Button.Click then does
					// nothing.
					if (!button.gameObject.activeInHierarchy)
					{
						Console.WriteLine($"{words[1]} is hidden");
					}
					button.Click();
					break;
				case "send":
					// GameObject.Find matches the exact name among active objects only.
					GameObject target = GameObject.Find(words[1]);
					if (target == null)
					{
						Console.WriteLine($"no object {words[1]}");
						break;
					}
					// The optional fourth word goes as a float, which Call converts to the
					// receiving method's parameter type.
					target.SendMessage(words[2], words.Length > 3 ? Number(3) : null);
					break;
				case "wait":
					// A count of zero or less runs no frames, and a fraction is truncated.
					for (int i = (int)Number(1); i > 0; i--)
					{
						Engine.Frame();
					}
					break;
				case "look":
					foreach (GameObject g in Engine.objects.Where(g => g.transform.parent == null).ToList())
					{
						Look(g, "");
					}
					break;
				default:
					Console.WriteLine($"unknown command {words[0]}");
					break;
			}
		}
		catch (Exception e)
		{
			// Script methods run through reflection, which wraps their exceptions, so the inner
			// exception's message is the one shown.
			Console.WriteLine($"{line.Trim()}: {(e.InnerException ?? e).Message}");
		}
	}

	/// <summary>
	/// One finger: a Began frame, then each frame it moves by step (with hold, only in the first
	/// of those frames, then it stays), then an Ended frame.
	/// </summary>
	static void Gesture(Vector2 at, Vector2 step, int frames, bool hold)
	{
		// A gesture takes frames + 2 engine frames: Began, one per step, then Ended.
		Feed(at, Vector2.zero, TouchPhase.Began);
		for (int i = 0; i < frames; i++)
		{
			// The first step always moves; with hold, the later frames are Stationary with a zero
			// delta.
			bool moving = i == 0 || !hold;
			if (moving)
			{
				at += step;
			}
			Feed(at, moving ? step : Vector2.zero, moving ? TouchPhase.Moved : TouchPhase.Stationary);
		}
		Feed(at, Vector2.zero, TouchPhase.Ended);
	}

	static void Feed(Vector2 at, Vector2 delta, TouchPhase phase)
	{
		// The touch keeps fingerId 0. Clearing the touches after the frame means later "wait"
		// frames see no finger.
		Input.touches = new[] { new UnityEngine.Touch { position = at, deltaPosition = delta, phase = phase } };
		Engine.Frame();
		Input.touches = new UnityEngine.Touch[0];
	}

	static void Look(GameObject g, string indent)
	{
		// Returning here also skips the whole subtree, so the hidden Prefabs and its templates
		// never print.
		if (!g.activeSelf)
		{
			return;
		}
		Renderer renderer = g.GetComponent<Renderer>();
		// Objects without a renderer print no colours.
		string colours = renderer == null ? "" : " " + string.Join(" ", renderer.materials.Select(m => m.color));
		Console.WriteLine($"{indent}{g.name} [{g.tag}] {g.transform.position} facing {g.transform.forward}{colours}");
		foreach (Transform child in g.transform.children)
		{
			Look(child.gameObject, indent + "  ");
		}
	}

	static GameObject Make(string name, GameObject parent, Vector3 localPosition, string tag = "Untagged")
	{
		GameObject g = new GameObject(name) { tag = tag };
		// The parent is set before localPosition, because setting a parent keeps the world
		// position. For example, a child made at (0, -1, 0) under the player at (0, 1, 0) ends at
		// world (0, 0, 0).
		g.transform.parent = parent?.transform;
		g.transform.localPosition = localPosition;
		return g;
	}

	static BoxCollider Box(GameObject g, float x, float y, float z)
	{
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = new Vector3(x, y, z);
		return box;
	}

	/// <summary>Scene 0: ground, a wall, the player and its tools, townspeople and props.</summary>
	static void Build(int level)
	{
		// Clearing drops the buttons of the previous build, whose objects Load has already
		// removed.
		buttons.Clear();
		GameObject ground = Make("Ground", null, new Vector3(0, -0.5f, 0), "Ground");
		ground.layer = 8;
		Box(ground, 200, 1, 200);
		Box(Make("Wall", null, new Vector3(-6, 2, 10), "Nope"), 1, 4, 10);

		GameObject prefabs = Make("Prefabs", null, Vector3.zero);
		// Hiding the parent keeps the templates' scripts out of every frame and out of Find.
		// Instantiate still gives active clones, because each template's own activeSelf stays
		// true.
		prefabs.SetActive(false);
		GameObject ragFab = Make("Ragdoll", prefabs, Vector3.zero);
		// The three 0.5-unit cubes sit centred at heights 0.25, 0.75 and 1.25, so they stack
		// without gaps.
		foreach (var (part, y) in new[] { ("Legs", 0.25f), ("Body", 0.75f), ("Head", 1.25f) })
		{
			GameObject limb = Make(part, ragFab, new Vector3(0, y, 0), "Rag");
			Box(limb, 0.5f, 0.5f, 0.5f);
			limb.AddComponent<Rigidbody>();
		}
		GameObject crateFab = Make("Crate", prefabs, Vector3.zero, "Crate");
		Box(crateFab, 1, 1, 1);
		crateFab.AddComponent<Rigidbody>();
		GameObject Block(string name, string texture)
		{
			GameObject block = Make(name, prefabs, Vector3.zero, "Block");
			Box(block, 1, 1, 1);
			block.AddComponent<MeshRenderer>().materials = new[] { new Material { mainTexture = new Texture { name = texture } } };
			return block;
		}

		GameObject player = Make("Player", null, new Vector3(0, 1, 0), "Player");
		Rigidbody body = player.AddComponent<Rigidbody>();
		body.drag = 10;
		body.angularDrag = 10;
		player.AddComponent<CapsuleCollider>();
		firstPersonCtrl ctrl = player.AddComponent<firstPersonCtrl>();
		Make("GC", player, new Vector3(0, -1, 0));
		GameObject cam = Make("Main Camera", player, new Vector3(0, 0.5f, 0), "MainCamera");
		cam.AddComponent<Camera>();
		Make("S", cam, new Vector3(0, 0, 2));
		ctrl.Boom = Make("Boom", player, new Vector3(0, 0, 2)).AddComponent<ParticleSystem>();
		ctrl.Woosh = new AudioClip { name = "Woosh" };
		ctrl.Kick = new AudioClip { name = "Kick" };
		ctrl.Joy = Make("Joystick", null, Vector3.zero).AddComponent<Joystick>();
		ctrl.RagFab = ragFab;
		ctrl.Box = crateFab;
		ctrl.brickFab = Block("Brick", "Bricks");
		ctrl.woodFab = Block("Wood", "Wood");
		ctrl.neonFab = Block("Neon", "Neon");
		// These fields get the template's first Material object itself, the same instance the
		// block template holds.
		ctrl.BricksTex = ctrl.brickFab.GetComponent<Renderer>().material;
		ctrl.WoodTex = ctrl.woodFab.GetComponent<Renderer>().material;
		ctrl.NeonTex = ctrl.neonFab.GetComponent<Renderer>().material;
		ctrl.BlockHolder = Make("BlockHolder", null, Vector3.zero);

		// Button, the controller's message, and the controller's field for it.
		string[] wiring = { "rag Rag ragButton", "push Push pushButton", "nado Twister nadoButton", "box Boxx boxButton",
			"remove Remove remButton", "grab Grab grabButton", "brick Brick brickButton", "wood Wood woodButton",
			"clay Clay clayButton", "save Save saveButton", "load Load loadButton", "reset Reset resetButton",
			"games Games gamesButton", "jump Jump" };
		// Buttons stack at x 760 from y 450 down in steps of 30; the fourteenth, jump, sits at y
		// 60. Only entries with a third word set a controller field.
		for (int i = 0; i < wiring.Length; i++)
		{
			string[] wire = wiring[i].Split(' ');
			GameObject spot = Make(wire[0], null, new Vector3(760, 450 - 30 * i, 0));
			Button button = buttons[wire[0]] = spot.AddComponent<Button>();
			// The lambda captures this iteration's own wire array, so each button sends its own
			// message.
			button.onClick = () => player.SendMessage(wire[1]);
			if (wire.Length > 2)
			{
				// Reflection stores the button's object in the controller's public field of that
				// name.
				typeof(firstPersonCtrl).GetField(wire[2]).SetValue(ctrl, spot);
			}
		}

		GameObject tornado = Make("Tornado", null, new Vector3(0, 1, -20), "Nado");
		Box(tornado, 1, 2, 1).isTrigger = true;
		tornado.AddComponent<Rigidbody>();
		ctrl.Nado = tornado.AddComponent<nadoCtrl>();
		Make("Chartboost", null, Vector3.zero);

		GameObject guy1 = Townsperson("Guy1", new Vector3(0, 1, 8));
		Townsperson("Guy2", new Vector3(-1.5f, 1, 3));
		GameObject crate = Make("Crate", null, new Vector3(1.5f, 0.5f, 3), "Crate");
		Box(crate, 1, 1, 1);
		crate.AddComponent<Rigidbody>();
		crate.AddComponent<keepStill>();
		followPlayer follower = Make("Follower", null, Vector3.zero).AddComponent<followPlayer>();
		follower.Target = player.transform;
		follower.S = true;
		followPlayer watcher = Make("Watcher", null, new Vector3(5, 1, 0)).AddComponent<followPlayer>();
		watcher.Dead = true;
		watcher.H = guy1.transform;
		Make("Riser", null, new Vector3(8, 0, 0)).AddComponent<raiseUp>();
	}

	/// <summary>A townsperson with every part that playerCtrl reads; its limbs are tagged Rag.</summary>
	static GameObject Townsperson(string name, Vector3 position)
	{
		GameObject guy = Make(name, null, position, "Guy");
		playerCtrl ctrl = guy.AddComponent<playerCtrl>();
		guy.AddComponent<Animator>();
		guy.AddComponent<Rigidbody>();
		Box(guy, 1, 2, 1);
		ctrl.Rag = new AudioClip { name = "Rag" };
		// Each call makes new materials, all white by default.
		Material[] Materials(int count) => Enumerable.Range(0, count).Select(i => new Material()).ToArray();
		Make("Cube", guy, Vector3.zero).AddComponent<SkinnedMeshRenderer>().materials = Materials(3);
		// The part name is also the playerCtrl field it fills. Parts with a count of 0 get no
		// renderer and so print no colours.
		foreach (var (part, count) in new[] { ("Hat", 1), ("Wiz", 1), ("Sword", 2), ("Saber", 2), ("Horns", 0), ("Cage", 0), ("Santa", 0) })
		{
			GameObject worn = Make(part, guy, new Vector3(0, 1, 0));
			if (count > 0)
			{
				worn.AddComponent<MeshRenderer>().materials = Materials(count);
			}
			typeof(playerCtrl).GetField(part).SetValue(ctrl, worn);
		}
		// Each tuple gives a limb's name and its local x and y offsets from the townsperson.
		var limbs = new[] { ("B1", 0f, 0.35f), ("B2", 0f, -0.1f), ("S1", 0f, 0.8f), ("C1", -0.45f, 0.3f), ("C2", 0.45f, 0.3f),
			("C3", -0.45f, -0.15f), ("C4", 0.45f, -0.15f), ("C5", -0.15f, -0.5f), ("C6", 0.15f, -0.5f), ("C7", -0.15f, -0.85f), ("C8", 0.15f, -0.85f) };
		foreach (var (part, x, y) in limbs)
		{
			GameObject limb = Make(part, guy, new Vector3(x, y, 0), "Rag");
			limb.AddComponent<Rigidbody>().useGravity = false;
			Collider collider;
			// The first letter of the name picks the collider: B a box, S a sphere, anything else
			// a capsule.
			if (part[0] == 'B')
			{
				collider = Box(limb, 0.6f, 0.45f, 0.4f);
			}
			else if (part[0] == 'S')
			{
				SphereCollider head = limb.AddComponent<SphereCollider>();
				head.radius = 0.25f;
				collider = head;
			}
			else
			{
				CapsuleCollider capsule = limb.AddComponent<CapsuleCollider>();
				capsule.radius = 0.1f;
				capsule.height = 0.4f;
				collider = capsule;
			}
			typeof(playerCtrl).GetField(part).SetValue(ctrl, collider);
		}
		return guy;
	}
}
