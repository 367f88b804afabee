// Stand-in for the Unity engine's player loop and its services: the frame step that the host calls
// once a frame (Start, Update, Invokes, coroutines, the Rigidbody step, LateUpdate, OnGUI), Time,
// Input (with setters for the host), Screen, PlayerPrefs in memory and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
		internal static readonly List<(MonoBehaviour owner, string method, float at)> Invokes = new List<(MonoBehaviour, string, float)>();
		static int frame;

		/// <summary>Empties the scene and sets time, input and settings back to their start.</summary>
		public static void Reset()
		{
			Objects.Clear(); Coroutines.Clear(); Invokes.Clear();
			Time.time = 0; Time.deltaTime = 0; Time.timeScale = 1;
			Input.Reset(); PlayerPrefs.DeleteAll(); GUI.Drawn.Clear();
			AudioListener.volume = 1;
		}

		/// <summary>Takes a built object and its children out of the scene, to serve as a prefab.</summary>
		public static void MakePrefab(GameObject template)
		{
			foreach (Component t in template.transform.GetComponentsInChildren(typeof(Transform), true))
				Objects.Remove(t.gameObject);
		}

		/// <summary>Runs one frame of the given length.</summary>
		public static void Step(float frameTime)
		{
			frame++;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.NewFrame();
			foreach (MonoBehaviour b in Live())
				if (!b.started && Runs(b))
				{
					b.started = true;
					if (Call(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
				}
			Send("Update");
			foreach (var due in Invokes.Where(i => i.at <= Time.time).ToList())
			{
				Invokes.Remove(due);
				if (Runs(due.owner)) Call(due.owner, due.method);
			}
			foreach (Coroutine c in Coroutines.ToList())
				if (!Runs(c.owner, true)) Coroutines.Remove(c);
				else if (c.frame != frame && c.resumeAt <= Time.time && !Advance(c)) Coroutines.Remove(c);
			Physics.Step();
			Send("LateUpdate");
			GUI.Drawn.Clear();
			Send("OnGUI");
			Input.EndFrame();
		}

		static bool Runs(MonoBehaviour b, bool evenDisabled = false) => b && b.gameObject.activeInHierarchy && (evenDisabled || b.enabled);

		static List<MonoBehaviour> Live() =>
			Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

		static void Send(string method)
		{
			foreach (MonoBehaviour b in Live())
				if (b.started && Runs(b)) Call(b, method);
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static object Call(object target, string method)
		{
			var key = (target.GetType(), method);
			if (!methods.TryGetValue(key, out MethodInfo m))
				methods[key] = m = target.GetType().GetMethod(method, Flags, null, Type.EmptyTypes, null);
			return m?.Invoke(target, null);
		}

		// Runs a coroutine to its next yield; false once it has ended.
		internal static bool Advance(Coroutine c)
		{
			c.frame = frame;
			if (!c.routine.MoveNext()) return false;
			c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			return true;
		}
	}

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1;
		public const float fixedDeltaTime = 0.02f;
	}

	public static class Screen
	{
		public static int width = 800, height = 480;
	}

	public enum KeyCode { Space, UpArrow, DownArrow, LeftArrow, RightArrow, N, Y, H, R, T, O, P, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();
		static List<Vector2> fingers = new List<Vector2>(), lastFingers = new List<Vector2>();
		static readonly List<Touch> touches = new List<Touch>();
		public static Vector3 acceleration;

		/// <summary>Host: the keys held from the next frame on; all others are released.</summary>
		public static void Hold(IEnumerable<KeyCode> keys) => held = new HashSet<KeyCode>(keys);
		/// <summary>Host: the screen points (pixels from the bottom left) that fingers hold from the next frame on.</summary>
		public static void Touches(IEnumerable<Vector2> points) => fingers = points.ToList();

		internal static void Reset()
		{
			held.Clear(); last.Clear(); fingers.Clear(); lastFingers.Clear(); touches.Clear();
			acceleration = Vector3.zero;
		}

		internal static void NewFrame()
		{
			touches.Clear();
			for (int i = 0; i < Math.Max(fingers.Count, lastFingers.Count); i++)
				touches.Add(i < fingers.Count
					? new Touch { position = fingers[i], phase = i < lastFingers.Count ? TouchPhase.Stationary : TouchPhase.Began }
					: new Touch { position = lastFingers[i], phase = TouchPhase.Ended });
			lastFingers = fingers.ToList();
		}

		internal static void EndFrame() => last = new HashSet<KeyCode>(held);

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && last.Contains(key);
		public static float GetAxis(string axis) => axis == "Horizontal"
			? (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0)
			: (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0);
		public static int touchCount => touches.Count;
		public static Touch GetTouch(int index) => touches[index];
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, float> values = new Dictionary<string, float>();
		public static int GetInt(string key) => (int)GetFloat(key);
		public static float GetFloat(string key) => values.TryGetValue(key, out float v) ? v : 0;
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetFloat(string key, float value) => values[key] = value;
		public static void DeleteAll() => values.Clear();
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}
}
