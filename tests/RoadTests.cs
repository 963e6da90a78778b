/*
 * These tests cover the road and its traffic. The Props helper gathers the props of the active
 * road pieces, ordered by z. The tests check how road pieces recycle and when their props show,
 * where and how traffic spawns, that a one-car pool caps live traffic at one, and how an AI car
 * follows a slower car, overtakes and returns to the inactive parent.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class RoadTests
{
	static GameObject[] Props => Roads.SelectMany(t => t.GetComponent<PropController>()._Props).ToArray();

	[Fact]
	public void PassedPiecesMoveAheadAndShowPropsOnlyBeyondTheStart()
	{
		Start();
		Wait(0.1f);
		Assert.DoesNotContain(Props, p => p.activeSelf);

		Do("click StartAccelerate");
		Wait(10);
		int last = Road._RoadIndex;
		// Six pieces, 30 units apart, must end at _RoadIndex. With an index of 20, they sit at 450
		// through 600.
		Assert.Equal(Enumerable.Range(last - 5, 6).Select(i => i * 30f), Roads.Select(t => t.position.z));
		Assert.InRange(Car.transform.position.z - Roads[0].position.z, 0, 46);
		Assert.Contains(Props, p => p.activeSelf);
		Assert.All(Roads, t => Assert.InRange(t.GetComponent<PropController>()._Props.Count(p => p.activeSelf), 0, 1));
	}

	[Fact]
	public void TrafficSpawnsInOpenUsableLanesAndDifficultyAddsCars()
	{
		Start();
		Road._AddAiRandom = 0;
		Do("click StartAccelerate");
		Wait(31);
		Assert.Empty(Object.FindObjectsOfType<AIController>());
		// With nothing spawned, 31 seconds of running have raised _AddAiRandom from 0 to 0.1.
		Assert.Equal(0.1f, Road._AddAiRandom, 3);

		Road._AddAiRandom = 1;
		int spawned = 0;
		while (spawned == 0)
		{
			Frame();
			spawned = Road._ActiveAIsParent.transform.Cast<Transform>().Count();
		}
		AIController[] cars = Object.FindObjectsOfType<AIController>();
		// The first frame that has any spawn must hold 2 to 4 cars. Lanes 0 to 2 face yaw 180 with
		// _Direction true, and the other lanes face 0. Every pair of cars is more than 8 units
		// apart.
		Assert.InRange(cars.Length, 2, 4);
		foreach (AIController ai in cars)
		{
			Assert.NotEqual(1000, Road._LanePositions[ai._LaneIndex]);
			Assert.Equal(ai._LaneIndex < 3 ? 180 : 0, ai.transform.rotation.eulerAngles.y, 3);
			Assert.Equal(ai._LaneIndex < 3, ai._Direction);
			Assert.All(cars.Where(other => other != ai), other => Assert.True(Vector3.Distance(other.transform.position, ai.transform.position) > 8));
		}
	}

	[Fact]
	public void AnEmptyPoolEndsTheSecondSpawn()
	{
		Start();
		// With one prefab, a pool of one and two cars asked for per spawn, no more than one car
		// may be alive at any second.
		Road._AIPrefabs = Road._AIPrefabs.Take(1).ToArray();
		Road._AIPoolCount = 1;
		Road._AddAiAmount = 2;
		Road._AddAiRandom = 1;
		Do("click StartGame", "wait 0.1", "tap", "click StartAccelerate");
		for (int second = 0; second < 20; second++)
		{
			Wait(1);
			Assert.InRange(Object.FindObjectsOfType<AIController>().Length, 0, 1);
		}
	}

	[Fact]
	public void ACarSlowsBehindASlowerOneOvertakesWithItsBlinkerAndReturnsToThePool()
	{
		Start();
		Road._AddAiRandom = 0;
		AIController car = Place(3, 60);
		car._CanOvertake = false;
		// A blocker 4.6 units ahead moves at speed 5, so a car that cannot overtake must slow to
		// between 1 and 10 within a second.
		Place(3, 64.6f)._Speed = 5;
		Wait(1);
		Assert.InRange(car._CurrentSpeed, 1, 10);

		car._CanOvertake = true;
		for (int frame = 0; frame < 900 && car._LaneIndex == 3; frame++)
		{
			Frame();
		}
		Assert.Equal(4, car._LaneIndex);
		Assert.True(car._BlinkerR.activeSelf);
		Assert.False(car._BlinkerL.activeSelf);

		Do("click StartAccelerate");
		// After 10 s of acceleration the player has left the car behind. It must then be inactive
		// and parented back under the inactive pool.
		Wait(10);
		Assert.False(car.gameObject.activeSelf);
		Assert.Same(Road._InActiveAIsParent.transform, car.transform.parent);
	}
}
