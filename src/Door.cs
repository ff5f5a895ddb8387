/*
 * Swings a door toward a side chosen when it opens. Each Open call restarts the close delay, and
 * after the delay the door eases back to closed. Copies made by MakeFake take on its rotation
 * every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Door : MonoBehaviour
{
	[SerializeField] private float m_rotationSpeed;
	[SerializeField] private float m_closeTime = 2f;
	
	private float m_timeToClose;
	private bool m_open;
	private bool m_openLeft;
	
	private float m_angle = 0f;
	
	private List<GameObject> mFakes = new List<GameObject>();
	
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// The target is plus or minus 80 degrees around the vertical axis while open, and 0 while
		// closed. MoveTowards limits each step to rotationSpeed times the frame time.
		float target = m_open ? (m_openLeft ? 80f : -80f) : 0f;
		m_angle = Mathf.MoveTowards(m_angle, target, Time.deltaTime * m_rotationSpeed);
		transform.rotation = Quaternion.AngleAxis(m_angle, Vector3.up);
		foreach (GameObject m in mFakes)
		{
			m.transform.rotation = transform.rotation;
		}
		
		m_timeToClose -= Time.deltaTime;
		if (m_timeToClose <= 0f)
		{
			m_open = false;
		}
	}

	public void Open(bool openLeft)
	{
		m_timeToClose = m_closeTime;
		// The swing side is set only while the door is closed, so repeated calls cannot flip a
		// door that is already opening.
		if (!m_open)
		{
			m_openLeft = openLeft;
		}
		m_open = true;
	}

	public void MakeFake(float xOffset)
	{
		GameObject fake = (GameObject)Instantiate(gameObject, transform.position + Vector3.right * xOffset, Quaternion.identity);
		Destroy(fake.GetComponent<Door>());
		mFakes.Add(fake);
	}
}
