/*
 * Drives the game end to end through the static helpers of Game and checks the outcome: speed,
 * gear and engine sound under touch controls, tilt steering around a calibrated zero, the HUD
 * labels, crashes with traffic, and the pickups. Each test begins with Start, then sends controls
 * with Do, advances simulated time with Wait and reads the game's fields directly; log lines from
 * Log show which sounds were played.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class DrivingTests
{
	[Fact]
	public void ControlsKeepSpeedWithinItsLimitsSteerAndShiftGears()
	{
		Start();
		Wait(0.1f);
		Log();
		Rigidbody body = Car.GetComponent<Rigidbody>();
		// The engine sources are told apart by their clip names; First throws when a clip is
		// missing, so the test fails at this line.
		AudioSource throttle = Car.GetComponentsInChildren<AudioSource>().First(s => s.clip.name == "EngineThrottle");
		AudioSource coast = Car.GetComponentsInChildren<AudioSource>().First(s => s.clip.name == "EngineNoThrottle");

		Do("click StartAccelerate");
		Wait(5);
		// About 40 m/s, or 144 km/h, is where the speed stops climbing; while accelerating, the
		// throttle source plays at 0.35 of the speed fraction and the coasting one is silent.
		Assert.InRange(body.velocity.z, 39.5f, 40.2f);
		Assert.Equal(6, Car._Gear);
		Assert.Equal(4, Count(Log(), "PlayOneShot Shift"));
		Assert.Equal(1, Car.GetComponentsInChildren<AudioSource>().First(s => s.clip.name == "Shift").volume);
		Assert.Equal(0.35f * Car._SpeedPercentage, throttle.volume, 3);
		Assert.Equal(0, coast.volume);

		Do("click StopAccelerate", "click StartBrake");
		Wait(4);
		// 15 m/s is 54 km/h, the speed the HUD test reads before any throttle, so 4 s of braking
		// stops at that floor rather than at 0; the sources swap roles, coasting at 0.35 and
		// throttle at 0.1 of the speed fraction.
		Assert.Equal(15, body.velocity.z, 2);
		Assert.Equal(2, Car._Gear);
		Assert.Equal(4, Count(Log(), "PlayOneShot Shift"));
		Assert.Equal(0.35f * Car._SpeedPercentage, coast.volume, 3);
		Assert.Equal(0.1f * Car._SpeedPercentage, throttle.volume, 3);

		Do("click StopBrake", "click StartLeft");
		Wait(0.5f);
		float x = Car.transform.position.x;
		Assert.True(x < -0.2f);
		Do("click StopLeft", "click StartRight");
		Wait(0.5f);
		// The right turn is only checked to bring the car back toward positive x, not to carry it
		// past 0.
		Assert.True(Car.transform.position.x > x);
	}

	[Fact]
	public void TiltSteersByTheOffsetFromTheCalibratedZero()
	{
		Start();
		Do("click ToggleControlsButton");
		Assert.True(Road._TiltControlsPanel.activeSelf);
		Assert.False(Road._TouchControlsPanel.activeSelf);
		Assert.Equal("CONTROLS\n\nTILT", Road._ControlsLabel.text);
		Assert.Equal(1, PlayerPrefs.GetInt("tilt"));

		// Calibrating at 0.3 makes 0.3 the zero, so 0.35 is an offset of 0.05 that must leave x
		// unchanged to two places over 0.5 s, while 0.15, an offset of -0.15, must move the car
		// more than 0.1 to the left.
		Do("tilt 0.3", "click CallibrateButton", "tilt 0.35");
		Assert.Equal(0.3f, Road._AccelerationOffsetX);
		Wait(0.3f);
		float x = Car.transform.position.x;
		Wait(0.5f);
		Assert.Equal(x, Car.transform.position.x, 2);
		Do("tilt 0.15");
		Wait(0.5f);
		Assert.True(Car.transform.position.x < x - 0.1f);

		Do("click ToggleControlsButton");
		Assert.True(Road._TouchControlsPanel.activeSelf);
		Assert.Equal("CONTROLS\n\nTOUCH", Road._ControlsLabel.text);
		Assert.Equal(0, PlayerPrefs.GetInt("tilt"));
	}

	[Fact]
	public void HudShowsSpeedDistanceScoreAndTheOncomingBonus()
	{
		Start();
		Road._AddAiRandom = 0;
		Wait(1);
		// 54 km/h is 15 m/s; in miles it is 54 / 1.609 ≈ 33.6, shown as 34.
		Assert.Equal("54 KM/H", Road._SpeedLabel.text);
		Assert.Equal(Car.transform.position.z / 1000, Road._DistanceValue, 4);
		Assert.Equal(Road._DistanceValue.ToString("F2") + " KM", Road._DistanceLabel.text);
		Assert.Equal("0", Road._ScoreLabel.text);
		Assert.True(Road._SlowLabel.enabled);
		Road._IsKMPH = false;
		Wait(0.1f);
		Assert.Equal("34 M/H", Road._SpeedLabel.text);

		Do("click StartAccelerate");
		Wait(2);
		Assert.NotEqual("0", Road._ScoreLabel.text);
		Assert.False(Road._SlowLabel.enabled);
		Assert.Equal(0, Road._BonusValue);
		// x = -3 is the side the test name calls oncoming; about 1 s there earns a bonus near 5,
		// and back at x = 0 it drops to 0 within 0.1 s.
		Car.transform.position = new Vector3(-3, 0, Car.transform.position.z);
		Wait(1);
		Assert.InRange(Road._BonusValue, 4.5f, 5.5f);
		Assert.Equal("5", Road._BonusLabel.text);
		Car.transform.position = new Vector3(0, 0, Car.transform.position.z);
		Wait(0.1f);
		Assert.Equal(0, Road._BonusValue);
	}

	[Fact]
	public void TrafficHitsCountPastTheFirstTenthKmAndOnlyHeadOnEndsTheRun()
	{
		Start();
		Road._AddAiRandom = 0;
		// Before 0.1 km has been driven a crash leaves one life and no game over, so the distance
		// is then set to 0.5 km for the hits that count.
		Crash();
		Assert.Equal(1, Car._Lives);
		Assert.False(Road._IsGameOver);

		Road._DistanceValue = 0.5f;
		Log();
		AIController side = Place(3, Car.transform.position.z + 1);
		side.transform.position = new Vector3(6, 0, side.transform.position.z);
		// A box 12 wide at x = 6 reaches from x = 0 to 12, since Min is the position minus half
		// the size, so it brushes the car from the side: a scrape that takes health down to
		// between 0.5 and 0.9 without ending the run.
		side.GetComponent<BoxCollider>().size = new Vector3(12, 1, 4);
		Wait(0.1f);
		Assert.InRange(Road._CarHealthSlider.value, 0.5f, 0.9f);
		Assert.Equal(Car._Lives, Road._CarHealthSlider.value);
		Assert.Contains("Play Scrape", Log());
		Assert.False(Road._IsGameOver);

		// The second crash, past the first tenth of a km, ends the run: the wheels become loose
		// physics bodies, and the hit car moves with all its children to the DeadAI layer and gets
		// a fire child.
		AIController hit = Crash();
		Assert.True(Road._IsGameOver);
		Assert.Contains("Play CrashHiSpeed", Log());
		Assert.All(Car._Wheels, w => Assert.False(w.GetComponent<Rigidbody>().isKinematic));
		Assert.All(Car._Wheels, w => Assert.True(w.GetComponent<BoxCollider>().enabled));
		Assert.True(hit._IsCollided);
		Assert.All(hit.GetComponentsInChildren<Transform>(), t => Assert.Equal(Scenes.DeadAI, t.gameObject.layer));
		Assert.Contains(hit.transform.Cast<Transform>(), t => t.name == "Fire(Clone)");
	}

	[Fact]
	public void PickupsPaySlipAndBlowUpOnlyForTheWholeCar()
	{
		Start();
		Road._AddAiRandom = 0;
		PickupController money = Pickup(PickupType.Money);
		// Money 1 unit ahead in the car's lane at x = -3 pays 25; the floating text appears offset
		// by (2, 1, 1) from the pickup, and the pickup is switched off.
		Vector3 at = new Vector3(-3, 0.5f, Car.transform.position.z + 1);
		Car.transform.position = new Vector3(-3, 0, Car.transform.position.z);
		money.transform.position = at;
		Wait(0.1f);
		Assert.Equal(25, Road._MoneyCollectedValue);
		Assert.Contains("PlayOneShot MoneyPickUp", Log());
		HUDText text = Object.FindObjectsOfType<HUDText>().Single(h => h.entries.Count > 0);
		Assert.Equal("+25", text.entries[0].text);
		Assert.Equal(at + new Vector3(2, 1, 1), text.transform.position);
		Assert.False(money.gameObject.activeSelf);

		money.gameObject.SetActive(true);
		// Placed on an AI car 60 units ahead, the money stays active, so traffic does not collect
		// it.
		money.transform.position = Place(3, Car.transform.position.z + 60).transform.position;
		Wait(0.1f);
		Assert.True(money.gameObject.activeSelf);

		Car.transform.position = new Vector3(0, 0, Car.transform.position.z);
		Pickup(PickupType.Ice).transform.position = Car.transform.position;
		Wait(0.1f);
		Assert.Contains("PlayOneShot Skidding", Log());
		Do("click StartLeft");
		// On ice, steering left does nothing for 0.7 s, yet within the next second it moves the
		// car left, so the slide ends between 0.7 and 1.7 s.
		Wait(0.7f);
		Assert.Equal(0, Car.transform.position.x, 2);
		Wait(1);
		Assert.True(Car.transform.position.x < -0.1f);

		PickupController mine = Pickup(PickupType.Landmine);
		mine.transform.position = Car.transform.position;
		Wait(0.1f);
		Assert.True(Road._IsGameOver);
		Assert.Contains("Play Explosion", Log());
		Assert.False(mine.GetComponent<Renderer>().enabled);
		Assert.Contains(GameObject.FindGameObjectsWithTag("Effect"), e => e.name == "LandmineExplosion(Clone)" && e.transform.position == mine.transform.position);

		// Money put on the car after the run has ended pays nothing, so the total stays 25.
		money.transform.position = Car.transform.position;
		Wait(0.1f);
		Assert.Equal(25, Road._MoneyCollectedValue);
	}
}
