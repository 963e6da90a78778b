using UnityEngine;

public class PickupController : MonoBehaviour {

	//The game object's transform
	Transform _Transform;

	//Pickup type
	public PickupType _PickupType;

	// Use this for initialization
	void Start ()
	{
		//Cache the transform
		_Transform = transform;
	}
	
	//Update is called once per frame
	void Update ()
	{

	}

	void OnTriggerEnter(Collider other)
	{
		//If the car is dead
		if(VehicleController.Instance._IsCollided)
		{
			// Once the car has crashed, no pickup reacts, so touching a mine or ice afterwards
			// does nothing.
			return;
		}

		//If the pickup is money, increment the money
		if(_PickupType == PickupType.Money)
		{
			RoadController.Instance.AddPickUpMoney();

			//Show money text
			HUDText moneyText = RoadController.Instance.GetHudText();
			moneyText.Add(25f, Color.yellow, 0.0f);
			// The label starts one unit above and one unit ahead of the pickup.
			moneyText.transform.position = _Transform.position + new Vector3(0, 1, 1);

			//Position fix for left and right lanes
			if(_Transform.position.x < -2)
			{
				// Outer-lane labels are pulled 2 units toward the centre, so a pickup at x = -3
				// shows its label at x = -1.
				moneyText.transform.position += new Vector3(2, 0, 0);
			}
			else if(_Transform.position.x > 2)
			{
				moneyText.transform.position -= new Vector3(2, 0, 0);
			}

			//Deactivate money
			gameObject.SetActive(false);
		}
		else if(_PickupType == PickupType.Landmine)	//If the pickup is landmine, blast it from car with effects and show blast effect
		{
			//Collided with landmine
			VehicleController.Instance.CollidedWithLandmine();

			//Play effects
			RoadController.Instance.PlayLandmineEffect(_Transform.position);

			//Hide it
			GetComponent<Renderer>().enabled = false;
		}
		else if(_PickupType == PickupType.Ice)	//If the pickup is ice
		{
			//Collided with ice
			VehicleController.Instance.CollidedWithIce();

			//Play ice skid sound
			RoadController.Instance.PlaySkidSound();
		}
	}
}
