// Stand-in for the Unity engine's immediate GUI, GUIText, textures and audio. Nothing is rendered
// or heard: GUI keeps what was drawn in the last frame so the host can print it, and an AudioSource
// keeps what it plays and for how long.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture2D : Object { }

	public class Material
	{
		public Color color = Color.white;
	}

	public class GUIStyle
	{
		public int fontSize;
		public TextAnchor alignment;
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle();
	}

	public static class GUI
	{
		/// <summary>Host: what OnGUI drew in the last frame.</summary>
		public static readonly List<string> Drawn = new List<string>();
		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();
		public static void Label(Rect position, string text) => Drawn.Add($"label \"{text}\"");
		public static void Box(Rect position, string text) => Drawn.Add($"box \"{text}\"");
		public static void DrawTexture(Rect position, Texture2D image) => Drawn.Add(image?.name);
	}

	// Position is in viewport units, 0..1 from the bottom left.
	public class GUIText : Behaviour
	{
		public string text = "";
		public int fontSize;
		public Color color = Color.white;
		public TextAnchor anchor;
		public Material material = new Material();
		internal override Component Clone(GameObject owner)
		{
			var c = (GUIText)base.Clone(owner);
			c.material = new Material { color = material.color };
			return c;
		}
	}

	public class AudioClip : Object
	{
		public float length = 0.5f;
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		float playing = -1, oneShotUntil = -1;
		/// <summary>Host: the clips played once, oldest first.</summary>
		public readonly List<AudioClip> OneShots = new List<AudioClip>();
		public bool isPlaying => playing >= 0 && (loop || Time.time < playing + clip.length) || Time.time < oneShotUntil;
		public void Play() => playing = Time.time;
		public void Stop() => playing = oneShotUntil = -1;
		public void PlayOneShot(AudioClip oneShot)
		{
			OneShots.Add(oneShot);
			oneShotUntil = Time.time + oneShot.length;
		}
	}
}
