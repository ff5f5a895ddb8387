// Each job of the game through Play's scenes and the stand-in's frame loop, with Random seeded.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game through Program commands and Engine frames, reading and writing private fields
/// by name with Scenes.Get and Scenes.Set. The tests share static state such as
/// WorldData.gSingleton, Random.seed and the Horizontal axis, which is why the assembly runs them
/// one at a time.
/// </summary>
public class GameTests
{
	// Seed 8: floor 0 has a room from 0 to 9.3 with a trapdoor up at 3.0, the player at 4.
	static Player StartGame(int seed = 8)
	{
		// The seed is set before Boot so the generator lays out the same floors, rooms and guards
		// on every run.
		UnityEngine.Random.seed = seed;
		Program.Out = TextWriter.Null;
		// Level 1 is the game scene; ScreensStartTheGameAndEscapeLeaves reaches it from level 0.
		Program.Boot(1);
		Program.Command("wait 1");
		return WorldData.gSingleton.m_player;
	}

	static WorldGenerator World { get { return WorldData.gSingleton.m_worldGenerator; } }
	/// <summary>
	/// One list of rooms per floor, with index 0 the ground floor and each list ordered left to
	/// right.
	/// </summary>
	static List<List<Room>> Floors { get { return (List<List<Room>>)Scenes.Get(World, "m_rooms"); } }
	static T Get<T>(object o, string field) { return (T)Scenes.Get(o, field); }
	/// <summary>
	/// Positions sit on the floor line (y = floor * m_floorHeight), so the lookup probes one unit
	/// higher to land inside the floor the component stands on.
	/// </summary>
	static Room RoomOf(Component c) { return World.GetRoomAt(c.transform.position.x, c.transform.position.y + 1f); }
	/// <summary>
	/// Steps the frame loop directly, without going through Program.Command.
	/// </summary>
	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

	// Sends every guard to floor 2 at x 36, out of sight of floor 0's left end.
	static void GuardsAway()
	{
		foreach (Watcher w in World.m_watchers) Place(w, 36f, 2, true);
	}

	// The first guard, put on floor 0 at x and turned to look right or left; the others sent away.
	static Watcher Guard(float x, bool lookRight)
	{
		GuardsAway();
		Place(World.m_watchers[0], x, 0, lookRight);
		return World.m_watchers[0];
	}

	static void Place(Watcher guard, float x, int floor, bool lookRight)
	{
		Scenes.Set(guard, "m_currentFloor", floor);
		Scenes.Set(guard, "m_vDir", 0);
		Scenes.Set(guard, "m_microFloor", 0f);
		// A rotation of -90 faces right and 90 faces left. The target is set as well so the guard
		// does not turn back toward an earlier target.
		Scenes.Set(guard, "m_rotation", lookRight ? -90f : 90f);
		Scenes.Set(guard, "m_targetRotation", lookRight ? -90f : 90f);
		// Guards stand at z 3.5, the player at z 4.
		guard.transform.position = new Vector3(x, floor * WorldData.gSingleton.m_floorHeight, 3.5f);
	}

	static SuspiciousnessToken[] Tokens() { return UnityEngine.Object.FindObjectsOfType<SuspiciousnessToken>(); }

	[Fact]
	public void ScreensStartTheGameAndEscapeLeaves()
	{
		Program.Out = TextWriter.Null;
		Program.Boot(0);
		// Spy does nothing on the title screen until enough waiting has passed; after 50 waits it
		// loads level 1.
		Program.Command("spy");
		Assert.Equal(0, Application.loadedLevel);
		Program.Command("wait 50");
		Program.Command("spy");
		Assert.Equal(1, Application.loadedLevel);
		Program.Command("esc");
		Assert.Equal(0, Application.loadedLevel);
		// Escape from level 0 quits, while escape from level 2 only returns to level 0.
		Program.Command("esc");
		Assert.True(Engine.quitCalled);

		Program.Boot(2);
		Program.Command("esc");
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(Engine.quitCalled);
	}

	[Fact]
	public void WorldIsBuiltOfJoinedRooms()
	{
		// The scene's WorldData is the singleton before any Start runs, whatever their order.
		Program.Out = TextWriter.Null;
		Program.Boot(1);
		// Checked right after Boot, before StartGame runs any frames.
		Assert.Same(UnityEngine.Object.FindObjectsOfType<WorldData>()[0], WorldData.gSingleton);
		StartGame();
		List<Room> ground = Floors[0];
		Assert.Equal(0f, ground[0].m_minX);
		Assert.Equal(64f, ground[ground.Count - 1].m_maxX, 3);
		for (int i = 0; i < ground.Count; i++)
		{
			// The modulo pairs the last room with the first, since floor 0 wraps: its last right
			// door is the first room's left door.
			Room next = ground[(i + 1) % ground.Count];
			Assert.NotNull(ground[i].m_rightDoor);
			Assert.Same(ground[i].m_rightDoor, next.m_leftDoor);
			// Edges only meet for neighbours inside the 0 to 64 span; the wrapping pair is
			// skipped.
			if (i + 1 < ground.Count) Assert.Equal(ground[i].m_maxX, next.m_minX, 3);
			Assert.Same(ground[i], World.GetRoomAt((ground[i].m_minX + ground[i].m_maxX) * 0.5f, 1f));
		}
		int trapdoors = 0;
		for (int f = 1; f < Floors.Count; f++)
		{
			foreach (Room r in Floors[f])
			{
				if (r.m_floorTrapdoor == null) continue;
				trapdoors++;
				Vector3 t = r.m_floorTrapdoor.transform.position;
				// A trapdoor in a room's floor must be the roof trapdoor of the room just below
				// it, found one unit down and one unit right.
				Assert.Same(r.m_floorTrapdoor, World.GetRoomAt(t.x + 1f, t.y - 1f).m_roofTrapdoor);
			}
		}
		Assert.True(trapdoors > 0);
		Assert.NotEmpty(World.m_watchers);
		foreach (Watcher w in World.m_watchers) Assert.NotNull(RoomOf(w));
	}

	[Fact]
	public void RunningShiftsGearsOpensDoorsAndWraps()
	{
		Player p = StartGame();
		p.transform.position = new Vector3(World.m_worldLeft - 2f, 0f, 4f);
		Engine.Frame();
		// Crossing an end wraps by the overshoot: 2 units past the left edge lands 2 units inside
		// the right edge.
		Assert.Equal(World.m_worldRight - 2f, p.transform.position.x, 3);
		p.transform.position = new Vector3(World.m_worldRight + 2f, 0f, 4f);
		Engine.Frame();
		Assert.Equal(World.m_worldLeft + 2f, p.transform.position.x, 3);

		p.transform.position = new Vector3(4f, 0f, 4f);
		Door door = Floors[0][0].m_rightDoor;
		Input.SetAxis("Horizontal", 1f);
		while (p.transform.position.x < door.transform.position.x) Engine.Frame();
		Assert.True(Get<bool>(door, "m_open"));
		Program.Command("right 50");
		Assert.Equal(2, Get<int>(p, "m_currentGear"));
		Assert.Same(Floors[0][1], RoomOf(p));

	}

	[Fact]
	public void WallWithNoDoorHoldsTheRunner()
	{
		Player p = StartGame(1);
		// With seed 1, floor 2 has a room with no right door. Its y of 8 is floor 2 times the
		// 4-unit floor height implied by TrapdoorTakesThePlayerUpAndDown.
		Room walled = Floors[2].Find(r => r.m_rightDoor == null);
		Scenes.Set(p, "m_currentFloor", 2);
		p.transform.position = new Vector3(walled.m_maxX - 3f, 8f, 4f);
		Program.Command("right 200");
		// The runner stops one unit short of the wall however long right is held.
		Assert.Equal(walled.m_maxX - 1f, p.transform.position.x, 3);
	}

	[Fact]
	public void TrapdoorTakesThePlayerUpAndDown()
	{
		Player p = StartGame();
		Program.Command("up 60");
		Assert.Equal(4f, p.transform.position.y);
		Program.Command("down 60");
		Assert.Equal(0f, p.transform.position.y);

		p.transform.position = new Vector3(7f, 0f, 4f);
		Program.Command("up 60");
		// At x 7 no trapdoor is in reach, so up leaves the player on floor 0.
		Assert.Equal(0f, p.transform.position.y);
	}

	[Fact]
	public void PlantingLeavesADeviceAndAFadingToken()
	{
		Player p = StartGame();
		GuardsAway();
		Room room = RoomOf(p);
		Program.Command("spy");
		Assert.Single(room.mDevices);
		SuspiciousnessToken token = Assert.Single(Tokens());
		// A token starts at power 10 and is at half power after 123 waits. Its scale is the square
		// root of its power, about 2.236 at 5.
		Assert.Equal(10f, token.GetCurrentPower(), 1);
		Program.Command("spy");
		// A second spy while the token is still alive adds no device.
		Assert.Single(room.mDevices);

		Program.Command("wait 123");
		Assert.Equal(5f, token.GetCurrentPower(), 1);
		Assert.Equal(Mathf.Sqrt(token.GetCurrentPower()), token.transform.localScale.x, 3);
		Program.Command("wait 130");
		Assert.Empty(Tokens());
		Assert.True(room.mDevices[0].IsActive());
		Program.Command("spy");
		// Once the token has faded and the device is active, spy plants another one.
		Assert.Equal(2, room.mDevices.Count);
	}

	[Fact]
	public void GuardChasesATokenAndZapsTheInactiveDevice()
	{
		Player p = StartGame();
		Watcher guard = Guard(8f, false);
		Program.Command("spy");
		Room room = RoomOf(p);
		Device device = room.mDevices[0];
		// The guard at x 8 facing left sees the spy at x 4 and gains paranoia 4.
		Assert.Equal(4f, guard.m_paranoiaValue);
		Program.Command("wait 150");
		Assert.True(device == null);
		Assert.Empty(room.mDevices);
		Assert.True(guard.transform.position.x < 7f);

		Program.Command("wait 110");
		Assert.Same(room, RoomOf(guard));
		Assert.Equal(0f, guard.m_surveillanceCoefficient);

		// A wandering guard that lets go of its direction stops and does not turn back.
		Scenes.Set(guard, "m_timeUntilRewander", 9999f);
		Scenes.Set(guard, "m_currentGear", 1);
		Scenes.Set(guard, "m_hInputState", 1);
		Scenes.Set(guard, "m_newHInput", 0);
		Program.Command("wait 60");
		Assert.Equal(0, Get<int>(guard, "m_currentGear"));
	}

	[Fact]
	public void GuardSeesAcrossTheSeam()
	{
		Player p = StartGame();
		p.transform.position = new Vector3(2f, 0f, 4f);
		// The guard at 62 facing right sees the player at 2: 2 units to the seam at 64, then 2
		// more from 0.
		Watcher guard = Guard(62f, true);
		Program.Command("spy");
		Assert.Equal(4f, guard.m_paranoiaValue);
	}

	[Fact]
	public void ActiveDeviceSurveilsTheGuardsInItsRoom()
	{
		Player p = StartGame();
		GuardsAway();
		Program.Command("spy");
		Room room = RoomOf(p);
		Program.Command("wait 260");
		Assert.True(room.mDevices[0].IsActive());
		Watcher guard = Guard(6f, false);
		Program.Command("wait 10");
		// The device's room now holds a guard, which raises both that guard's coefficient and the
		// player's surveillometer.
		Assert.True(guard.m_surveillanceCoefficient > 0f);
		Assert.True(p.m_surveillometer > 0f);

		// With every coefficient at 1, a single frame loads level 3.
		foreach (Watcher w in World.m_watchers) w.m_surveillanceCoefficient = 1f;
		Engine.Frame();
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void ParanoiaGivesGearsMovesTheCameraAndLoses()
	{
		Player p = StartGame();
		UIMeter meter = Get<UIMeter>(p, "m_paranoiaUI");
		NOTHINGTOSEEHERE webcam = Get<NOTHINGTOSEEHERE>(p, "m_youAreLosing");
		bool shown = false;
		Input.SetAxis("Horizontal", 1f);
		for (int i = 0; i < 400; i++)
		{
			// Paranoia is set again before every frame so it holds at 1.8 throughout.
			foreach (Watcher w in World.m_watchers) w.m_paranoiaValue = 1.8f;
			Engine.Frame();
			shown |= webcam.gameObject.active;
		}
		Assert.Equal(4, meter.GetIndicatorLevel());
		// Meter level 4 raises the gear cap from 2 to 6. The camera sits at 10 * 0.8^4 = 4.096
		// back.
		Assert.Equal(2 + 4, Get<int>(p, "m_currentGear"));
		Assert.Equal(10f * Mathf.Pow(0.8f, 4), -Camera.main.transform.localPosition.z, 2);
		Assert.True(shown);

		foreach (Watcher w in World.m_watchers) w.m_paranoiaValue = 4f;
		Engine.Frame();
		// Paranoia of 4 on every guard loads level 2.
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void RoomGrowsOpaqueWithThePlayerAndEachDevice()
	{
		Player p = StartGame();
		Room here = RoomOf(p);
		Program.Command("wait 60");
		Assert.Equal(1f, here.renderer.sharedMaterial.color.a);
		// Opacity falls with distance from the player: 1 in the player's room, 0.5 at room 3 of
		// floor 0 and 0.1 at room 3 of floor 2.
		Assert.Equal(0.5f, Floors[0][3].renderer.sharedMaterial.color.a, 3);
		Assert.Equal(0.1f, Floors[2][3].renderer.sharedMaterial.color.a, 3);
		Program.Command("spy");
		Program.Command("wait 60");
		// The stored opacity can pass 1: the player's 1 plus 0.3 for the planted device, while the
		// colour alpha stays at 1.
		Assert.Equal(1.3f, Get<float>(here, "m_opacity"), 3);
	}

	[Fact]
	public void GearsShiftOnHoldDropOnReleaseAndStopAtTheCap()
	{
		Player p = StartGame();
		Program.Command("right 1");
		Assert.Equal(1, Get<int>(p, "m_currentGear"));
		Program.Command("right 48");
		Assert.Equal(1, Get<int>(p, "m_currentGear"));
		Program.Command("right 200");
		// Holding right climbs one gear at a time: 1 after 49 steps, 2 after 200.
		Assert.Equal(2, Get<int>(p, "m_currentGear"));
		// The axis read in the last Update of the hold counts for one more step.
		Program.Command("wait 2");
		Assert.Equal(1, Get<int>(p, "m_currentGear"));
		Program.Command("wait 10");
		Assert.Equal(1, Get<int>(p, "m_currentGear"));
		Program.Command("wait 10");
		// After release the gear falls back one step at a time, reaching 0 after 22 waits.
		Assert.Equal(0, Get<int>(p, "m_currentGear"));
		Program.Command("left 1");
		// From gear 0 a single left step gives gear -1.
		Assert.Equal(-1, Get<int>(p, "m_currentGear"));
	}

	[Fact]
	public void MeterLevelsCountTheThresholdsMet()
	{
		Player p = StartGame();
		UIMeter meter = Get<UIMeter>(p, "m_surveillanceUI");
		meter.SetValue(9.9f);
		Assert.Equal(0, meter.GetIndicatorLevel());
		meter.SetValue(10f);
		Assert.Equal(1, meter.GetIndicatorLevel());
		meter.SetValue(500f);
		// 500 meets all six thresholds. The scale's y of 5 is asserted as it stands.
		Assert.Equal(6, meter.GetIndicatorLevel());
		Assert.Equal(5f, meter.transform.localScale.y);
	}

	[Fact]
	public void DoorKeepsItsSideWhileOpenAndClosesByItself()
	{
		StartGame();
		Door door = Floors[0][3].m_leftDoor;
		door.Open(true);
		Frames(25);
		door.Open(false);
		Frames(50);
		// Opened toward one side, the door keeps that side when opened again toward the other,
		// holding at 80 degrees, and returns to 0 by itself once left alone.
		Assert.Equal(80f, Get<float>(door, "m_angle"));
		Frames(100);
		Assert.Equal(0f, Get<float>(door, "m_angle"));
	}
}
