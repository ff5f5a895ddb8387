/*
 * A fading suspicion marker. Init sets its strength and lifetime and spawns copies one world width
 * to each side. Update scales the marker and its copies by the square root of the current power,
 * and Player destroys it once TimedOut returns true.
 */
using UnityEngine;
using System.Collections.Generic;

public class SuspiciousnessToken : MonoBehaviour
{
	private float m_Power;
	private float m_Time;
	private float m_CreationTime;

	private List<GameObject> mFakes = new List<GameObject>();

	public Device m_device;

	// Use this for initialization
	void Start()
	{
	}

	void OnDestroy()
	{
		for (int i = 0; i < mFakes.Count; ++i)
		{
			DestroyObject(mFakes[i]);
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// Scales with the square root of power, so the size shrinks as power fades; the copies follow.
		transform.localScale = Vector3.one * Mathf.Sqrt(GetCurrentPower());
		for (int i = 0; i < mFakes.Count; ++i)
		{
			mFakes[i].transform.localScale = transform.localScale;
		}
	}

	public void Init(float power, float time)
	{
		m_Power = power;
		m_Time = time;
		m_CreationTime = Time.time;
		transform.localScale = Vector3.one * Mathf.Sqrt(m_Power);
		Color c_col = transform.GetChild(0).renderer.material.color;
		c_col.a = 0.5f;
		transform.GetChild(0).renderer.material.color = c_col;
		// The copies are made after the scale and tint are set, so they start identical. Their
		// token component is removed, so only the original updates them.
		GameObject fake = (GameObject)Instantiate(gameObject, transform.position + Vector3.right * WorldData.gSingleton.m_worldGenerator.m_worldWidth, Quaternion.identity);
		Destroy(fake.GetComponent<SuspiciousnessToken>());
		mFakes.Add(fake);
		fake = (GameObject)Instantiate(gameObject, transform.position + Vector3.right * -WorldData.gSingleton.m_worldGenerator.m_worldWidth, Quaternion.identity);
		Destroy(fake.GetComponent<SuspiciousnessToken>());
		mFakes.Add(fake);
	}
	
	public float GetCurrentPower()
	{
		// Power falls linearly over m_Time but never below 0.1% of the start value. Example: power
		// 10 and time 5 give 5 after 2.5 seconds.
		return m_Power * Mathf.Max(0.001f, 1 - (Time.time - m_CreationTime) / m_Time);
	}

	public bool TimedOut()
	{
		return (Time.time - m_CreationTime) >= m_Time;
	}
}
