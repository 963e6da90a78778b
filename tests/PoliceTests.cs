/*
 * A single scenario follows one police chase with random traffic turned off. The warning icon must
 * appear at one of the four lane x positions, switch off after 0.75 s and on again after another
 * 0.5 s. The chase car then spawns 50 units behind the player in that lane with its collider off,
 * alternates its lights, overtakes, turns its collider on and is gone 5 s later. The chase is then
 * re-activated ahead of the player and hit by a placed car.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class PoliceTests
{
	[Fact]
	public void AChaseWarnsDrivesPastCrashesAndGoes()
	{
		Start();
		Road._AddAiRandom = 0;
		Do("click StartAccelerate");
		// The 1500-frame cap stops the loop if no warning ever shows.
		for (int frame = 0; frame < 1500 && !Road._WarningIcon.activeSelf; frame++)
		{
			Frame();
		}
		Vector3 warning = Road._WarningIcon.transform.localPosition;
		Assert.Contains(warning.x, new[] { -4.5f, -1.5f, 1.5f, 4.5f });
		Assert.True(Road._PoliceLabel.activeSelf);
		Wait(0.75f);
		Assert.False(Road._WarningIcon.activeSelf);
		Wait(0.5f);
		Assert.True(Road._WarningIcon.activeSelf);
		while (!Object.FindObjectsOfType<PoliceChaseController>().Any())
		{
			Frame();
		}
		PoliceChaseController chase = Object.FindObjectsOfType<PoliceChaseController>()[0];
		Assert.Equal(new Vector3(warning.x, 0, Car.transform.position.z - 50), chase.transform.position);
		Assert.False(chase.GetComponent<Collider>().enabled);

		int changes = 0;
		for (int frame = 0; frame < 360; frame++)
		{
			bool red = chase._LightRed.activeSelf;
			Frame();
			// A change counts only when red has flipped and the two lights now differ. The range
			// of 11 to 13 over 360 frames allows for edge timing.
			changes += red != chase._LightRed.activeSelf && chase._LightRed.activeSelf != chase._LightBlue.activeSelf ? 1 : 0;
		}
		Assert.InRange(changes, 11, 13);
		Assert.True(chase.transform.position.z > Car.transform.position.z);
		Assert.True(chase.GetComponent<Collider>().enabled);
		Wait(5);
		Assert.False(chase.gameObject.activeSelf);

		chase.transform.position = Car.transform.position + new Vector3(warning.x, 0, 20);
		chase.gameObject.SetActive(true);
		// This drains the log, so the PoliceCrash count covers only this collision.
		Log();
		AIController ai = Place(System.Array.IndexOf(Road._LanePositions, warning.x), chase.transform.position.z + 5);
		Wait(0.3f);
		Assert.True(ai._IsCollided);
		Assert.All(new[] { chase._Cop, chase._Bandit }, rider => Assert.Equal(50, rider.GetComponent<Rigidbody>().velocity.z));
		Assert.Contains(chase._Bandit.transform.Cast<Transform>(), t => t.name == "Fire(Clone)");
		Assert.Equal(1, Count(Log(), "PlayOneShot PoliceCrash"));
		float wreck = chase.transform.position.z;
		// The wreck must stay active until the player's z passes 1.2 times its z. A wreck at 500
		// stays until the player passes 600.
		while (Car.transform.position.z / wreck <= 1.2f)
		{
			Assert.True(chase.gameObject.activeSelf);
			Frame();
		}
		Wait(0.1f);
		Assert.False(chase.gameObject.activeSelf);
	}
}
