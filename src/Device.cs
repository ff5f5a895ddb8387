/*
 * Marks a planted device that becomes active a fixed time after it is placed. It owns copies
 * shifted sideways by MakeFake and destroys them along with itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Device : MonoBehaviour
{
	private float mSuspiciousness = 0f;

	private List<GameObject> mFakes = new List<GameObject>();

	public float m_surveillanceRate = 0.2f;
	public float m_activationTime = 5.0f;
	public float m_creationTime = 0f;

	void OnDestroy()
	{
		for (int i = 0; i < mFakes.Count; ++i)
		{
			DestroyObject(mFakes[i]);
		}
	}
	
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public bool IsActive()
	{
		// Example: a device created at time 10 with activation 5 is active only after time 15.
		return Time.time > (m_creationTime + m_activationTime);
	}

	public void MakeFake(float xOffset)
	{
		GameObject fake = (GameObject)Instantiate(gameObject, transform.position + Vector3.right * xOffset, Quaternion.identity);
		// The copy loses its Device component, so only the original runs this logic.
		Destroy(fake.GetComponent<Device>());
		mFakes.Add(fake);
	}
}
