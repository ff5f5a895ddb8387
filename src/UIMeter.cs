/*
 * A bar scaled vertically by value over maximum. Its level is the number of leading thresholds in
 * the array that the value has reached.
 */
using UnityEngine;

public class UIMeter : MonoBehaviour
{
	public float m_MaxValue;
	public float m_currentValue;
	public float[] m_indicatorLevels;
	// Use this for initialization
	void Start()
	{
		SetValue(m_currentValue);
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	public void SetValue(float newValue)
	{
		m_currentValue = newValue;
		transform.localScale = new Vector3(1f, m_currentValue / m_MaxValue, 1f);
	}

	public int GetIndicatorLevel()
	{
		int i = 0;
		// Example: thresholds 10, 20 and 30 with a value of 25 give level 2.
		for (i = 0; i < m_indicatorLevels.Length; i++)
		{
			if (m_currentValue < m_indicatorLevels[i])
			{
				break;
			}
		}
		return i;
	}
}
