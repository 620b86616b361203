// Stand-in for the game engine's frame loop and services (namespace UnityEngine): time, touch
// input, the screen and camera, preferences, level loading, and sound, particles, animation and
// materials, which print what they would show or play. Plain: nothing is rendered or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// The engine's part that the host drives: the scene's objects, the level builder, and one
	/// call a frame.
	/// </summary>
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<GameObject> destroying = new List<GameObject>();
		internal static int? levelToLoad;
		/// <summary>Builds the level of the given number into the empty scene.</summary>
		public static Action<int> builder;

		/// <summary>
		/// One fixed step: Start for new scripts, FixedUpdate, the physics step, Update, due
		/// invokes, LateUpdate, then destroys and a pending level load.
		/// </summary>
		public static void Frame()
		{
			Time.frames++;
			foreach (MonoBehaviour script in Scripts().Where(s => !s.started))
			{
				script.started = true;
				script.Call("Start");
			}
			Each("FixedUpdate");
			Physics.Step();
			Each("Update");
			foreach (MonoBehaviour script in Scripts())
			{
				script.RunInvokes();
			}
			Each("LateUpdate");
			foreach (GameObject g in destroying.ToList())
			{
				g.Remove();
			}
			destroying.Clear();
			if (levelToLoad is int level)
			{
				Load(level);
			}
		}

		/// <summary>Empties the scene, builds the level again and runs its first frame.</summary>
		public static void Load(int level)
		{
			foreach (GameObject g in objects.ToList())
			{
				g.Remove();
			}
			destroying.Clear();
			levelToLoad = null;
			builder(level);
			Console.WriteLine($"level {level} loaded");
			Frame();
		}

		static List<MonoBehaviour> Scripts() => objects.Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(s => s.enabled).ToList();

		static void Each(string methodName)
		{
			foreach (MonoBehaviour script in Scripts())
			{
				script.Call(methodName);
			}
		}
	}

	public static class Time
	{
		internal static int frames;
		public static float deltaTime => 0.02f;
		public static float time => frames * 0.02f;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		/// <summary>This frame's touches, set by the host.</summary>
		public static Touch[] touches = new Touch[0];
		public static int touchCount => touches.Length;
		public static Touch GetTouch(int index) => touches[index];
		public static Vector3 mousePosition => touches.Length > 0 ? touches[0].position : Vector3.zero;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 800;
		public static int height { get; private set; } = 480;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

		/// <summary>Perspective, 60 degrees high; screen origin at the bottom left.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float scale = (float)Math.Tan(Math.PI / 6) / (Screen.height / 2f);
			Vector3 look = new Vector3((position.x - Screen.width / 2f) * scale, (position.y - Screen.height / 2f) * scale, 1);
			return new Ray(transform.position, transform.rotation * look);
		}
	}

	/// <summary>Kept in memory for the run, across level loads.</summary>
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static void SetInt(string key, int value) => prefs[key] = value;
		public static string GetString(string key, string defaultValue) => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static void SetString(string key, string value) => prefs[key] = value;
	}

	public static class Application
	{
		/// <summary>The level is loaded at the end of the frame.</summary>
		public static void LoadLevel(int index) => Engine.levelToLoad = index;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine($"sound {clip.name} at {position}");
	}

	public class ParticleSystem : Component
	{
		public void Emit(int count) => Console.WriteLine($"{gameObject.name} emits {count}");
	}

	public class Animator : Behaviour
	{
		public bool applyRootMotion;
	}

	public class Renderer : Component
	{
		public Material[] materials;

		public Material material
		{
			get => materials[0];
			set => materials[0] = value;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Material
	{
		public Color color = Color.white;
		public Texture mainTexture;
	}

	public class Texture : Object
	{
	}
}
