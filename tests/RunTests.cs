using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
	[Fact]
	public void StartGameLaysTheRoadAndATapStartsTheRun()
	{
		Game.Start(tap: false);
		float[] roads = Game.Road._ActiveRoadsParent.transform.Cast<Transform>().Select(t => t.position.z).OrderBy(z => z).ToArray();
		Assert.Equal(new float[] { 0, 30, 60, 90, 120, 150 }, roads);
		Assert.Equal(3, Game.Road._InActiveRoadsParent.transform.Cast<Transform>().Count());
		Assert.Equal(6, Game.Road._InActiveAIsParent.transform.Cast<Transform>().Count());
		Assert.Equal(0, Game.Car.transform.position.z);
		Assert.True(Game.Road._StartPanel.activeSelf);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Game.Road._TouchControlsPanel.activeSelf);

		Game.Do("tap");
		Assert.Equal(1, Time.timeScale);
		Assert.False(Game.Road._StartPanel.activeSelf);
		Assert.True(Game.Road._InGamePanel.activeSelf);
	}
}
