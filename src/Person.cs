/*
 * Movement rules shared by walking characters, run each physics step. The character's x wraps
 * across the world edges. In the current room it opens a nearby side door, or stops at the wall
 * where there is none, and the body turns toward the target rotation. Subclasses set the gear,
 * floor and target rotation. SetAnim starts a clip only when it changes.
 */
using UnityEngine;

public class Person : MonoBehaviour
{
	[SerializeField] protected int m_currentFloor;
	[SerializeField] protected float m_microFloor;
	[SerializeField] protected int m_currentGear;

	[SerializeField] protected Animation m_person;
	[SerializeField] protected float m_targetRotation;
	protected string m_animState = string.Empty;
	
	[SerializeField] private float m_DoorOpenDistance = 1f;

	[SerializeField] protected float m_runSpeed = 0.1f;
	[SerializeField] protected float m_rotation = -90f;
	private float m_rotationSpeed = 150f;

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	protected void Update()
	{
		
	}

	protected void SetAnim(string animName, float speed = 1f)
	{
		if (m_animState != animName)
		{
			m_person.Play(animName);
			m_animState = animName;
		}
		// Speed is applied on every call even when the clip is unchanged, so callers can change it
		// each frame.
		m_person[animName].speed = speed;
	}

	protected void FixedUpdate()
	{
		if (transform.position.x < WorldData.gSingleton.m_worldGenerator.m_worldLeft)
		{
			Vector3 p = transform.position;
			// With left 0 and right 100, x -2 becomes 98.
			p.x = p.x - WorldData.gSingleton.m_worldGenerator.m_worldLeft + WorldData.gSingleton.m_worldGenerator.m_worldRight;
			transform.position = p;
		}
		else if (transform.position.x > WorldData.gSingleton.m_worldGenerator.m_worldRight)
		{
			Vector3 p = transform.position;
			p.x = p.x - WorldData.gSingleton.m_worldGenerator.m_worldRight + WorldData.gSingleton.m_worldGenerator.m_worldLeft;
			transform.position = p;
		}

		Room r = WorldData.gSingleton.m_worldGenerator.GetRoomAt(transform.position.x, transform.position.y + 1f);
		if (r != null)
		{
			if (transform.position.x - r.m_minX < m_DoorOpenDistance)
			{
				if (r.m_leftDoor != null)
				{
					// A negative gear passes true, which Door uses as its swing side.
					r.m_leftDoor.Open(m_currentGear < 0);
				}
				else
				{
					// With no door, the person is held DoorOpenDistance inside the wall. Example:
					// minX 8 and distance 1 give x = 9.
					Vector3 p = transform.position;
					p.x = r.m_minX + m_DoorOpenDistance;
					transform.position = p;
				}
			}
			else if (r.m_maxX - transform.position.x < m_DoorOpenDistance)
			{
				if (r.m_rightDoor != null)
				{
					r.m_rightDoor.Open(m_currentGear < 0);
				}
				else
				{
					Vector3 p = transform.position;
					p.x = r.m_maxX - m_DoorOpenDistance;
					transform.position = p;
				}
			}

			// Turning happens only while the person stands inside a room.
			m_rotation = Mathf.MoveTowards(m_rotation, m_targetRotation, m_rotationSpeed * Time.deltaTime);
			m_person.transform.rotation = Quaternion.AngleAxis(90f + m_rotation, Vector3.down);
		}
	}
}
