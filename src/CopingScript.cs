using UnityEngine;
using System;

/// <summary>
/// On copings: whether this one is a corner, and the corner's angle that swings a vert air's path.
/// </summary>
[Serializable]
public class CopingScript : MonoBehaviour {
	public bool AmICorner;
	public float CornerAngle;
}
