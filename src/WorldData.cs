using UnityEngine;

/// <summary>
/// Shared world settings. gSingleton is set in Awake, so other scripts can read it in their Start.
/// </summary>
public class WorldData : MonoBehaviour
{
	public WorldGenerator m_worldGenerator;
	public Player m_player;
	
	public float m_floorHeight = 4f;
	public float m_roomWidth = 8f;
	
	public static WorldData gSingleton;
	
	// Use this for initialization

	void Awake ()
	{
		gSingleton = this;
	}
	
	void FixedUpdate ()
	{
	
	}

}
