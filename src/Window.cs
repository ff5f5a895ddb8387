using UnityEngine;

/// <summary>
/// Window has no behaviour of its own.
/// </summary>
public class Window : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
