using UnityEngine;

public class Rotate : MonoBehaviour {

	public Vector3 axis;
	public float rate;
	
	// Update is called once per frame
	void Update () {
		// Degrees per second about the axis, scaled by rate, independent of frame rate.
		transform.Rotate (axis * Time.deltaTime * rate);
	}
}
