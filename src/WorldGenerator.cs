/*
 * Builds the level once in Start, after registering itself in WorldData so that GetRoomAt is
 * reachable by other scripts. For each floor it splits the world width into slots of one to two
 * base widths and fills most of them with rooms with a random light. Doors link each room to its
 * left neighbour and the last room to the first. Each room may also get a watcher and a trapdoor
 * with a ladder down to the room below. Rooms, doors, trapdoors and watchers get copies at plus
 * and minus the world width so the wrapped world shows seamlessly.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldGenerator : MonoBehaviour {
	
	[SerializeField]
	List<GameObject> m_doorPrefabs;
	[SerializeField]
	List<GameObject> m_trapdoorPrefabs;
	[SerializeField]
	List<GameObject> m_windowPrefabs;
	[SerializeField]
	List<GameObject> m_roomPrefabs;
	[SerializeField]
	List<GameObject> m_watcherPrefabs;

	[SerializeField]
	GameObject m_ladderPrefab;
	
	// all horizontal values are in units
	
	[SerializeField]
	int m_roomBaseWidth;
	
	[SerializeField]
	int m_floorCount;
	[SerializeField]
	int m_basementCount;
	
	[SerializeField]
	public float m_worldLeft;
	[SerializeField]
	public float m_worldRight;
	[SerializeField]
	public float m_worldWidth;
	
	/// <summary>
	/// Indexed by floor, then in left-to-right spawn order; GetRoomAt scans these lists.
	/// </summary>
	List<List<Room>> m_rooms = new List<List<Room>>();
	
	[SerializeField]
	float mWatcherSpawnChance = 0.5f;
	
	public List<Watcher> m_watchers = new List<Watcher>(); 
	
	
	// Use this for initialization
	void Start () {
		
		m_worldWidth = m_worldRight - m_worldLeft;
		WorldData.gSingleton.m_worldGenerator = this;
		
		for(int i = 0; i < m_floorCount; i++)
		{
			
			float remainingWorldSpace = m_worldWidth;
			float spawnPoint = m_worldLeft;
			int numberOfPossibleBaseRooms = Mathf.FloorToInt(remainingWorldSpace/m_roomBaseWidth);
			
			// Integer Range excludes the max: width 80 and base 8 give 10 slots, so 5..9 rooms.
			int numberOfRoomsInThisFloor = Random.Range((numberOfPossibleBaseRooms + 1) / 2, numberOfPossibleBaseRooms);
			
			// Spawn chance per slot drops by 0.1 per floor: floor 0 always, floor 3 at 0.7.
			float ramp = 1f - 0.1f*i;
			
			List<Room> curFloorRoomList = new List<Room>();
			
			m_rooms.Add(curFloorRoomList);
			
			for(int j = 0; j < numberOfRoomsInThisFloor; j++)
			{
				// divide into numberOfBaseRooms whilst reserving space for the rest
				int currentRoom = numberOfRoomsInThisFloor - (j+1); // zero indexed
				
				float min = m_roomBaseWidth * currentRoom;
				float reserved = m_roomBaseWidth * 2 * currentRoom;
				
				
				// Bounds keep each remaining slot between one and two base widths. Example: 80
				// left, 5 rooms, base 8 gives max(8,80-64)=16 and min(16,80-32)=16, so the width
				// is 16.
				float possibleRoomBoundMin = Mathf.Max(m_roomBaseWidth, remainingWorldSpace - reserved);
				float possibleRoomBoundMax = Mathf.Min(m_roomBaseWidth*2, remainingWorldSpace - min);
			
				float roomWidth = Random.Range(possibleRoomBoundMin, possibleRoomBoundMax);
				
				// On a failed roll the width is still consumed below, leaving an empty gap on the
				// floor.
				if(Random.value <= ramp)
				{
					float roomHeight = (i + 0.5f) * WorldData.gSingleton.m_floorHeight; 
					
					GameObject nuRoom = (GameObject)Instantiate(m_roomPrefabs[Random.Range(0, m_roomPrefabs.Count)], new Vector3(spawnPoint + roomWidth * 0.5f, roomHeight, 5f), Quaternion.identity);
					
					
					Room curRoom = nuRoom.GetComponent<Room>();
					
					
					curRoom.SetScale(roomWidth, WorldData.gSingleton.m_floorHeight);
					curFloorRoomList.Add(curRoom);
					
					curRoom.m_light.transform.localPosition = new Vector3(Random.Range(-0.4f, 0.4f), Random.Range(0.3f, 0.4f), Random.Range(-2f, -5f));
					
					// Get random color
					Vector3 randomColor = Random.onUnitSphere;
					
					// Each channel lands in 0.5..1 from the absolute components of a random unit
					// vector.
					curRoom.m_light.light.color = new Color(Mathf.Lerp(0.5f, 1f, Mathf.Abs(randomColor.x)),Mathf.Lerp(0.5f, 1f, Mathf.Abs(randomColor.y)), Mathf.Lerp(0.5f, 1f, Mathf.Abs(randomColor.z)), 1f);
					
					curRoom.m_light.light.range = Random.Range(0.8f, 1.2f) * roomWidth;
					
					curRoom.MakeFake(m_worldWidth);
					curRoom.MakeFake(-m_worldWidth);
					
					// Probes half a base width left of this slot; null when no room covers that
					// point, such as after a skipped slot.
					Room leftRoom = GetRoomAt(spawnPoint - (m_roomBaseWidth*0.5f), roomHeight);
					
					if(leftRoom != null)
					{
						Door newDoor = curRoom.CreateLeftDoor(m_doorPrefabs[Random.Range(0, m_doorPrefabs.Count)]);
						newDoor.MakeFake(m_worldWidth);
						newDoor.MakeFake(-m_worldWidth);
						
						leftRoom.SetRightDoor(newDoor);
						
					}
					
					// The last room connects through the seam to the floor's first room.
					if(j == numberOfRoomsInThisFloor - 1)
					{
						Room first = GetRoomAt(m_worldLeft + (m_roomBaseWidth * 0.5f), roomHeight );
						
						if(first != null)
						{
							Door newDoor = first.CreateLeftDoor(m_doorPrefabs[Random.Range(0, m_doorPrefabs.Count)]);
							newDoor.MakeFake(m_worldWidth);
							newDoor.MakeFake(-m_worldWidth);
							curRoom.SetRightDoor(newDoor);
							
						}
						
					}
					
					
					if(Random.value < mWatcherSpawnChance)
					{
						// Watchers, doors, rooms and trapdoors are placed at different z depths.
						GameObject watcher = (GameObject)Instantiate(m_watcherPrefabs[Random.Range(0, m_watcherPrefabs.Count)], new Vector3(spawnPoint + roomWidth * 0.5f, roomHeight, 3.5f), Quaternion.identity);
						Watcher watchman = watcher.GetComponent<Watcher>();
						watchman.m_radio.renderer.material.color = Color.white;
						watchman.MakeFake(m_worldWidth);
						watchman.MakeFake(-m_worldWidth);
						m_watchers.Add(watchman);
					}
	
					
					// Only floors above the ground can get a trapdoor down.
					if(i > 0)
					{
						// possibility of trapdoor!
						float trapdoorX = Random.Range(curRoom.m_minX + 2f, curRoom.m_maxX - 4f);
						Room trapdoorPair = GetRoomAt(trapdoorX , roomHeight - WorldData.gSingleton.m_floorHeight);
						
						// The room below must span x..x+2 strictly and have no roof trapdoor yet;
						// Watcher uses that same 2-unit span.
						if(trapdoorPair != null && trapdoorPair.m_minX < trapdoorX && trapdoorPair.m_maxX > trapdoorX + 2f 
						   && trapdoorPair.m_roofTrapdoor == null)
						{
							// Placed at the floor line between the two floors.
							GameObject trapdoor = (GameObject)Instantiate(m_trapdoorPrefabs[Random.Range(0, m_trapdoorPrefabs.Count)], new Vector3(trapdoorX, i * WorldData.gSingleton.m_floorHeight, 4.5f), Quaternion.identity);
							Trapdoor trapdoorComp= trapdoor.GetComponent<Trapdoor>();
							trapdoorComp.MakeFake(m_worldWidth);
							trapdoorComp.MakeFake(-m_worldWidth);
							
							
							GameObject ladder = (GameObject)Instantiate(m_ladderPrefab, new Vector3(trapdoorX, i * WorldData.gSingleton.m_floorHeight, 4.5f), Quaternion.identity);
							
							
							// One trapdoor is shared as this room's floor and the lower room's
							// roof.
							curRoom.AddFloorTrapdoor(trapdoorComp);
							trapdoorPair.AddRoofTrapdoor(trapdoorComp);
						}
						
					}
				}
				
				spawnPoint += roomWidth;
				remainingWorldSpace -= roomWidth;
				
			}
		}
	}
	
	// Update is called once per frame
	
	void Update () {
	
	}
	
	public Room GetRoomAt(float x, float y)
	{
		// Floor from height, e.g. y 6 with floor height 4 gives floor 1.
		int level = Mathf.FloorToInt(y/ WorldData.gSingleton.m_floorHeight);
		
		if(level < 0 || level >= m_rooms.Count)
		{
			return null;
		}
		
		List<Room> relevantRooms = m_rooms[level];
		
		for(int i = 0; i < relevantRooms.Count; i++)
		{
			// Edges are inclusive, so at a shared edge the earlier room wins.
			if(relevantRooms[i].m_minX <= x && relevantRooms[i].m_maxX >= x)
			{
				return relevantRooms[i];
			}
		}
		
		return null;
	}
	
}
