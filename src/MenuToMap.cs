using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Carries the menu's choices into the map ("MenuToMapPfb(Clone)") and takes the ride's results:
/// points, the longest trick line, crashes, reported trick names and the challenge.
/// </summary>
[Serializable]
public class MenuToMap : MonoBehaviour {
	public int GameMode; //0 = free ride, 1 = trick names are reported
	public int Points;
	public int LongestLine;
	public int Falls;
	public List<string> ReleasedTricks = new List<string>();
	//Challenge targets, 0 = not asked: manual seconds, slide seconds, flip degrees, grab seconds, points
	public float[] ChallengeTargets = new float[5];
	public bool ChallengeDone;

	public virtual void AddPoints (int points, int tricksInLine) {
		Points += points;
		if (tricksInLine > LongestLine)
			LongestLine = tricksInLine;
	}

	public virtual void Fallen () {
		Falls++;
	}

	public virtual void TrickNameReleased (string trickName) {
		ReleasedTricks.Add(trickName);
	}

	public virtual IEnumerator ChallengeTry (float manualedFor, float slidedFor, float flipped, float grabbedFor, float trickPoints) {
		float[] reached = {manualedFor, slidedFor, flipped, grabbedFor, trickPoints};
		bool set = false, done = true;
		for (int i=0; i<reached.Length; i++)
			if (ChallengeTargets[i] > 0)
			{
				set = true;
				if (reached[i] < ChallengeTargets[i])
					done = false;
			}
		if (set && done)
			ChallengeDone = true;
		yield break;
	}
}
