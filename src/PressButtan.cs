using UnityEngine;

public class PressButtan : MonoBehaviour
{
	public int levelindex;
	public float startTime;
	// Use this for initialization
	void Start()
	{
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Presses are ignored for the first second so a press carried over from the last scene
		// does not skip this one.
		if(Input.GetButtonDown("SpyButton") && Time.time >= startTime + 1f)
		{
			Application.LoadLevel(levelindex);
		}
	}
}
