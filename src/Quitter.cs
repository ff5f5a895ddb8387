using UnityEngine;

public class Quitter : MonoBehaviour
{
	public int jumpTo;
	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// A negative jumpTo quits the application instead of loading a scene.
			if(jumpTo >= 0)
				Application.LoadLevel(jumpTo);
			else
				Application.Quit();
		}
	}
}
