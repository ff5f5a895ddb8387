using UnityEngine;

/// <summary>
/// Shared world settings. gSingleton is set in Start, so other scripts reading it during their own
/// Start depend on script order.
/// </summary>
public class WorldData : MonoBehaviour
{
	public WorldGenerator m_worldGenerator;
	public Player m_player;
	
	public float m_floorHeight = 4f;
	public float m_roomWidth = 8f;
	
	public static WorldData gSingleton;
	
	// Use this for initialization

	void Start ()
	{
		gSingleton = this;
	}
	
	void FixedUpdate ()
	{
	
	}

}
