using UnityEngine;

public class VehicleRotation : MonoBehaviour {

    public float rotationSpeed;

	
	// Update is called once per frame
	void Update () {
        // Turns a fixed amount about y every frame, so the rate depends on frame rate.
        transform.Rotate(0f, rotationSpeed, 0f);
	}
}
