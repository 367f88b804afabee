/*
 * Empty component with no behaviour beyond being attachable to objects.
 */
using UnityEngine;
using System;

[Serializable]
public class EyeScript : MonoBehaviour {

	public virtual void Main () {
	}
}
