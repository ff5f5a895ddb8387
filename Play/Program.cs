// Play: the host program that does Unity's part for the scripts in src/. It builds the scene that
// is loaded, runs the frame loop, turns typed commands into keys and prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	public static TextWriter Out = Console.Out;
	static int s_shownLevel;
	static bool s_mapDue;

	public static void Main(string[] args)
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		if (args.Length > 0) UnityEngine.Random.seed = int.Parse(args[0]);
		Boot(0);
		Out.WriteLine(Status());
		string line;
		while (!Engine.quitCalled && (line = Console.ReadLine()) != null)
		{
			Command(line);
		}
	}

	public static void Boot(int level)
	{
		s_shownLevel = -1;
		Engine.Boot(Scenes.Build, level);
		Announce();
	}

	/// <summary>One typed command: keys held or pressed over some frames, then a status line.</summary>
	public static void Command(string line)
	{
		string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		int frames = 50;
		if (words.Length == 0 || (words.Length > 1 && !int.TryParse(words[1], out frames)))
		{
			frames = -1;
		}
		switch (frames < 0 ? "" : words[0])
		{
			case "right": Hold("Horizontal", 1f, frames); break;
			case "left": Hold("Horizontal", -1f, frames); break;
			case "up": Press("Vertical", 1f, frames); break;
			case "down": Press("Vertical", -1f, frames); break;
			case "spy": Press("SpyButton", 0f, 2); break;
			case "esc":
				Input.Press(KeyCode.Escape);
				Run(2);
				break;
			case "wait": Run(frames); break;
			case "map": PrintMap(); break;
			default:
				Out.WriteLine("commands: right N, left N, up N, down N, spy, esc, wait N, map");
				return;
		}
		Out.WriteLine(Engine.quitCalled ? "quit" : Status());
	}

	static void Hold(string axis, float value, int frames)
	{
		Input.SetAxis(axis, value);
		Run(frames);
		Input.SetAxis(axis, 0f);
	}

	// The button is down in the first frame only; the axis of the same name is held with it.
	static void Press(string button, float axis, int frames)
	{
		Input.Press(button);
		Hold(button, axis, 1);
		Run(frames - 1);
	}

	static void Run(int frames)
	{
		for (int i = 0; i < frames && !Engine.quitCalled; i++)
		{
			Engine.Frame();
			Announce();
		}
	}

	// Prints a scene as it loads, and the map once the game scene has started.
	static void Announce()
	{
		if (s_mapDue && Player() != null)
		{
			s_mapDue = false;
			PrintMap();
		}
		int level = Application.loadedLevel;
		if (level == s_shownLevel) return;
		s_shownLevel = level;
		string[] screens = {
			"spy to start, esc to quit",
			"left and right run, up and down climb a trapdoor, spy plants a device, esc for the title",
			"caught: the guards grew too paranoid. spy to play again, esc for the title",
			"surveilled: your devices watch the guards. spy to play again, esc for the title",
		};
		Out.WriteLine("== " + Scenes.Names[level] + ": " + screens[level] + " ==");
		s_mapDue = level == 1;
	}

	static Player Player()
	{
		if (Application.loadedLevel != 1 || WorldData.gSingleton == null) return null;
		return WorldData.gSingleton.m_player;
	}

	public static string Status()
	{
		Player p = Player();
		if (p == null) return "[" + Scenes.Names[Application.loadedLevel] + "]";
		UIMeter paranoia = (UIMeter)Scenes.Get(p, "m_paranoiaUI");
		UIMeter surveillance = (UIMeter)Scenes.Get(p, "m_surveillanceUI");
		NOTHINGTOSEEHERE webcam = (NOTHINGTOSEEHERE)Scenes.Get(p, "m_youAreLosing");
		return string.Format("[game] t {0:0.00}  floor {1}  x {2:0.00}  gear {3}  paranoia {4:0} (level {5})  surveillance {6:0} (level {7})  camera {8:0.0}  webcam {9}  devices {10}",
			Time.time, Mathf.RoundToInt(p.transform.position.y / WorldData.gSingleton.m_floorHeight), p.transform.position.x,
			Scenes.Get(p, "m_currentGear"), p.m_paranoiaMeter, paranoia.GetIndicatorLevel(), p.m_surveillometer, surveillance.GetIndicatorLevel(),
			-Camera.main.transform.localPosition.z, webcam.gameObject.active ? "on" : "off", UnityEngine.Object.FindObjectsOfType<Device>().Length);
	}

	/// <summary>Each floor from the top: its rooms by x span, | a door and # a wall at each end, the
	/// trapdoors up and down, and who and what stands in each room.</summary>
	public static void PrintMap()
	{
		Player p = Player();
		if (p == null) return;
		WorldGenerator world = WorldData.gSingleton.m_worldGenerator;
		List<List<Room>> floors = (List<List<Room>>)Scenes.Get(world, "m_rooms");
		for (int f = floors.Count - 1; f >= 0; f--)
		{
			Out.WriteLine("floor " + f);
			foreach (Room r in floors[f])
			{
				string line = string.Format("  {0}{1,5:0.0} - {2,5:0.0}{3}", r.m_leftDoor != null ? "|" : "#", r.m_minX, r.m_maxX, r.m_rightDoor != null ? "|" : "#");
				if (r.m_roofTrapdoor != null) line += string.Format("  up {0:0.0}", r.m_roofTrapdoor.transform.position.x);
				if (r.m_floorTrapdoor != null) line += string.Format("  down {0:0.0}", r.m_floorTrapdoor.transform.position.x);
				foreach (Watcher w in world.m_watchers)
				{
					if (In(r, w)) line += string.Format("  guard {0:0.0}", w.transform.position.x);
				}
				if (In(r, p)) line += string.Format("  PLAYER {0:0.0}", p.transform.position.x);
				foreach (Device d in r.mDevices)
				{
					line += string.Format("  device {0:0.0} {1}", d.transform.position.x, d.IsActive() ? "active" : "activating");
				}
				Out.WriteLine(line);
			}
		}
	}

	static bool In(Room r, Component c)
	{
		Vector3 pos = c.transform.position;
		return WorldData.gSingleton.m_worldGenerator.GetRoomAt(pos.x, pos.y + 1f) == r;
	}
}
