/*
 * Works like Door but turns around the forward axis. Each Open call restarts the close delay, the
 * up or down side stays fixed until the trapdoor closes, and the copies follow its rotation.
 */
using UnityEngine;
using System.Collections.Generic;

public class Trapdoor : MonoBehaviour
{
	[SerializeField] private float m_rotationSpeed;
	[SerializeField] private float m_closeTime = 2f;
	
	private float m_timeToClose;
	private bool m_open;
	private bool m_openUp;

	private float m_angle = 0f;
	
	private List<GameObject> mFakes = new List<GameObject>();

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// The angle is +80 when opened up and −80 when opened down. Player opens roof trapdoors up
		// and floor trapdoors down.
		float target = m_open ? (m_openUp ? 80f : -80f) : 0f;
		m_angle = Mathf.MoveTowards(m_angle, target, Time.deltaTime * m_rotationSpeed);
		transform.rotation = Quaternion.AngleAxis(m_angle, Vector3.forward);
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

	public void Open(bool openUp)
	{
		m_timeToClose = m_closeTime;
		if (!m_open)
		{
			m_openUp = openUp;
		}
		m_open = true;
	}

	public void MakeFake(float xOffset)
	{
		GameObject fake = (GameObject)Instantiate(gameObject, transform.position + Vector3.right * xOffset, Quaternion.identity);
		Destroy(fake.GetComponent<Trapdoor>());
		mFakes.Add(fake);
	}
}
