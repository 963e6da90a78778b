/*
 * These tests follow a run from start to restart. The game level opens frozen at time scale 0
 * behind the start panel, a tap resumes it, and a stored tilt setting switches the control panel.
 * A crash slows time, then shows and saves the result, and the third death shows an interstitial.
 * They also check pause, a restart that clears everything, the camera's follow and width-based
 * offsets, and stored upgrades scaling the car's mods.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class RunTests
{
	[Fact]
	public void StartGameLaysTheRoadAndATapStartsTheRun()
	{
		Start(tap: false);
		// The new road has six pieces 30 apart, with three spare pieces and six pooled AI cars.
		Assert.Equal(new float[] { 0, 30, 60, 90, 120, 150 }, Roads.Select(t => t.position.z));
		Assert.Equal(3, Road._InActiveRoadsParent.transform.Cast<Transform>().Count());
		Assert.Equal(6, Road._InActiveAIsParent.transform.Cast<Transform>().Count());
		Assert.Equal(0, Car.transform.position.z);
		Assert.True(Road._StartPanel.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Road._TouchControlsPanel.activeSelf);

		Do("tap");
		Assert.Equal(1, Time.timeScale);
		Assert.False(Road._StartPanel.activeSelf);
		Assert.True(Road._InGamePanel.activeSelf);

		// Setup runs before Program.Start, so the tilt preference is already stored when the level
		// reads it.
		Start(tap: false, setup: () => PlayerPrefs.SetInt("tilt", 1));
		Assert.True(Road._TiltControlsPanel.activeSelf);
		Assert.Equal("CONTROLS\n\nTILT", Road._ControlsLabel.text);
	}

	[Fact]
	public void GameOverSlowsTimeThenShowsAndSavesTheResult()
	{
		Start();
		Do("click StartAccelerate");
		Wait(4);
		Crash();
		Assert.InRange(Time.timeScale, 0.01f, 0.99f);
		Assert.False(Road._GameOverPanel.activeSelf);
		Wait(3);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Road._GameOverPanel.activeSelf);
		float score = Road._ScoreValue, km = Road._DistanceValue;
		// A score of 1234.6 and 1.234 km give "1235", "1.23 KM = $12" and "$0". Money is
		// RoundToInt(12.34), which is 12.
		Assert.Equal($"{Mathf.RoundToInt(score)}\n\n{km:F2} KM = ${Mathf.RoundToInt(km * 10)}\n\n$0", Road._GameOverScoreLabel.text);
		Assert.Equal(score, PlayerPrefs.GetFloat("best00Game"));
		Assert.Equal(Mathf.RoundToInt(km * 10), PlayerPrefs.GetInt("money"));

		for (int death = 2; death <= 3; death++)
		{
			// Each check also drains the log, so the interstitial line can first appear only after
			// the third crash.
			Assert.DoesNotContain("AdmobAd: show interstitial", Log());
			Do("click StartGame", "wait 0.1", "tap");
			Road._DistanceValue = 1;
			Crash();
			Wait(3);
		}
		Assert.Contains("AdmobAd: show interstitial", Log());

		Do("click MenuButton", "click PlayButton");
		// The saved best score must show again after a menu round trip reloads the game level.
		Assert.Equal(score, Road._BestScoreValue);
	}

	[Fact]
	public void PausePausesEffectSoundsButNotMusicAndFreezesTime()
	{
		Start(tap: false);
		Do("click MenuButton", "click PlayButton", "tap");
		AudioSource music = GameObject.FindGameObjectWithTag("Music").GetComponent<AudioSource>();
		// The two playing engine sources are captured before pausing, so the same sources are
		// checked after resuming.
		AudioSource[] engine = Car.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).ToArray();
		Assert.Equal(2, engine.Length);

		Do("click PauseButton");
		Assert.Equal(0, Time.timeScale);
		Assert.True(Road._PausePanel.activeSelf);
		Assert.True(music.isPlaying);
		Assert.All(engine, s => Assert.False(s.isPlaying));

		Do("click PauseButton");
		Assert.Equal(1, Time.timeScale);
		Assert.True(Road._InGamePanel.activeSelf);
		Assert.All(engine, s => Assert.True(s.isPlaying));
	}

	[Fact]
	public void StartGameClearsTheOldRunAndStartsACleanOne()
	{
		Start();
		Do("click StartAccelerate");
		Wait(5);
		Crash();
		Wait(3);
		VehicleController old = Car;
		AIController[] traffic = Object.FindObjectsOfType<AIController>();
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Effect"));

		Do("click StartGame");
		// Unity's == null is true for destroyed objects, so the old car and traffic must be
		// destroyed, not just deactivated.
		Assert.True(old == null);
		Assert.All(traffic, ai => Assert.True(ai == null));
		Assert.Empty(GameObject.FindGameObjectsWithTag("Effect"));
		Assert.Empty(Object.FindObjectsOfType<AIController>());
		Assert.Equal(0, Car.transform.position.z);
		Assert.Equal(new float[] { 0, 30, 60, 90, 120, 150 }, Roads.Select(t => t.position.z));
		Assert.Equal(0, Road._ScoreValue);
		Assert.Equal(1, Road._CarHealthSlider.value);
		Assert.True(Road._StartPanel.activeSelf);

		Do("wait 0.1", "tap");
		Wait(1);
		Assert.False(Road._IsGameOver);
		// Starting from z 0, one second of driving must put the car between 14 and 16.
		Assert.InRange(Car.transform.position.z, 14, 16);
	}

	[Fact]
	public void CameraFollowsTheCarUntilGameOverAndPullsBackOnWideScreens()
	{
		Start();
		Transform view = GameObject.FindGameObjectWithTag("MainCamera").transform;
		Wait(0.5f);
		Assert.Equal(0, view.position.x);
		Assert.Equal(6, view.position.y);
		// At the default width the camera sits 6 up and 10 behind the car, and it stays put after
		// the crash while the car keeps moving.
		Assert.Equal(Car.transform.position.z - 10, view.position.z, 3);
		Road._DistanceValue = 1;
		Crash();
		float z = view.position.z, carZ = Car.transform.position.z;
		Wait(0.5f);
		Assert.Equal(z, view.position.z);
		Assert.NotEqual(carZ, Car.transform.position.z);

		// Screen.width is set before the program starts, so the camera picks its offset from that
		// width. 960 and 1024 each give a farther, higher offset.
		Start(setup: () => Screen.width = 960);
		Assert.Equal(new Vector3(0, 7.2f, -11), Object.FindObjectsOfType<CameraController>()[0]._OffSet);
		Start(setup: () => Screen.width = 1024);
		Assert.Equal(new Vector3(0, 7.5f, -11.5f), Object.FindObjectsOfType<CameraController>()[0]._OffSet);
	}

	[Fact]
	public void StoredUpgradesScaleTheCarsMods()
	{
		Start(setup: () =>
		{
			PlayerPrefs.SetFloat("speed0", 0.2f);
			PlayerPrefs.SetFloat("brake0", 0.5f);
			PlayerPrefs.SetFloat("handling0", 1);
		});
		// The stored upgrades of 0.2, 0.5 and 1 must yield acceleration 12, brake 15 and steer 40.
		Assert.Equal(12, Car._AccelerationMod, 3);
		Assert.Equal(15, Car._BrakeMod, 3);
		Assert.Equal(40, Car._SteerMod, 3);
	}
}
