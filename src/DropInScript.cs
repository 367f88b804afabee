/*
 * Turns the root of any object entering this trigger to face straight down, logging each hit.
 */
using UnityEngine;
using System;

[Serializable]
public class DropInScript : MonoBehaviour {
	public virtual void OnTriggerEnter (Collider col) {
		Debug.Log("Collided");
		Transform rootObj = col.transform.root;
		// Target is 10 units below; world forward is the up hint.
		rootObj.LookAt(rootObj.position + Vector3.up * -10, Vector3.forward * 10);
	}
	
	// Update is called once per frame
	public virtual void Update () {
	}
	
	public virtual void Main () {
	}
}
