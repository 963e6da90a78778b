/*
 * Runs the effect scripts frame by frame and checks that chat text hangs under the HUD root, that
 * a fire light flickers within a range, that pickups and the menu vehicle turn at set rates, and
 * that explosion effects land where they are sent.
 */
using UnityEngine;
using Xunit;
using static Game;

public class EffectsTests
{
	[Fact]
	public void AChatParticipantHangsItsHudTextUnderTheHudRoot()
	{
		Start(tap: false);
		ChatManager chat = new GameObject("Chat").AddComponent<ChatManager>();
		ChatParticipant speaker = new GameObject("Speaker").AddComponent<ChatParticipant>();
		speaker.prefab = Road._HudTextPrefab;
		Frame();
		Assert.Same(HUDRoot.go.transform, speaker.hudText.transform.parent);
		Assert.Same(speaker.transform, speaker.hudText.GetComponent<UIFollowTarget>().target);
		Assert.Contains(speaker, chat.participants);

		// After Engine.Reset a participant made alone is gone within a frame, which the
		// destroyed-equals-null rule shows as alone == null.
		Engine.Reset();
		ChatParticipant alone = new GameObject("Alone").AddComponent<ChatParticipant>();
		Frame();
		Assert.True(alone == null);
	}

	[Fact]
	public void EffectsFlickerTurnAndLandWhereTheyAreSent()
	{
		Start();
		Light light = Object.Instantiate(Road._FirePrefab).GetComponentInChildren<Light>();
		float low = 2, high = 0;
		// Clamp with a floor of 0 keeps the lowest intensity seen and with a ceiling of 2 the
		// highest; over 120 frames the flicker spans about 1.5 to 1.85.
		for (int frame = 0; frame < 120; frame++)
		{
			Frame();
			low = Mathf.Clamp(light.intensity, 0, low);
			high = Mathf.Clamp(light.intensity, high, 2);
		}
		Assert.InRange(low, 1.5f, 1.6f);
		Assert.InRange(high, 1.75f, 1.85f);

		Transform money = Pickup(PickupType.Money).transform;
		float turn = money.rotation.eulerAngles.y;
		Wait(0.5f);
		// 45 degrees in 0.5 s is 90 degrees a second; the menu vehicle below turns 15 in 0.5 s, or
		// 30 a second.
		Assert.Equal(45, money.rotation.eulerAngles.y - turn, 0);

		Road.SpawnDeerExplosionPrefab(new Vector3(1, 0, 50));
		Road.PlayLandmineEffect(new Vector3(2, 0, 60));
		// The deer explosion appears 1 unit above the point it is given, while the landmine
		// explosion appears at the point itself.
		Assert.Contains(GameObject.FindGameObjectsWithTag("Effect"), e => e.name == "DeerExplosion(Clone)" && e.transform.position == new Vector3(1, 1, 50));
		Assert.Contains(GameObject.FindGameObjectsWithTag("Effect"), e => e.name == "LandmineExplosion(Clone)" && e.transform.position == new Vector3(2, 0, 60));

		Do("click MenuButton");
		Transform display = Object.FindObjectsOfType<VehicleRotation>()[0].transform;
		float y = display.rotation.eulerAngles.y;
		Wait(0.5f);
		Assert.Equal(15, display.rotation.eulerAngles.y - y, 1);
	}
}
