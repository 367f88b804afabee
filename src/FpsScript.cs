/*
 * Measures frame rate and shows it on screen, recomputing the average every updateInterval
 * seconds.
 */
using UnityEngine;
using System;

[Serializable]
public class FpsScript : MonoBehaviour {
	public float updateInterval = 0.5f;
	private float accum = 0;
	private int frames = 0;
	private float timeleft;
	private string fps;

	public virtual void Start () {
		timeleft = updateInterval;
	}

	// Update is called once per frame
	public virtual void Update () {
		timeleft -= Time.deltaTime;
		// Adds this frame's instantaneous rate, scaled by timeScale, for averaging over the
		// window.
		accum += Time.timeScale/Time.deltaTime;
		++frames;

		if( timeleft <= 0 ) {
			// E.g. 30 frames summing 1800 give "60.00".
			fps= ""+(accum/frames).ToString("f2");
			timeleft = updateInterval;
			accum = 0;
			frames = 0;
		}
	}

	public virtual void OnGUI () {
		GUI.Box(new Rect(Screen.width * .4f, Screen.height*0.9f, Screen.width*.2f, Screen.height*.1f), fps);
	}

	public virtual void Main () {
	}
}
