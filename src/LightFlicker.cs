/*
 * Each frame sets the Light intensity between 1.5 and 1.85 from two position-offset sine waves of
 * time.
 */
using UnityEngine;

public class LightFlicker : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		float factor = Mathf.Sin (transform.position.x + 15.58213f * Time.time) + Mathf.Sin (transform.position.y + 6.4624f * Time.time);
		factor *= 0.25f;
		factor += 0.5f;

		GetComponent<Light>().intensity = 1.5f + 0.35f * factor;
	}
}
