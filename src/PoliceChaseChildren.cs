/*
 * Forwards any collision on a child to the parent PoliceChaseController.
 */
using UnityEngine;

public class PoliceChaseChildren : MonoBehaviour {

	void OnCollisionEnter(Collision collision) {
        transform.GetComponentInParent<PoliceChaseController>().Collided();
	}
}
