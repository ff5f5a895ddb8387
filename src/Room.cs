/*
 * Draws one room. Each frame its opacity eases toward a target set by the player's position and by
 * the number of devices in the room. A rotating quaternion feeds a shader colour. The room also
 * holds its bounds, doors, trapdoors and devices, which Person and Player use.
 */
using UnityEngine;
using System.Collections.Generic;

public class Room : MonoBehaviour
{
	[SerializeField] private float m_opacityVelocity = 1f;
	[SerializeField] private float m_baseOpacity = 0.1f;
	[SerializeField] private float m_deviceOpacity = 0.3f;

	public Door m_leftDoor;
	public Door m_rightDoor;
	public Trapdoor m_roofTrapdoor;
	public Trapdoor m_floorTrapdoor;
	public Window m_window;
	public GameObject m_light;
	public float m_minX;
	public float m_maxX;

	private float m_opacity;
	
	private List<GameObject> mFakes = new List<GameObject>();
	public List<Device> mDevices = new List<Device>();

	public Quaternion m_alphaRotation = Quaternion.identity;
	public Vector3 m_aRotAxis = Vector3.forward;
	public float m_aRotSpeed = 100f;

	/// <summary>
	/// Returns true while any planted device is still inside its activation delay.
	/// </summary>
	public bool ContainsInactiveDevice()
	{
		for (int j = 0; j < mDevices.Count; ++j)
		{
			if (!mDevices[j].IsActive())
			{
				return true;
			}
		}
		return false;
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		
		// A device that a guard zapped leaves the list once it is destroyed.
		mDevices.RemoveAll(d => d == null);
		Vector3 p = WorldData.gSingleton.m_player.transform.position;

		float opac = m_baseOpacity;
		// Same floor means the player's height is within half a floor of the room's height less
		// 0.1. Same column means x lies in [minX, maxX).
		bool sameFloor = Mathf.Abs(p.y - (transform.position.y - 0.1f)) <= WorldData.gSingleton.m_floorHeight * 0.5f;
		bool sameColumn = p.x >= m_minX && p.x < m_maxX;
		if (sameFloor && sameColumn)
		{
			opac = 1f;
		}
		else if (sameFloor || sameColumn)
		{
			opac = 0.5f;
		}

		// Example: base 0.1 plus two devices at 0.3 gives 0.7. The alpha is clamped to 0..1 only
		// when it is written.
		opac += m_deviceOpacity * mDevices.Count;

		m_opacity = Mathf.MoveTowards(m_opacity, opac, m_opacityVelocity * Time.deltaTime);

		m_alphaRotation = Quaternion.AngleAxis(m_aRotSpeed * (1 + opac) * Time.deltaTime, m_aRotAxis) * m_alphaRotation;

		Color c = renderer.sharedMaterial.color;
		c.a = Mathf.Clamp01(m_opacity);
		renderer.sharedMaterial.color = c;
		// The squared components of a unit quaternion sum to 1, so the four channels add up to 1,
		// apart from rounding.
		renderer.sharedMaterial.SetColor("_AlphaChooser", new Color(m_alphaRotation.w * m_alphaRotation.w, m_alphaRotation.x * m_alphaRotation.x, m_alphaRotation.y * m_alphaRotation.y, m_alphaRotation.z * m_alphaRotation.z));
	}

	public void SetScale(float x, float y)
	{
		transform.localScale = new Vector3(x, y, 1f);
		Vector3 color = Random.onUnitSphere * 1.5f;
		renderer.material.color = new Color(Mathf.Abs(color.x), Mathf.Abs(color.y), Mathf.Abs(color.z), 1f);
		m_alphaRotation = Random.rotation;
		m_aRotAxis = Random.onUnitSphere;
		m_aRotSpeed = Random.Range(m_aRotSpeed, m_aRotSpeed * 1.5f);

		// This needs the position to be set first. Example: centre 10 and width 4 give 8 to 12.
		m_minX = transform.position.x - x * 0.5f;
		m_maxX = transform.position.x + x * 0.5f;
	}

	public void MakeFake(float xOffset)
	{
		GameObject fake = (GameObject)Instantiate(gameObject, transform.position + Vector3.right * xOffset, Quaternion.identity);
		Destroy(fake.GetComponent<Room>());
		mFakes.Add(fake);
	}

	public Door CreateLeftDoor(GameObject prefab)
	{
		// With the scale from SetScale, this point lands on the room's left edge, half the room's
		// height below its centre.
		var newObj = (GameObject)Instantiate(prefab, transform.TransformPoint(new Vector3(-0.5f, -0.5f, - 0.5f)), Quaternion.identity);
		m_leftDoor = newObj.GetComponent<Door>();
		return m_leftDoor;
	}

	public void AddDevice(Device device)
	{
		mDevices.Add(device);
	}

	public void SetRightDoor(Door rightDoor)
	{
		m_rightDoor = rightDoor;
	}

	public void AddRoofTrapdoor(Trapdoor roofDoor)
	{
		m_roofTrapdoor = roofDoor;
	}
	
	public void AddFloorTrapdoor(Trapdoor floorDoor)
	{
		m_floorTrapdoor = floorDoor;
	}
}
