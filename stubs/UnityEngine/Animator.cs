// Stand-in for the Unity engine's Animator: parameters, the current state by hash and tag, and
// Play. Which state the parameters lead to is the scene's controller; the host plays it, reading
// when each parameter last changed and when a state was last played.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public int fullPathHash, tagHash;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		readonly Dictionary<string, long> changedAt = new Dictionary<string, long>();
		long counter;
		AnimatorStateInfo state;

		/// <summary>Host: the tag of each state that has one.</summary>
		public Dictionary<string, string> Tags = new Dictionary<string, string>();
		/// <summary>Host: the current state's name, and the count at which it was played.</summary>
		public string StateName { get; private set; } = "";
		public long PlayedAt { get; private set; }
		/// <summary>Host: the count at which a parameter last changed its value (0: never).</summary>
		public long ChangedAt(string name) => changedAt.TryGetValue(name, out long at) ? at : 0;

		// Fowler-Noll-Vo hash: the same in every run.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}

		public void Play(string stateName)
		{
			StateName = stateName;
			PlayedAt = ++counter;
			state.fullPathHash = StringToHash("Base Layer." + stateName);
			state.tagHash = StringToHash(Tags.TryGetValue(stateName, out string tag) ? tag : "");
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => state;

		void Set(string name, float value)
		{
			if (GetFloat(name) != value) changedAt[name] = ++counter;
			parameters[name] = value;
		}
		public float GetFloat(string name) => parameters.TryGetValue(name, out float v) ? v : 0;
		public int GetInteger(string name) => (int)GetFloat(name);
		public bool GetBool(string name) => GetFloat(name) != 0;
		public void SetFloat(string name, float value) => Set(name, value);
		public void SetInteger(string name, int value) => Set(name, value);
		public void SetBool(string name, bool value) => Set(name, value ? 1 : 0);
	}
}
