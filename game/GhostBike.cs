/*
 * Draws the ghost bike's two shock lines: their start points are fixed in Start, and their end
 * points follow each wheel's local position every frame.
 */
using UnityEngine;

public class GhostBike : MonoBehaviour {
	
	public LineRenderer shockA;
	public LineRenderer shockB;
	public Transform wheelA;
	public Transform wheelB;
	
	void Start () {
		shockA.SetPosition(0, new Vector3(0f, -2.522222f, 1.493157f));
		shockB.SetPosition(0, new Vector3(0f, -3.653933f, -0.3613388f));
	}
	
	void Update () {
		
		shockA.SetPosition(1, wheelA.localPosition);
		shockB.SetPosition(1, wheelB.localPosition);
	}
}
